/*
 * Static read-only accessors for the settings that Configurations.aspx edits, read through
 * ConfigurationManager.AppSettings. Each returns the stored string, or null when the key is
 * absent.
 */
using System;
using System.Configuration;

namespace PelviNix.Layers.SiteCode
{
    public class ClsConfig
    {
        /// <summary>
        /// To get Connection String
        /// </summary>
        /// <returns>Connection Sstring</returns>
        public static string GetConnStr()
        {
            // A missing key contributes nothing, because concatenating null adds an empty piece.
            string strConn = "data source=" + GetServerName() + "; DATABASE=" + GetDbName() + ";uid=" + GetDbUser() + ";PWD=" + GetDbPassword();
            return strConn;
        }

        public static string GetServerName()
        {
            return ConfigurationManager.AppSettings["DataSource"];
        }

        public static string GetDbName()
        {
            return ConfigurationManager.AppSettings["DBName"];
        }

        public static string GetDbUser()
        {
            return ConfigurationManager.AppSettings["DBUser"];
        }

        public static string GetDbPassword()
        {
            // DBPassword is stored encrypted, so this is the only getter that decrypts.
            // GetMasterUser and GetMasterPassword return their values still encrypted.
            return Cryptography.Decrypt(ConfigurationManager.AppSettings["DBPassword"]);
        }

        public static string IsDebugLogEnabled()
        {
            return ConfigurationManager.AppSettings["isDebugLogEnabled"];
        }

        public static string IsErrorLogEnabled()
        {
            return ConfigurationManager.AppSettings["isErrorLogEnabled"];
        }

        public static string GetPages()
        {
            return ConfigurationManager.AppSettings["Pages"];
        }

        public static string GetPagesCount()
        {
            return ConfigurationManager.AppSettings["PageCount"];
        }

        public static string GetMasterUser()
        {
            return ConfigurationManager.AppSettings["MasterDBUser"];
        }
        public static string GetMasterPassword()
        {
            return ConfigurationManager.AppSettings["MastyerDBPassword"];
        }

    }
}
