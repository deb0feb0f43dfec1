/*
 * Runs the login page. A user signs in through the form, or on page load through an encrypted
 * remember-me cookie, and the super-admin check box switches to credentials held in app settings
 * instead of the database. A database login fills one clsUsers object from ClsDao.Authenticate,
 * issues a forms authentication cookie, stores the object in session and redirects. Page_Load
 * creates _users before anything else, so every login path writes into the same instance that
 * AddSessionVariables later puts into Session["Users"].
 */
using PelviNix.Layers.SiteCode;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace PelviNix
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// User record for this request: Page_Load makes a fresh one, LoginasNormalUser or
        /// LoginAsSuperAdmin fills it, and AddSessionVariables stores it in session.
        /// </summary>
        private clsUsers _users;

        protected void Page_Load(object sender, EventArgs e)
        {
            _users = new clsUsers();
            // Runs on every load, postbacks included, and Page_Load runs before click handlers, so
            // a working remember-me cookie redirects before btnLogin_Click is reached.
            LoginWithCookies();
        }

        private void LoginWithCookies()
        {
            try
            {
                // aslogger is the cookie written by CheckAutoLoginCookies; without it the page
                // just shows the form.
                HttpCookie cookies = Request.Cookies.Get("aslogger");
                if (cookies == null)
                    return;
                // An empty or undecryptable cookie gives null, and a ticket past its 15-day expiry
                // is ignored as well.
                FormsAuthenticationTicket loginTicket = ReadAutoLoginTicket(cookies);
                if (loginTicket == null || loginTicket.Expired)
                    return;
                _users.AutoLogin = "true";
                // The ticket name and user data hold the user name and password, so they go back
                // into the text boxes that LoginasNormalUser reads.
                txtUsername.Text = loginTicket.Name;
                txtPassword.Text = loginTicket.UserData;

                if (LoginasNormalUser())
                {
                    CreateForAuhenticationTicket();
                    AddSessionVariables();

                    // Request[...] searches query string, form, cookies and server variables in
                    // turn.
                    string mReturnUrl = Request["ReturnUrl"];
                    // Only an address on this site: a relative one that names no other host.
                    if (mReturnUrl == null || !Uri.IsWellFormedUriString(mReturnUrl, UriKind.Relative) || mReturnUrl.StartsWith("//") || mReturnUrl.StartsWith("/\\"))
                        mReturnUrl = "Search.aspx";
                    // With endResponse true the rest of the page does not run.
                    Response.Redirect(mReturnUrl, true);
                }
                else
                {
                    // The remembered password no longer signs in: forget it, so that it is not tried again.
                    Response.Cookies.Add(new HttpCookie("aslogger") { Expires = DateTime.Now.AddDays(-1) });
                    spnErrporLabel.InnerText = "Username or passord is invalid,Please try again";
                }
            }
            catch (Exception exception)
            {
                // The Error#4 exception that LoginasNormalUser throws on database failure ends up
                // here.
                spnErrporLabel.InnerText = "[Error#1] Server Communication failure, Please try again";
            }
        }

        /// <summary>
        /// Returns null instead of throwing, for an empty value or one that
        /// FormsAuthentication.Decrypt rejects, so such a cookie counts as absent.
        /// </summary>
        private static FormsAuthenticationTicket ReadAutoLoginTicket(HttpCookie cookie)
        {
            if (string.IsNullOrEmpty(cookie.Value))
                return null;
            try
            {
                return FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void CreateForAuhenticationTicket()
        {
            // Version 1, not persistent, valid for 2880 minutes (48 hours), with no user data; the
            // cookie gets no Expires, so the browser keeps it only for its session.
            var authTicket = new FormsAuthenticationTicket(1, txtUsername.Text, DateTime.Now, DateTime.Now.AddMinutes(2880), false, "");
            var encTicket = FormsAuthentication.Encrypt(authTicket);
            // The path must match the configured forms cookie path, or forms authentication will
            // not read the cookie back.
            var httpCookie = new HttpCookie(FormsAuthentication.FormsCookieName, encTicket)
                {
                    Path = FormsAuthentication.FormsCookiePath
                };
            Response.Cookies.Add(httpCookie);
        }

        /// <summary>
        /// Only when the box is checked: writes a persistent 15-day ticket into aslogger with the
        /// password in its user data, which LoginWithCookies later replays.
        /// </summary>
        private void CheckAutoLoginCookies()
        {
            if (!cbAutoLogin.Checked) return;
            var expireDate = DateTime.Now.AddDays(15);
            var loginTicket = new FormsAuthenticationTicket(1, txtUsername.Text, DateTime.Now, expireDate, true, txtPassword.Text);
            var cookie = new HttpCookie("aslogger", FormsAuthentication.Encrypt(loginTicket))
                {
                    HttpOnly = true,
                    Secure = FormsAuthentication.RequireSSL,
                    Expires = expireDate
                };
            // Removing any earlier aslogger first leaves a single cookie of that name in the
            // response.
            Response.Cookies.Remove("aslogger");

            Response.Cookies.Add(cookie);
            _users.AutoLogin = "true";
        }

        /// <summary>
        /// Compares the form with the MasterDBUser and MastyerDBPassword app settings after
        /// Cryptography.Decrypt; a match skips the database, marks the user as super admin and goes
        /// to Configurations.aspx.
        /// </summary>
        private void LoginAsSuperAdmin()
        {
            try
            {
                // If either setting is missing, reading its Value throws, and the catch below
                // shows Error#2.
                Configuration objConfiguration = WebConfigurationManager.OpenWebConfiguration("~");
                KeyValueConfigurationElement objSection = objConfiguration.AppSettings.Settings["MasterDBUser"];
                KeyValueConfigurationElement objSection2 = objConfiguration.AppSettings.Settings["MastyerDBPassword"];

                String decPassword = Cryptography.Decrypt(objSection2.Value);
                String decUserName = Cryptography.Decrypt(objSection.Value);

                if (txtUsername.Text == decUserName)
                {
                    if (txtPassword.Text == decPassword)
                    {
                        if (_users == null)
                            _users = new clsUsers();
                        CreateForAuhenticationTicket();
                        _users.LoginName = txtUsername.Text;
                        _users.isSuperAdmin = "true";
                        AddSessionVariables();
                        Response.Redirect("Configurations.aspx", true);
                    }
                    else
                    {
                        spnErrporLabel.InnerText = "Password  is invalid,Please try again";
                    }
                }
                else
                {
                    spnErrporLabel.InnerText = "Username  is invalid,Please try again";
                }

            }
            catch (Exception)
            {
                spnErrporLabel.InnerText = "[Error#2] Database Server Communication failure ,Please check DB setting and try again";
            }
        }

        /// <summary>
        /// The session lasts 120 minutes while the forms ticket lasts 48 hours, so a signed-in user
        /// can arrive with no session; the other pages then send them back to Default.aspx.
        /// </summary>
        private void AddSessionVariables()
        {
            Session["Users"] = _users;
            Session.Timeout = (int)TimeSpan.FromHours(2).TotalMinutes;
        }

        /// <summary>
        /// The super-admin box takes priority. Otherwise the steps run in this order: ticket,
        /// optional remember-me cookie, status log, session, redirect.
        /// </summary>
        protected void btnLogin_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                if (cbLoginasSuperAdmin.Checked)
                {
                    LoginAsSuperAdmin();
                    return;
                }
                if (LoginasNormalUser())
                {
                    CreateForAuhenticationTicket();
                    CheckAutoLoginCookies();
                    // _users.UserName is only set inside LoginasNormalUser, so this call must come
                    // after it.
                    ErrorHandler.loginStatus(_users.UserName);
                    AddSessionVariables();
                    Response.Redirect("Search.aspx", true);
                }
                else
                {
                    spnErrporLabel.InnerText = "Username or passord is invalid,Please try again";
                }
            }
            catch (Exception)
            {
                spnErrporLabel.InnerText = "[Error#3]Database Server Communication failure ,Please check DB setting and try again";
            }

        }

        /// <summary>
        /// Returns false when Authenticate gives no table or no rows. Any exception, including one
        /// from a missing column, is rethrown as the generic Error#4 message.
        /// </summary>
        private bool LoginasNormalUser()
        {
            bool retVal = false;
            try
            {
                DataSet ds = ClsDao.Authenticate(txtUsername.Text, txtPassword.Text);
                if (ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0) return false;
                if (_users == null)
                    _users = new clsUsers();
                // When there are several rows, each one overwrites the same fields, so the values
                // of the last row win.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    _users.isSuperAdmin = "false";
                    _users.Depth = Convert.ToString(dr["Depth"]);
                    _users.Email = Convert.ToString(dr["Email"]);
                    _users.EvalReports = Convert.ToString(dr["EvalReports"]);
                    _users.Evaluation = Convert.ToString(dr["Evaluation"]);
                    _users.GroupNum = Convert.ToString(dr["GroupNum"]);
                    _users.IndexNum = Convert.ToString(dr["IndexNum"]);
                    _users.Monitor = Convert.ToString(dr["Monitor"]);
                    _users.ParentGroup = Convert.ToString(dr["ParentGroup"]);
                    _users.Reports = Convert.ToString(dr["Reports"]);
                    _users.SavCall = Convert.ToString(dr["SavCall"]);
                    _users.search = Convert.ToString(dr["search"]);
                    _users.SearchRest = Convert.ToString(dr["SearchRest"]);
                    _users.SelectType = Convert.ToString(dr["SelectType"]);
                    _users.Status = Convert.ToString(dr["Status"]);
                    _users.UserNum = Convert.ToString(dr["UserNum"]);
                    _users.UserType = Convert.ToString(dr["UserType"]);
                    _users.ViewID = Convert.ToString(dr["ViewID"]);
                    // Both names come from the typed text, not from the returned row.
                    _users.LoginName = txtUsername.Text;
                    _users.UserName = txtUsername.Text;
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                throw new Exception("[Error#4]Database Server Communication failure ,Please check DB setting and try again");
            }
            return retVal;
        }
    }
}
