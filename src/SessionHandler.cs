/*
 * Handles a request by storing a time one hour past local server time in session under "Users123";
 * nothing is written to the response.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;


namespace PelviNix
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class SessionHandler : IHttpHandler, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Session["Users123"] = DateTime.Now.AddHours(1);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
