using System;
using System.Globalization;
using System.IO;
using System.Threading;
using BelraBex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The tests' database: data.sql loaded once, and helpers to add and read rows.</summary>
    public static class TestDb
    {
        /// <summary>
        /// A plain static flag; tests do not run in parallel.
        /// </summary>
        private static bool mLoaded;

        public static void Init()
        {
            // Later calls do nothing, so rows added by earlier tests remain; Add hands out fresh
            // ids for this reason.
            if (mLoaded) return;
            SdlDB.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.sql")));
            mLoaded = true;
        }

        /// <summary>Runs the statements with {0} replaced by a fresh id (above any the tests' data uses) and returns that id.</summary>
        public static int Add(string pSql)
        {
            Init();
            // For example, a sequence value of 7 gives id 100007.
            int id = SdlSequence.GetNextValue("TestIDs") + 100000;
            // string.Format: literal braces must be doubled, and {1} or higher throws.
            SdlDB.Execute(string.Format(pSql, id));
            return id;
        }

        /// <summary>Makes a fresh empty folder for a test's output and returns it.</summary>
        public static string Folder(string pPath)
        {
            // Relative paths resolve against the working directory; the old contents are removed
            // recursively.
            if (Directory.Exists(pPath)) Directory.Delete(pPath, true);
            Directory.CreateDirectory(pPath);
            return pPath;
        }

        /// <summary>Runs the action with the thread's culture set to the named one.</summary>
        public static void InCulture(string pCulture, Action pAction)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(pCulture);
            // The previous culture is restored even if the action throws.
            try { pAction(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        public static object Value(string pSql, params object[] pArgs)
        {
            // The arguments are formatted straight into the SQL text.
            return SdlDB.Scalar(string.Format(pSql, pArgs));
        }

        public static int Count(string pSql, params object[] pArgs)
        {
            // Used for any integer scalar, not only counts; Convert.ToInt32 turns null into 0.
            return Convert.ToInt32(Value(pSql, pArgs));
        }
    }
}
