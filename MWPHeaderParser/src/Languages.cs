using System;
using System.IO;
using System.Xml;

namespace MWPHeaderParser
{
    public class Languages
    {
        private static XmlDocument languageDocument = null;

        public static String MWPUserAppDataDirectory = yahoooauth2.MWPUserAppDataDirectory;

        // The same vendor/product folders as MWPUserAppDataDirectory, under the machine-wide data folder
        public static readonly String customUserDirectoryFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
            MWPUserAppDataDirectory.Substring(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Length) +
            Path.DirectorySeparatorChar + "CustomDateFilesPath.dat";

        public static readonly String currentUserDirectoryFile = MWPUserAppDataDirectory + Path.DirectorySeparatorChar + "redirect.dat";

        public static Boolean loadLanguage()
        {
            if (languageDocument == null)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // CodeBase is where the library was loaded from, even when the host shadow-copies it
                    doc.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Languages).Assembly.CodeBase).LocalPath), "English.xml"));
                    languageDocument = doc;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        public static String FindLanguageString(String xpath)
        {
            if (!loadLanguage())
                return null;
            XmlNode node = languageDocument.SelectSingleNode(xpath);
            if (node == null)
                return null;
            return node.Value;
        }
    }
}
