/*
 * Gathers helpers for settings, the log file and SQL text. Settings come from App.config
 * appSettings, and the default is used when a value is missing or empty. The log path and the
 * shared-server flag are looked up again on every call. CountRows opens and closes its own
 * connection for each count.
 */
using System;
using System.Configuration;
using System.IO;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    public static class Utils
    {
        public enum LogType { Error, Aurora, DataSync, CRS }

        /// <summary>
        /// Serialises appends so that lines written from different threads of this process do not
        /// interleave.
        /// </summary>
        private static readonly object mLogLock = new object();

        /// <summary>An App.config appSettings value, or the default when it is not set.</summary>
        public static string GetSetting(string name, string defaultValue = "")
        {
            string value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>The log file: appSetting LogFile, else pms.log beside the program.</summary>
        public static string LogFile
        {
            get { return GetSetting("LogFile", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pms.log")); }
        }

        public static void WriteLog(string message, LogType type)
        {
            lock (mLogLock)
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + message + Environment.NewLine);
        }

        public static void WriteLog(Exception e, LogType type)
        {
            WriteLog(e.ToString(), type);
        }

        public static bool IsSharedServer()
        {
            // The comparison ignores case, so True counts; any other value, or none, gives false.
            return GetSetting("IsSharedServer", "false").ToLower() == "true";
        }

        public static string SQLSetIdStr(int id)
        {
            // Ids of zero or below become NULL: -1 gives NULL and 42 gives 42.
            return id > 0 ? id.ToString() : "NULL";
        }

        public static string SQLSetIDLongStr(long id)
        {
            return id > 0 ? id.ToString() : "NULL";
        }

        public static string SQLString(string value, bool allowNull)
        {
            if (string.IsNullOrEmpty(value))
                return allowNull ? "NULL" : "''";
            // Backslashes are doubled before quotes, since MySQL by default reads a backslash as
            // an escape: a\'b becomes 'a\\''b'.
            return "'" + value.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        public static object SQLStringPar(string value, bool allowNull)
        {
            if (string.IsNullOrEmpty(value))
                return allowNull ? (object)DBNull.Value : "";
            return value;
        }

        public static int CountRows(string table, string where)
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                // where is appended as given, so it must carry its own WHERE keyword or be empty.
                db.CreateCommand("SELECT COUNT(*) FROM " + table + " " + where);
                using (var reader = db.ExecuteReader())
                    return reader.Read() ? Convert.ToInt32(reader.GetValue(0)) : 0;
            }
        }
    }
}
