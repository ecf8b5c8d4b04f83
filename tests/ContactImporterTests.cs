using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace Tests
{
    public class ContactImporterTests
    {
        static readonly String exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ContactImporterTests).Assembly.CodeBase).LocalPath), "ContactImporter.exe");
        static readonly String output;
        static readonly String books = Path.Combine(TestFolder.Root, "books");

        static ContactImporterTests()
        {
            TestFolder.Use();
            String dataFolder = (String)Assembly.LoadFrom(exe).GetType("ContactImporter.Program")
                .GetField("MWPUserAppDataDirectory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // the calling program creates the data folder
            Directory.CreateDirectory(dataFolder);
            output = Path.Combine(dataFolder, "contactsAB.txt");
            Directory.CreateDirectory(Path.Combine(books, "vcards"));
            Directory.CreateDirectory(Path.Combine(books, "wlm"));
            File.WriteAllText(Path.Combine(books, "tb.txt"), "Ann Alpha;ann@example.com\r\n\r\nBob Beta;bob@example.com,bob2@example.com\r\n");
            File.WriteAllText(Path.Combine(books, "tbhistory.txt"), "hist@example.com\n");
            File.WriteAllText(Path.Combine(books, "sm.txt"), "Sam Sea;sam@example.com\n");
            File.WriteAllText(Path.Combine(books, "smhistory.txt"), "smhist@example.com\n");
            File.WriteAllText(Path.Combine(books, "profile.txt"), "Olga Out;olga@example.com\n");
            File.WriteAllText(Path.Combine(books, "auto.txt"), "old-outlook@example.com\n");
            File.WriteAllText(Path.Combine(books, "auto14.txt"), "auto14@example.com\n");
            File.WriteAllText(Path.Combine(books, "vcards", "vera.vcf"),
                "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Vera Card\r\nEMAIL;TYPE=home:vera@example.com\r\nEMAIL:vera2@example.com\r\nEND:VCARD\r\n");
            // OtherEmail is Binary: neither Text nor LongText, so it is not read
            File.WriteAllText(Path.Combine(books, "wlm", "contacts.edb"),
                "[Settings]\nKey:Text:ASCII\nvalue\n[SimpleContact-1]\n" +
                "FirstName:Text:Unicode\tLastName:Text:ASCII\tHomeEmail:LongText:Unicode\tOtherEmail:Binary:None\tWorkEmail:LongText:ASCII\n" +
                "Dana\tDelta\tdana@home.example\tdana@other.example\tdana@work.example\n");
        }

        [Fact]
        public void ImportWritesEveryAddressBook()
        {
            Run(true);
            Assert.Equal(new[]
            {
                "Ann Alpha;ann@example.com",
                "Bob Beta;bob@example.com,bob2@example.com",
                "hist@example.com",
                "Sam Sea;sam@example.com",
                "smhist@example.com",
                "Olga Out;olga@example.com",
                "auto14@example.com",
                "Vera Card;vera@example.com,vera2@example.com",
                "Dana Delta;dana@home.example,dana@work.example",
            }, File.ReadAllLines(output).Where(line => line != ""));
        }

        [Fact]
        public void WrongKeyWritesNothing()
        {
            Run(false);
            Assert.False(File.Exists(output));
        }

        // Launches the importer as the calling program does, with a key for this minute or a stale one
        static void Run(bool rightKey)
        {
            for (int tries = 0; tries < 2; tries++)
            {
                File.Delete(output);
                DateTime now = DateTime.Now;
                String key = Convert.ToBase64String(Encoding.ASCII.GetBytes("Blue Lagoon" +
                    now.AddHours(rightKey ? 0 : -1).ToString("MM/dd/yyyy HH:mm:00", CultureInfo.InvariantCulture)));
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + key);
                start.UseShellExecute = false;
                start.EnvironmentVariables["LANG"] = "C";
                start.EnvironmentVariables["LC_ALL"] = "C";
                // a listed path that doesn't exist is passed over
                start.EnvironmentVariables["Thunderbird_GetABPath"] = Path.Combine(books, "missing.txt") + "\r\n" + Path.Combine(books, "tb.txt");
                start.EnvironmentVariables["Thunderbird_GetHistoryPath"] = Path.Combine(books, "tbhistory.txt");
                start.EnvironmentVariables["Seamonkey_GetABPath"] = Path.Combine(books, "sm.txt");
                start.EnvironmentVariables["Seamonkey_GetHistoryPath"] = Path.Combine(books, "smhistory.txt");
                start.EnvironmentVariables["MSO_GetDefaultProfile"] = Path.Combine(books, "profile.txt");
                start.EnvironmentVariables["GetOutlookVersion"] = "14";
                start.EnvironmentVariables["MSO_GetAutocompletePath"] = Path.Combine(books, "auto.txt");
                start.EnvironmentVariables["MSO_GetAutocompletePath14"] = Path.Combine(books, "auto14.txt");
                start.EnvironmentVariables["MSO_GetvCardPath"] = Path.Combine(books, "vcards");
                start.EnvironmentVariables["WLM_GetABPath"] = Path.Combine(books, "wlm") + "/\n";
                using (Process importer = Process.Start(start))
                {
                    importer.WaitForExit();
                }
                // the key holds for its minute only: build it again if the minute rolled over meanwhile
                if (!rightKey || File.Exists(output) || DateTime.Now.Minute == now.Minute)
                    return;
            }
        }
    }
}
