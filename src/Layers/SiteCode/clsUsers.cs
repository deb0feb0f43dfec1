/*
 * Holds a set of per-user values as plain strings, each behind a get/set property over its own
 * private backing field. No member reads or changes another, so the properties can be set in any
 * order, and each returns the last value written to it, or null if it was never set.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace PelviNix.Layers.SiteCode
{
    /// <summary>
    /// Does no validation, parsing or conversion: every setter stores whatever string it is given,
    /// including null or empty, and every getter returns it unchanged.
    /// </summary>
    public class clsUsers
    {
        /// <summary>
        /// Each backing field is private and used only by its own property, so that property is the
        /// only way to read or write the value.
        /// </summary>
        string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        string _Depth;
        public string Depth
        {
            get { return _Depth; }
            set { _Depth = value; }
        }
        string _Email;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        string _EvalReports;
        public string EvalReports
        {
            get { return _EvalReports; }
            set { _EvalReports = value; }
        }
        string _Evaluation;
        public string Evaluation
        {
            get { return _Evaluation; }
            set { _Evaluation = value; }
        }
        string _GroupNum;
        public string GroupNum
        {
            get { return _GroupNum; }
            set { _GroupNum = value; }
        }
        string _IndexNum;
        public string IndexNum
        {
            get { return _IndexNum; }
            set { _IndexNum = value; }
        }
        string _Monitor;
        public string Monitor
        {
            get { return _Monitor; }
            set { _Monitor = value; }
        }
        string _ParentGroup;
        public string ParentGroup
        {
            get { return _ParentGroup; }
            set { _ParentGroup = value; }
        }
        string _Reports;
        public string Reports
        {
            get { return _Reports; }
            set { _Reports = value; }
        }
        string _SavCall;
        public string SavCall
        {
            get { return _SavCall; }
            set { _SavCall = value; }
        }
        /// <summary>
        /// search and SearchRest are separate fields, so setting one leaves the other unchanged.
        /// </summary>
        string _search;
        public string search
        {
            get { return _search; }
            set { _search = value; }
        }
        string _SearchRest;
        public string SearchRest
        {
            get { return _SearchRest; }
            set { _SearchRest = value; }
        }
        string _SelectType;
        public string SelectType
        {
            get { return _SelectType; }
            set { _SelectType = value; }
        }
        string _Status;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        /// <summary>
        /// Kept as a string like every other member, so a caller that needs a number must parse it
        /// and handle null or non-numeric text itself; "0" and "00" stay distinct here.
        /// </summary>
        string _UserNum;
        public string UserNum
        {
            get { return _UserNum; }
            set { _UserNum = value; }
        }
        string _UserType;
        public string UserType
        {
            get { return _UserType; }
            set { _UserType = value; }
        }
        string _ViewID;
        public string ViewID
        {
            get { return _ViewID; }
            set { _ViewID = value; }
        }
        string _AutoLogin;
        public string AutoLogin
        {
            get { return _AutoLogin; }
            set { _AutoLogin = value; }
        }
        string _LoginName;
        public string LoginName
        {
            get { return _LoginName; }
            set { _LoginName = value; }
        }
        /// <summary>
        /// Though named like a flag, this is a string, not a bool, so any check against it is a
        /// string comparison and "true", "True" and "1" all count as different values.
        /// </summary>
        string _isSuperAdmin;
        public string isSuperAdmin
        {
            get { return _isSuperAdmin; }
            set { _isSuperAdmin = value; }
        }
    }
}
