/*
 * Collects contact names and e-mail addresses from several locally installed mail clients and
 * writes them into one text file, contactsAB.txt, in a per-user data folder. The program runs only
 * when it is launched with a single argument that matches a key derived from the current minute.
 * Main first resolves the output folder, which may be redirected by two small data files. It then
 * calls each native reader from ContactsLib.dll in a fixed order and appends whatever text comes
 * back to the shared writer. One source is an ESENT contacts database, which is read from a
 * temporary copy with its own temporary log folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Isam.Esent.Interop; // SystemParameters is from here
using Microsoft.Win32;

namespace ContactImporter
{
    /// <summary>
    /// All members are static and share one writer opened in Main; each reader appends to it in
    /// turn, so the order of calls in Main is the order of sections in the output file.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Upper bound passed as the max argument to every list reader called through the two
        /// OutputExtractedList helpers; the separate profile reader used in Main takes no such
        /// limit.
        /// </summary>
        private const int MaxEntries = 500;
        /// <summary>
        /// Base folder for the output file, under the roaming application data folder. It is not
        /// readonly because CheckCustomUserFolder may replace it, and Main builds the output path
        /// from it only after that call.
        /// </summary>
        private static string MWPUserAppDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                                        Path.DirectorySeparatorChar.ToString() + "Fenrorex" +
                                                        Path.DirectorySeparatorChar.ToString() + "MailWasher";
        /// <summary>
        /// Static initializers run in textual order, so this is built from the default base folder
        /// before any redirect; the log therefore stays in the default folder even when
        /// CheckCustomUserFolder moves the output elsewhere.
        /// </summary>
        public static readonly string ImporterLoggingFile = MWPUserAppDataDirectory + Path.DirectorySeparatorChar.ToString() + "importer.log";

        /// <summary>
        /// Machine-wide file under the common application data folder; only its first line is read,
        /// as the parent folder for redirected per-user folders.
        /// </summary>
        private static readonly string customUserDirectoryFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                                     Path.DirectorySeparatorChar.ToString() + "Fenrorex" +
                                                                     Path.DirectorySeparatorChar.ToString() + "MailWasher" +
                                                                     Path.DirectorySeparatorChar.ToString() + "CustomDateFilesPath.dat";

        /// <summary>
        /// Per-user file in the default folder; its first line names the redirected folder, and
        /// CheckCustomUserFolder may rewrite it to hold only the last path segment.
        /// </summary>
        private static readonly string currentUserDirectoryFile = MWPUserAppDataDirectory + Path.DirectorySeparatorChar.ToString() + "redirect.dat";
        /// <summary>
        /// Native exports from ContactsLib.dll. Each returns an int status, which the callers here
        /// treat as success only when it is 0, and hands back ANSI text through an IntPtr that is
        /// read with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("ContactsLib.dll")]
        public static extern int Incredimail_GetABPath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int Incredimail_GetABList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int Thunderbird_GetABPath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int Thunderbird_GetABList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int Thunderbird_GetHistoryPath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int Thunderbird_GetHistoryList(string path, out IntPtr list, int max);
        /// <summary>
        /// EntryPoint is needed because the exported names use a lowercase m, while the C# names
        /// differ in casing.
        /// </summary>
        [DllImport("ContactsLib.dll", EntryPoint = "Seamonkey_GetABPath")]
        public static extern int SeaMonkey_GetABPath(out IntPtr path);
        [DllImport("ContactsLib.dll", EntryPoint = "Seamonkey_GetABList")]
        public static extern int Seamonkey_GetABList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll", EntryPoint = "Seamonkey_GetHistoryPath")]
        public static extern int Seamonkey_GetHistoryPath(out IntPtr path);
        [DllImport("ContactsLib.dll", EntryPoint = "Seamonkey_GetHistoryList")]
        public static extern int Seamonkey_GetHistoryList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetDefaultProfile(out IntPtr profile);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetABList(string profile, out IntPtr list);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetAutocompletePath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetAutocompletePath14(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetAutocompleteList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetAutocompleteList14(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetvCardPath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int MSO_GetvCardList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int GetOutlookVersion();
        [DllImport("ContactsLib.dll")]
        public static extern int MSOE_GetABPath(out string path);
        [DllImport("ContactsLib.dll")]
        public static extern int MSOE_GetABList(string path, out StringBuilder list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int Winmail_GetABPath(out string path);
        [DllImport("ContactsLib.dll")]
        public static extern int Winmail_GetABList(string path, out StringBuilder list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern int WLM_GetABPath(out IntPtr path);
        [DllImport("ContactsLib.dll")]
        public static extern int WLM_GetABList(string path, out IntPtr list, int max);
        [DllImport("ContactsLib.dll")]
        public static extern void SetDebugMode(bool Enabled);

        /// <summary>
        /// Replaces MWPUserAppDataDirectory only when both the machine-wide file and the per-user
        /// redirect file exist and the redirect's first line is not empty. The new value is the
        /// machine-wide first line, plus a separator, plus the redirect's last segment. For
        /// example, "D:\Store" and "C:\Data\UserA" give "D:\Store\UserA".
        /// </summary>
        private static void CheckCustomUserFolder()
        {
            if (File.Exists(customUserDirectoryFile))
            {     // Get the Main User Directory from here
                // Both stay null unless the files are read; ReadLine on an empty file returns
                // null, and concatenating it gives just the separator.
                string defaultUserDirectory = null;
                string currentUserDateDir = null;
                using (StreamReader sr = new StreamReader(customUserDirectoryFile))
                {     // default directory
                    // The separator is appended here so the redirect segment can be concatenated
                    // directly below.
                    defaultUserDirectory = sr.ReadLine() + Path.DirectorySeparatorChar.ToString();
                }

                // Get the Current User Directory from here
                if (File.Exists(currentUserDirectoryFile))
                {
                    using (StreamReader sr1 = new StreamReader(currentUserDirectoryFile))
                    {
                        currentUserDateDir = sr1.ReadLine();
                    }

                    if (!string.IsNullOrEmpty(currentUserDateDir))
                    {
                        // Keeps only the text after the last backslash, so a full path in the
                        // redirect file becomes a bare folder name; a value with no backslash is
                        // used as it is.
                        int lastIndex = currentUserDateDir.LastIndexOf('\\');
                        if (lastIndex > -1)
                        {
                            currentUserDateDir = currentUserDateDir.Substring(lastIndex + 1);

                            // Rewrites the redirect file with the shortened name, so later runs
                            // find no backslash and skip this branch. If the name ends in a
                            // backslash, the remainder is empty and the file is left truncated to
                            // nothing.
                            using (StreamWriter writer = new StreamWriter(currentUserDirectoryFile))
                            {
                                if (!string.IsNullOrEmpty(currentUserDateDir))
                                    writer.WriteLine(currentUserDateDir.Trim());
                            }
                        }

                        // The untrimmed segment is used here, while the trimmed form is what gets
                        // written back to the file.
                        defaultUserDirectory = defaultUserDirectory + currentUserDateDir;
                        MWPUserAppDataDirectory = defaultUserDirectory;
                    }
                }
            }

        }

        /// <summary>
        /// Entry point. It does nothing unless exactly one argument is given and that argument
        /// equals the expected key. It then resolves the output folder and overwrites
        /// contactsAB.txt with the output of each reader in turn.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                // The key is the Base64 of the ASCII bytes of a fixed prefix followed by the
                // current local time, cut down to the whole minute. At 10:15:42.123, for example,
                // the 42 s and 123 ms are subtracted to give 10:15:00. The caller must therefore
                // compute the key within the same minute, using the same culture's
                // DateTime.ToString format.
                DateTime dtCurr = DateTime.Now;
                // TimeSpan(days, hours, minutes, seconds, milliseconds) removes only the seconds
                // and milliseconds. Any sub-millisecond ticks remain, but the default ToString
                // format shows no fractions, so they do not affect the key.
                dtCurr = dtCurr.Subtract(new TimeSpan(0, 0, 0, dtCurr.Second, dtCurr.Millisecond));
                string strKey = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("Blue Lagoon" + dtCurr.ToString()));
                if (strKey.Equals(args[0]))

                {
                    // Must run before the writer is created, because the output path is built from
                    // MWPUserAppDataDirectory, which this call may change.
                    CheckCustomUserFolder();
                    // StreamWriter with a path creates or overwrites the file, so each run
                    // replaces the previous contacts list rather than appending to it.
                    using (StreamWriter writer = new StreamWriter(MWPUserAppDataDirectory + Path.DirectorySeparatorChar.ToString() + "contactsAB.txt"))
                    {
                        // Each source is wrapped on its own, so a failure in one reader (for
                        // example a missing DLL export) does not stop the sources after it.
                        try
                        {
                            OutputExtractedListFromFile(new GetPathDelegate(Thunderbird_GetABPath), new GetListDelegate(Thunderbird_GetABList), writer);
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            OutputExtractedListFromFile(new GetPathDelegate(Thunderbird_GetHistoryPath), new GetListDelegate(Thunderbird_GetHistoryList), writer);
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            OutputExtractedListFromFile(new GetPathDelegate(SeaMonkey_GetABPath), new GetListDelegate(Seamonkey_GetABList), writer);
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            OutputExtractedListFromFile(new GetPathDelegate(Seamonkey_GetHistoryPath), new GetListDelegate(Seamonkey_GetHistoryList), writer);
                        }
                        catch (Exception)
                        {
                        }

                        // Check to see if Microsoft Outlook is the default client
                        RegistryKey key32 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Clients\\Mail", false);
                        // The Outlook profile import runs by default. It is skipped only when the
                        // registry's Clients\Mail key has a PreFirstRun value and a default value
                        // naming a client other than the one compared here. The WOW6432Node view
                        // is checked first; the native view is used only when that key is missing
                        // entirely, not when it merely lacks the values.
                        bool bContinue64 = true;
                        if (key32 != null)
                        {
                            // The default value is inspected only when PreFirstRun exists; without
                            // PreFirstRun, bContinue64 stays true whatever the default client is.
                            object objDef = key32.GetValue("PreFirstRun", null);
                            if (objDef != null)
                            {
                                // A null name passed to GetValue reads the key's default (unnamed)
                                // value.
                                objDef = key32.GetValue(null, null);
                                if ((objDef != null) && !(objDef.ToString().Equals("Microsoft Outlook")))
                                {
                                    bContinue64 = false;
                                }
                            }
                            key32.Close();
                        }
                        else
                        {
                            key32 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Clients\\Mail", false);
                            if (key32 != null)
                            {
                                object objDef = key32.GetValue("PreFirstRun", null);
                                if (objDef != null)
                                {
                                    objDef = key32.GetValue(null, null);
                                    if ((objDef != null) && !(objDef.ToString().Equals("Microsoft Outlook")))
                                    {
                                        bContinue64 = false;
                                    }
                                }
                                key32.Close();
                            }
                        }

                        if (bContinue64)
                        {
                            try
                            {
                                // The profile name returned by the native call is passed back to
                                // the list reader; nothing is read if the profile lookup returns a
                                // non-zero status.
                                string sDefPro;
                                IntPtr pDefPro;

                                // Get the default profile & name
                                if (MSO_GetDefaultProfile(out pDefPro) == 0)
                                {
                                    sDefPro = Marshal.PtrToStringAnsi(pDefPro);

                                    // Outlook must NOT be open
                                    Process[] Procs = Process.GetProcesses();
                                    // The list read is attempted only when no running process
                                    // name, lowercased, contains the searched substring. A single
                                    // match anywhere stops the scan and skips the read.
                                    bool OutlkRunning = false;
                                    foreach (Process P in Procs)
                                    {
                                        if (P.ProcessName.ToLower().Contains("outlook"))
                                        {
                                            OutlkRunning = true;
                                            break;
                                        }
                                    }

                                    if (!OutlkRunning)
                                    {

                                        IntPtr list;
                                        // Marshal.PtrToStringAnsi returns null for a zero pointer,
                                        // so a failed call that leaves list empty falls through
                                        // the IsNullOrEmpty check.
                                        int result = MSO_GetABList(sDefPro, out list);
                                        string listText = Marshal.PtrToStringAnsi(list);
                                        if (result == 0 && !string.IsNullOrEmpty(listText))
                                        {
                                            writer.WriteLine(listText.Trim());
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Opening the log with a plain path overwrites it, so it only ever
                                // holds the most recent logged exception, from whichever call
                                // logged last.
                                using (StreamWriter fileWriter = new StreamWriter(ImporterLoggingFile))
                                {
                                    fileWriter.WriteLine(ex.Message);
                                    fileWriter.WriteLine(ex.StackTrace);
                                }
                            }
                        }

                        //in case this is an older version of Outlook
                        if (GetOutlookVersion() < 14)
                        {
                            // The version number only selects which pair of autocomplete readers
                            // runs; any value below 14, including an error result, uses the first
                            // pair. These calls, like the directory-based one below, do their own
                            // exception logging instead of relying on a try/catch here.
                            OutputExtractedListFromFile(new GetPathDelegate(MSO_GetAutocompletePath), new GetListDelegate(MSO_GetAutocompleteList), writer);
                        }
                        else
                        {
                            OutputExtractedListFromFile(new GetPathDelegate(MSO_GetAutocompletePath14), new GetListDelegate(MSO_GetAutocompleteList14), writer);
                        }
                        // Uses the directory variant, so the returned paths must be existing
                        // folders rather than files.
                        OutputExtractedListFromDirectory(new GetPathDelegate(MSO_GetvCardPath), new GetListDelegate(MSO_GetvCardList), writer);

                        try
                        {
                            // Runs last. Any exception that escapes the ESENT import is swallowed
                            // here, so the file is still closed with everything written so far.
                            WLM_ImportFromWLMAB(writer);
                        }
                        catch (Exception)
                        {
                        }

                        writer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the temporary ESENT log folder and its files first, then the temporary database
        /// copy. Directory.Delete without recursion needs the folder to be empty, which is why the
        /// files are deleted one by one beforehand.
        /// </summary>
        private static void WLM_CleanUp(string TempFilename, string TempLogDir)
        {
            if (Directory.Exists(TempLogDir))
            {
                DirectoryInfo DInfo = new DirectoryInfo(TempLogDir);
                var files = DInfo.GetFiles();
                foreach (var file in files)
                {
                    File.Delete(file.FullName);
                }
                Directory.Delete(TempLogDir);
            }
            // File.Delete does not throw when the file is already gone, so calling this again
            // after the loop is harmless for a file that was already removed.
            File.Delete(TempFilename);
        }

        /// <summary>
        /// Reads each contacts database folder reported by the native path reader. Each database is
        /// copied to a temp file and opened there through ESENT, with recovery and circular logging
        /// kept in a private temp folder. Each row of the first table whose name starts with
        /// "SimpleContact-" becomes one line of the form "First Last;addr,addr". The per-database
        /// lines are compacted by CheckEmailList before being written.
        /// </summary>
        private static void WLM_ImportFromWLMAB(StreamWriter writer)
        {

            string sContactTable = null;
            string TempFilename = null;
            // One random folder name is shared by all databases in this run. It is created on
            // demand for each database and deleted again by WLM_CleanUp after each one.
            string TempLogDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string sPathCollection = null;
            IntPtr pPath;
            // These hold the last value read for each address column. They are declared outside
            // both loops, so a value is replaced only when its column exists in the current table;
            // an empty column gives "" through string.Format.
            string homeemail = null;
            string otheremail = null;
            string otherIM = null;
            string unknown = null;
            string unresolved = null;
            string inviter = null;
            string workemail = null;

            // Collects the lines for one database at a time; it is cleared before each database
            // and written out only if CheckEmailList finds at least one non-blank line.
            StringBuilder outputbuffer = new StringBuilder();

            try
            {
                // ESENT's page size is a process-wide setting and must be set before any Instance
                // is initialized; it must also match the page size of the database files being
                // attached.
                SystemParameters.DatabasePageSize = 8192;
                WLM_GetABPath(out pPath);
                sPathCollection = Marshal.PtrToStringAnsi(pPath);
                // The native reader separates folders with '\n'; any '\r' left on an entry is
                // removed by the Trim below.
                string[] sPathArr = sPathCollection.Split('\n');
                foreach (string sPathRaw in sPathArr)
                {
                    Instance instance = null;
                    try
                    {
                        // GetTempFileName creates a zero-byte file on every pass, so the finally
                        // block must delete it even when the folder does not hold a database.
                        TempFilename = Path.GetTempFileName();

                        string sPath = sPathRaw;
                        // Each backslash is doubled, for example "C:\x\" becomes "C:\\x\\";
                        // "contacts.edb" is then appended directly, so the entry must already end
                        // with a separator.
                        sPath = sPath.Replace("\\", "\\\\");
                        sPath = sPath.Replace("\n", "");
                        sPath = sPath.Trim();
                        if (Directory.Exists(sPath))
                        {
                            string sPreDB = sPath + "contacts.edb";
                            if (File.Exists(sPreDB))
                            {
                                // Clearing here, rather than per row, keeps all rows of one
                                // database together in a single write below.
                                outputbuffer.Remove(0, outputbuffer.Length);
                                if (!Directory.Exists(TempLogDir))
                                {
                                    Directory.CreateDirectory(TempLogDir);
                                }

                                // The database is read from a copy, so the ESENT attach, recovery
                                // and logging never touch the original file.
                                File.Copy(sPreDB, TempFilename, true);

                                // Falls back to the original path only if the copy is missing
                                // after File.Copy.
                                if (File.Exists(TempFilename))
                                {
                                    sPreDB = TempFilename;
                                }

                                // The database path is used as the instance name, and it is unique
                                // within this process for each pass. Recovery with circular
                                // logging in TempLogDir keeps ESENT's log and checkpoint files out
                                // of the database's own folder.
                                instance = new Instance(sPreDB);
                                instance.Parameters.Recovery = true;
                                instance.Parameters.CircularLog = true;
                                instance.Parameters.LogFileDirectory = TempLogDir;
                                instance.Init();
                                using (Session session = new Session(instance))
                                {
                                    JET_DBID dbid;
                                    Api.JetAttachDatabase(session, sPreDB, AttachDatabaseGrbit.None);
                                    Api.JetOpenDatabase(session, sPreDB, "", out dbid, OpenDatabaseGrbit.None);
                                    // Only the first table whose name has the SimpleContact-
                                    // prefix is read; if there is none, the database is detached
                                    // without writing anything.
                                    sContactTable = null;
                                    //list all available tables' names
                                    foreach (string nameTable in Api.GetTableNames(session, dbid))
                                    {
                                        if (nameTable.StartsWith("SimpleContact-"))
                                        {
                                            sContactTable = nameTable;
                                            break;
                                        }
                                    }
                                    if (sContactTable != null)
                                    {
                                        var contactTable = new Table(session, dbid,
                                            sContactTable, OpenTableGrbit.ReadOnly);
                                        // Sequential mode only tells ESENT that a full forward
                                        // scan follows; MoveBeforeFirst and then TryMoveNext visit
                                        // every row exactly once.
                                        Api.JetSetTableSequential(session, contactTable, SetTableSequentialGrbit.None);

                                        Api.MoveBeforeFirst(session, contactTable);
                                        // firstname and lastname are declared per database, not
                                        // per row, so a row whose name columns are absent keeps
                                        // the previous row's names.
                                        string contactLine = "";
                                        string firstname = "";
                                        string lastname = "";
                                        while (Api.TryMoveNext(session, contactTable))
                                        {
                                            //in every column of current table get Email attribute
                                            foreach (
                                                var column in Api.GetTableColumns(session, dbid, sContactTable))
                                            {
                                                // Only Text and LongText columns are considered, so
                                                // a column with one of the names below but another
                                                // type is ignored.
                                                var columnid = column.Columnid;
                                                if (column.Coltyp.Equals(JET_coltyp.LongText) ||
                                                    column.Coltyp.Equals(JET_coltyp.Text))
                                                {
                                                    if (column.Name.Equals("HomeEmail"))
                                                    {
                                                        try
                                                        {
                                                            // The column's code page decides how the raw bytes
                                                            // are decoded: Unicode columns as UTF-16, everything
                                                            // else as ASCII.
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            // string.Format turns a null result, meaning an
                                                            // empty column, into "" instead of null, which the
                                                            // Length checks below then skip.
                                                            homeemail = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("OtherEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            otheremail = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("OtherIMEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            otherIM = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("UnknownEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            unknown = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("UnresolvedEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            unresolved = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("WL_InviterEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            inviter = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("WorkEmail"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            workemail = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("FirstName"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            firstname = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }

                                                    if (column.Name.Equals("LastName"))
                                                    {
                                                        try
                                                        {
                                                            Encoding encoding = column.Cp == JET_CP.Unicode
                                                                ? Encoding.Unicode
                                                                : Encoding.ASCII;
                                                            lastname = string.Format("{0}",
                                                                Api.RetrieveColumnAsString(session,
                                                                    contactTable, columnid,
                                                                    encoding));
                                                        }
                                                        catch
                                                        {
                                                            // ignored
                                                        }
                                                    }
                                                }
                                            }

                                            // Names come first and are ended by ';', then each
                                            // non-empty address is followed by a comma. For
                                            // example, Ann, Lee, ann@h and ann@w give "Ann
                                            // Lee;ann@h,ann@w," before trimming.
                                            contactLine = "";
                                            contactLine = firstname + " "  + lastname + ";";
                                            if (homeemail != null && homeemail.Length > 0)
                                                contactLine = contactLine + homeemail + ",";
                                            if (otheremail != null && otheremail.Length > 0)
                                                contactLine = contactLine + otheremail + ",";
                                            if (otherIM != null && otherIM.Length > 0)
                                                contactLine = contactLine + otherIM + ",";
                                            if (unknown != null && unknown.Length > 0)
                                                contactLine = contactLine + unknown + ",";
                                            if (unresolved != null && unresolved.Length > 0)
                                                contactLine = contactLine + unresolved + ",";
                                            if (inviter != null && inviter.Length > 0)
                                                contactLine = contactLine + inviter + ",";
                                            if (workemail != null && workemail.Length > 0)
                                                contactLine = contactLine + workemail + ",";
                                            // Trim drops the leading space when the first name is
                                            // empty. TrimEnd then removes the final comma, giving
                                            // "Ann Lee;ann@h,ann@w" in the example above; a row
                                            // with no addresses becomes just "Ann Lee;".
                                            contactLine = contactLine.Trim();
                                            //remove endline comma if exists
                                            contactLine = contactLine.TrimEnd(',');
                                            outputbuffer.AppendLine(contactLine);
                                        }
                                        contactTable.Close();
                                    }
                                    // The database is closed and detached before the session ends,
                                    // so that closing the instance in the finally block releases
                                    // the temp copy for deletion.
                                    Api.JetCloseDatabase(session, dbid, CloseDatabaseGrbit.None);
                                    Api.JetDetachDatabase(session, sPreDB);
                                    session.End();
                                }

                                // The -1 is always replaced through the out parameter; the output
                                // is written only when at least one non-blank line remains.
                                int count = -1;
                                outputbuffer = CheckEmailList(outputbuffer, out count);
                                if (count > 0 && !string.IsNullOrEmpty(outputbuffer.ToString()))
                                {
                                    writer.WriteLine(outputbuffer.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    finally
                    {
                        // Closing esent instance, also when attaching or reading the copy failed
                        if (instance != null)
                            instance.Close();
                        // Runs for every path entry, whether or not it held a database or failed
                        // part way, so no temp file or log folder is left behind by the loop.
                        WLM_CleanUp(TempFilename, TempLogDir);
                    }
                }

                // Covers the last temp file in case the loop exits early; a second delete of an
                // already removed file is ignored.
                WLM_CleanUp(TempFilename, TempLogDir);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Splits on '\n', trims each piece (which also removes the '\r' left by AppendLine) and
        /// keeps only non-empty ones, re-joined with AppendLine. Count is the number kept. For
        /// example, "a\r\n\r\nb\r\n" splits into "a\r", "\r", "b\r" and "", giving "a" and "b" with
        /// Count 2.
        /// </summary>
        public static StringBuilder CheckEmailList(StringBuilder List, out int Count)
        {
            string AnsiEmailString = List.ToString();
            StringBuilder CheckedList = new StringBuilder();
            char[] charSeparators = new char[] { '\n' };
            Count = 0;

            foreach (var adr in AnsiEmailString.Split(charSeparators))
            {
                // The first test already covers the second, since an empty string also trims to
                // "".
                if (adr.Trim() == "" || adr == "")
                    continue;
                CheckedList.AppendLine(adr.Trim());
                Count += 1;
            }

            return CheckedList;
        }

        /// <summary>
        /// Pairs a path reader with its list reader. The path text is split on "\r\n", and the list
        /// reader is called once for each entry that is an existing directory. Every non-empty
        /// result with status 0 is written trimmed as its own block. An exception stops the
        /// remaining entries and is logged, overwriting the log file.
        /// </summary>
        private static void OutputExtractedListFromDirectory(GetPathDelegate pathDelegate, GetListDelegate listDelegate, StreamWriter writer)
        {
            try
            {
                string path;
                IntPtr pPath;
                //get the path to the AB
                int result = pathDelegate(out pPath);
                // The text is read before the status is checked; a zero pointer yields null, which
                // the null test below then rejects.
                path = Marshal.PtrToStringAnsi(pPath);

                if (result == 0 && path != null)
                {
                    path = path.Trim();
                    // RemoveEmptyEntries drops blank entries, and each kept entry is trimmed again
                    // before the existence check.
                    string[] pathsplit = path.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string split in pathsplit)
                    {
                        path = split.Trim();
                        if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                        {
                            IntPtr list;
                            //get the list of contacts
                            result = listDelegate(path, out list, MaxEntries);
                            // The list is capped at MaxEntries by the native reader; a non-zero
                            // status or empty text writes nothing for that entry.
                            string listText = Marshal.PtrToStringAnsi(list);
                            if (result == 0 && !string.IsNullOrEmpty(listText))
                            {
                                writer.WriteLine(listText.Trim());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter fileWriter = new StreamWriter(ImporterLoggingFile))
                {
                    fileWriter.WriteLine(ex.Message);
                    fileWriter.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Writes the contacts read from each address book file
        /// </summary>
        /// <param name="writer">FileWriter to use</param>
        private static void OutputExtractedListFromFile(GetPathDelegate pathDelegate, GetListDelegate listDelegate, StreamWriter writer)
        {
            // Works like OutputExtractedListFromDirectory, except that each path entry must name
            // an existing file. An exception from one entry stops the rest of that source only,
            // and Main's own try/catch is never reached for it.
            try
            {
                //get the path to the AB
                string path;
                IntPtr pPath;
                int result = pathDelegate(out pPath);
                path = Marshal.PtrToStringAnsi(pPath);

                // A non-zero status or a null path skips the source entirely without logging.
                if (result == 0 && path != null)
                {
                    path = path.Trim();
                    string[] pathsplit = path.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string split in pathsplit)
                    {
                        path = split.Trim();
                        // Entries that name files which do not exist are skipped silently, and the
                        // next entry is still tried.
                        if (!string.IsNullOrEmpty(path) && File.Exists(path))
                        {
                            IntPtr list;
                            //get the list of contacts
                            result = listDelegate(path, out list, MaxEntries);
                            string listText = Marshal.PtrToStringAnsi(list);
                            if (result == 0 && !string.IsNullOrEmpty(listText))
                            {
                                writer.WriteLine(listText.Trim());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter fileWriter = new StreamWriter(ImporterLoggingFile))
                {
                    fileWriter.WriteLine(ex.Message);
                    fileWriter.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Matches the native path getters, so either helper can take any of them; the returned
        /// IntPtr holds ANSI text.
        /// </summary>
        private delegate int GetPathDelegate(out IntPtr path);

        /// <summary>
        /// Matches the native list readers that take a path and a maximum count; the readers for
        /// the default profile and the older string-based exports have other signatures and cannot
        /// be passed here.
        /// </summary>
        private delegate int GetListDelegate(string path, out IntPtr list, int max);
    }
}
