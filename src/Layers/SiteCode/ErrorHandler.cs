namespace PelviNix.Layers.SiteCode
{
	#region using Directives

	using System;
	using System.IO;
	using System.Web;
	using System.Globalization;

	#endregion

	/// <summary>
	/// Static Class to Handle Errors using Logs
	/// </summary>
	public class ErrorHandler
	{
		/// <summary>
		/// Appends to the day's ErrorLog file under ~/Logs. Failures are swallowed here because the
		/// other writers report their own failures through this method, so rethrowing or logging
		/// again would loop.
		/// </summary>
		public static void WriteError(string errorMessage)
		{
			try
			{
				// Needs HttpContext.Current. Outside a request this throws and the entry is lost.
				if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/Logs"))) // If Folder Does Not Exist. Create It.
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/Logs"));
				}
				// DateTime.Today is local server time, and MMM uses the current culture's month
				// abbreviation. A new file starts at local midnight, and its name can vary with
				// culture settings.
				string path = "~/Logs/ErrorLog" + "[" + DateTime.Today.ToString("dd-MMM-yyyy") + "]" + ".txt";
				if (!File.Exists(HttpContext.Current.Server.MapPath(path))) // If File Does Not Exist. Create New
				{
					File.Create(HttpContext.Current.Server.MapPath(path)).Close();
				}
				using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(path)))
				{
					// Each line is encrypted on its own, so the file must be read and decrypted
					// line by line.
					w.WriteLine(Cryptography.Encrypt("[" + HttpContext.Current.Request.Url + "]"));
					w.WriteLine(Cryptography.Encrypt("[" + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "]" + "[Error]" + "[" + errorMessage + "]"));
					w.WriteLine(Cryptography.Encrypt("____________________________________________________"));
					w.Flush();
					w.Close();
				}
			}
			catch (Exception)
			{
				// The error log itself cannot be written; nothing more can be done here.
			}
		}
		public static void WriteDebug(string errorMessage)
		{ 
			try
			{
				if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/Logs"))) // If Folder Does Not Exist. Create It.
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/Logs"));
				}
				string path = "~/Logs/DebugLog" + "[" + DateTime.Today.ToString("dd-MMM-yyyy") + "]" + ".txt";
				if (!File.Exists(HttpContext.Current.Server.MapPath(path))) // If File Does Not Exist. Create New
				{
					File.Create(HttpContext.Current.Server.MapPath(path)).Close();
				}
				using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(path)))
				{
					w.WriteLine(Cryptography.Encrypt("[" + HttpContext.Current.Request.Url + "]"));
					w.WriteLine(Cryptography.Encrypt("[" + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "]" + "[Debug]" + "[" + errorMessage + "]"));
					w.WriteLine(Cryptography.Encrypt("____________________________________________________"));
					w.Flush();
					w.Close();
				}
			}
			catch (Exception ex)
			{
				WriteError(ex.Message);
			}
		}

		public static void WriteInfoLog(string errorMessage)
		{
			try
			{
				if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/Logs"))) // If Folder Does Not Exist. Create It.
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/Logs"));
				}
				string path = "~/Logs/InfoLog" + "[" + DateTime.Today.ToString("dd-MMM-yyyy") + "]" + ".txt";
				if (!File.Exists(HttpContext.Current.Server.MapPath(path))) // If File Does Not Exist. Create New
				{
					File.Create(HttpContext.Current.Server.MapPath(path)).Close();
				}
				using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(path)))
				{
					// Unlike the other logs, no request URL is written and the message is not
					// bracketed.
					w.WriteLine(Cryptography.Encrypt("[" + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "]" + " [Info] " + errorMessage));
					w.WriteLine(Cryptography.Encrypt("____________________________________________________"));
					w.Flush();
					w.Close();
				}
			}
			catch (Exception ex)
			{
				WriteError(ex.Message);
			}
		}
		public static void loginStatus(string loginUser)
		{
			try
			{
				// Login events go into the same DebugLog file as WriteDebug.
				if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/Logs"))) // If Folder Does Not Exist. Create It.
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/Logs"));
				}
				string path = "~/Logs/DebugLog" + "[" + DateTime.Today.ToString("dd-MMM-yyyy") + "]" + ".txt";
				if (!File.Exists(HttpContext.Current.Server.MapPath(path))) // If File Does Not Exist. Create New
				{
					File.Create(HttpContext.Current.Server.MapPath(path)).Close();
				}
				using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(path)))
				{
					w.WriteLine(Cryptography.Encrypt("[" + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "]" + "[login]" + "[" + loginUser + "]"));
					w.WriteLine(Cryptography.Encrypt("____________________________________________________"));
					w.Flush();
					w.Close();
				}
			}
			catch (Exception ex)
			{
				WriteError(ex.Message);
			}
		}
		public static void LogoutStatus(string LogoutUser)
		{
			try
			{
				// Logout events share the DebugLog file.
				if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/Logs"))) // If Folder Does Not Exist. Create It.
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/Logs"));
				}
				string path = "~/Logs/DebugLog" + "[" + DateTime.Today.ToString("dd-MMM-yyyy") + "]" + ".txt";
				if (!File.Exists(HttpContext.Current.Server.MapPath(path))) // If File Does Not Exist. Create New
				{
					File.Create(HttpContext.Current.Server.MapPath(path)).Close();
				}
				using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(path)))
				{
					w.WriteLine(Cryptography.Encrypt("[" + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "]" + "[Logout]" + "[" + LogoutUser + "]"));
					w.WriteLine(Cryptography.Encrypt("____________________________________________________"));
					w.Flush();
					w.Close();
				}
			}
			catch (Exception ex)
			{
				WriteError(ex.Message);
			}
		}
	}
}
