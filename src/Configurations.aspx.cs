/*
 * Lets a super administrator view and change the application settings kept in the appSettings
 * section of the site's Web.config: debug logging, paging, database server, name, user and
 * password, and the master database credentials. Page_Load first resolves the session user through
 * GetUserProperties and redirects to the login or access-denied page when needed. On the first
 * request it fills the form from the configuration. On submit, btnSubmit_Click reopens the
 * configuration, tests the entered database settings by opening a SQL connection, writes those
 * settings only if it opened, writes the other settings regardless, and saves the file.
 */
namespace PelviNix
{
    #region NameSpaces 

    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using PelviNix.Layers.SiteCode;

    #endregion

    #region UserDefined classes

    /// <summary>
    /// Summary description for Configurations.
    /// </summary>
    public partial class Configurations : System.Web.UI.Page
    {
        #region User Specific Methods


        #endregion

        #region User Defined Methods

        /// <summary>
        /// To Get the User Details
        /// </summary>
        /// <returns>User Details</returns>
        private static clsUsers GetUserProperties()
        {
            // Redirect with true ends the request, so the returned object only reaches a caller
            // when the session holds a clsUsers.
            var clsUsers = new clsUsers();
            if (HttpContext.Current.Session["Users"] != null)
            {
                // The as cast gives null when the session slot holds another type, which is then
                // handled like having no login.
                clsUsers = HttpContext.Current.Session["Users"] as clsUsers;
                if (clsUsers == null)
                {
                    HttpContext.Current.Response.Redirect("Default.aspx", true);
                }
            }
            else
            {
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
            return clsUsers;
        }

        #endregion

        #region Predefined Events
        ///<summary>
        ///To Do all the page_Load Events 
        ///</summary>
        ///<param name="sender">Object type having source which raise page load Events</param>
        ///<param name="e">Arguments associated with the Events</param>
        protected void Page_Load(object sender, EventArgs e)
        {

            // Runs on every request, postbacks included, because Load comes before click events: a
            // submit from a user without super-admin rights is turned away before btnSubmit_Click
            // runs. The test is case-sensitive, so only the exact string "true" passes.
            var clsUsers = GetUserProperties();
            if (clsUsers.isSuperAdmin != "true") Response.Redirect("InvalidAccess.aspx", true);
            // The form is filled only on the first request; on a postback the controls keep the
            // user's edits, which btnSubmit_Click then reads.
            if (IsPostBack) return;
            GetConfigurations();

        }
        private void GetConfigurations()
        {
            try
            {
                Configuration oConfiguration = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");

                KeyValueConfigurationElement oDebugLogEnabled = oConfiguration.AppSettings.Settings["isDebugLogEnabled"];

                KeyValueConfigurationElement oPages = oConfiguration.AppSettings.Settings["Pages"];

                KeyValueConfigurationElement oPageCount = oConfiguration.AppSettings.Settings["PageCount"];

                KeyValueConfigurationElement oSourceText = oConfiguration.AppSettings.Settings["DataSource"];

                KeyValueConfigurationElement oCatalogText = oConfiguration.AppSettings.Settings["DBName"];

                KeyValueConfigurationElement oUserText = oConfiguration.AppSettings.Settings["DBUser"];


                // The element is only checked for existence; the selected value itself comes from
                // ClsConfig. If no item matches, FindByValue gives null, IndexOf gives -1 and the
                // selection is cleared.
                if (oDebugLogEnabled != null) ddlDebugLog.SelectedIndex = ddlDebugLog.Items.IndexOf(ddlDebugLog.Items.FindByValue(ClsConfig.IsDebugLogEnabled()));

                if (oSourceText != null) txtServerName.Text = oSourceText.Value;
                if (oCatalogText != null) txtDBName.Text = oCatalogText.Value;

                if (oUserText != null) txtDBUser.Text = oUserText.Value;
                var oMasterUserid = oConfiguration.AppSettings.Settings["MasterDBUser"];

                if (oPageCount != null) txtPageCount.Text = oPageCount.Value;
                if (oPages != null) ddlpages.SelectedIndex = ddlpages.Items.IndexOf(ddlpages.Items.FindByValue(ClsConfig.GetPages()));
                // The master user is stored encrypted and shown decrypted, written as the input's
                // value attribute rather than through Text.
                if (oMasterUserid != null) txtMasterDBUser.Attributes.Add("Value", Cryptography.Decrypt(oMasterUserid.Value));
            }
            catch (Exception ex)
            {
                lblError.Text = "There is problem while binding configurations, Please try again !";
            }

        }
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // Each click reopens Web.config, so the save works on the file's current contents.
                Configuration oConfiguration = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");

                KeyValueConfigurationElement oDebugLogEnabled = oConfiguration.AppSettings.Settings["isDebugLogEnabled"];

                KeyValueConfigurationElement oPages = oConfiguration.AppSettings.Settings["Pages"];

                KeyValueConfigurationElement oPageCount = oConfiguration.AppSettings.Settings["PageCount"];

                KeyValueConfigurationElement oSourceText = oConfiguration.AppSettings.Settings["DataSource"];

                KeyValueConfigurationElement oCatalogText = oConfiguration.AppSettings.Settings["DBName"];

                KeyValueConfigurationElement oUserText = oConfiguration.AppSettings.Settings["DBUser"];

                KeyValueConfigurationElement oPasswordText = oConfiguration.AppSettings.Settings["DBPassword"];

                
                if (oDebugLogEnabled != null) oDebugLogEnabled.Value = ddlDebugLog.SelectedValue;
                // The page does not send the passwords out: an empty password box keeps the stored one.
                var strDbPassword = (txtDBPassword.Text == "" && oPasswordText != null) ? Cryptography.Decrypt(oPasswordText.Value) : txtDBPassword.Text;
                // For example, server db1, database Calls, user app and password p give "data
                // source=db1; DATABASE=Calls;uid=app;PWD=p". This is the same shape
                // ClsConfig.GetConnStr builds from the saved settings.
                var strConnection = string.Format("data source={0}; DATABASE={1};uid={2};PWD={3}", txtServerName.Text, txtDBName.Text, txtDBUser.Text, strDbPassword);
                var oSqlConnection = new System.Data.SqlClient.SqlConnection(strConnection);

                string strEncryptDbPassword;
                // The four database settings are written only after Open succeeds, so settings
                // that cannot connect never replace the stored ones. On failure they keep their
                // old values, and the save below still runs for the other settings.
                try
                {
                    oSqlConnection.Open();
                    if (oSourceText != null) oSourceText.Value = txtServerName.Text;
                    if (oCatalogText != null) oCatalogText.Value = txtDBName.Text;
                    if (oPasswordText != null)
                    {
                        // The password is encrypted again even when it came from the stored value,
                        // so an empty box writes back the same secret.
                        strEncryptDbPassword = Cryptography.Encrypt(strDbPassword);
                        oPasswordText.Value = strEncryptDbPassword;
                    }
                    if (oUserText != null) oUserText.Value = txtDBUser.Text;

                    oSqlConnection.Close();
                }
                catch (Exception ex)
                {
                    // Only the database part is reported here. Execution continues, so lblError
                    // still reports success for the remaining settings.
                    lblConfigurationError.Text = "Database Server Configurations are invalid, please try with correct Configurations";
                }


                // The page count and page settings are saved exactly as entered.
                if (oPageCount != null) oPageCount.Value = txtPageCount.Text;
                if (oPages != null) oPages.Value = ddlpages.SelectedValue;
                var oMasterUserid = oConfiguration.AppSettings.Settings["MasterDBUser"];

                // The master password is kept under the key MastyerDBPassword, the same key
                // ClsConfig.GetMasterPassword reads, so both must change together.
                var oMasterPassword = oConfiguration.AppSettings.Settings["MastyerDBPassword"];

                if (oMasterUserid != null)
                {
                    // The master user is always taken from the box, so an empty box stores the
                    // encryption of an empty string.
                    var strEncryptMasterUser = Cryptography.Encrypt(txtMasterDBUser.Text);
                    oMasterUserid.Value = strEncryptMasterUser;
                }
                // An empty master password box leaves the stored password untouched, since the
                // page never shows it.
                if (oMasterPassword != null && txtMasterDBPassword.Text != "")
                {
                    var strEncryptMasterPassword = Cryptography.Encrypt(txtMasterDBPassword.Text);
                    oMasterPassword.Value = strEncryptMasterPassword;
                }
                // Modified mode writes only changed settings, and false means sections that did
                // not change are not forced out.
                oConfiguration.Save(ConfigurationSaveMode.Modified, false);
                // Saving Web.config through the configuration API does not restart the site on Mono,
                // so the saved settings would not take effect: restart it, as a change of Web.config
                // does, once this answer has gone out.
                System.Threading.Tasks.Task.Delay(1000).ContinueWith(t => HttpRuntime.UnloadAppDomain());

            }
            catch (Exception ex)
            {
                // Errors from opening, encrypting or saving the configuration land here and return
                // before the success message. A failed database test does not, because it was
                // caught above.
                lblError.Text = "There is problem while updating configurations, Please try again !";
                return;
            }
            lblError.Text = "Changes has been saved successfully !";

        }

        #endregion

    }

    #endregion
}
