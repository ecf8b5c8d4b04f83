using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MWPHeaderParser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestFolder
    {
        public static readonly String Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        static TestFolder()
        {
            // Mono's ApplicationData follows XDG_CONFIG_HOME: keep out of the user's real data folder
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        public static void Use()
        {
        }
    }

    public class LibraryTests
    {
        static LibraryTests()
        {
            TestFolder.Use();
            Directory.CreateDirectory(yahoooauth2.getCacheDirectory());
        }

        [Fact]
        public void ChoiceDialogContinueGivesSixFlags()
        {
            Task user = Drive<MWPWebContactsChoise>(dialog =>
            {
                Assert.Equal(Languages.FindLanguageString("Language/MWPWebContactsChoise/Caption/@Text"), dialog.Text);
                Assert.Equal("Continue", dialog.button1.Text);
                dialog.csvCheckBox.Checked = true;
                dialog.button1.PerformClick();
            });
            Assert.Equal("011111", WebContacts.GetWebServiceChoise());
            user.Wait();
            Assert.Null(Languages.FindLanguageString("Language/MWPWebContactsChoise/Missing/@Text"));
        }

        [Fact]
        public void CancelGivesNoChoiceAndNoToken()
        {
            Task user = Drive<MWPWebContactsChoise>(dialog => dialog.button2.PerformClick());
            Assert.Equal("000000", WebContacts.GetWebServiceChoise());
            user.Wait();

            user = Drive<MWPWebContactsAuth>(dialog =>
            {
                dialog.textBox1.Text = "someone@example.com";
                dialog.button2.PerformClick();
            });
            Assert.Equal("", WebContacts.GetWebServiceToken("https://example.com/", 3));
            user.Wait();
        }

        [Fact]
        public void DialogsKeepTheirOwnTextsWithoutLanguageFile()
        {
            String file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Languages).Assembly.CodeBase).LocalPath), "English.xml");
            FieldInfo loaded = typeof(Languages).GetField("languageDocument", BindingFlags.NonPublic | BindingFlags.Static);
            File.Move(file, file + ".away");
            loaded.SetValue(null, null);
            try
            {
                Task user = Drive<MWPWebContactsChoise>(dialog =>
                {
                    Assert.Equal("Import Contacts", dialog.Text);
                    Assert.Equal("Continue", dialog.button1.Text);
                    dialog.button2.PerformClick();
                });
                Assert.Equal("000000", WebContacts.GetWebServiceChoise());
                user.Wait();

                user = Drive<MWPWebContactsAuth>(dialog =>
                {
                    Assert.Equal("Apple ID:", dialog.label2.Text);
                    Assert.Equal("OK", dialog.button1.Text);
                    dialog.button2.PerformClick();
                });
                Assert.Equal("", WebContacts.GetWebServiceToken("https://example.com/", 3));
                user.Wait();
            }
            finally
            {
                File.Move(file + ".away", file);
                loaded.SetValue(null, null);
            }
        }

        [Fact]
        public void ICloudSignInGivesIdAndPassword()
        {
            Task user = Drive<MWPWebContactsAuth>(dialog =>
            {
                Assert.Equal("Apple ID:", dialog.label2.Text);
                Assert.True(dialog.textBox2.UseSystemPasswordChar);
                dialog.textBox1.Text = " someone@example.com ";
                dialog.textBox2.Text = "abcd-efgh-ijkl ";
                dialog.button1.PerformClick();
            });
            Assert.Equal("someone@example.com|abcd-efgh-ijkl", WebContacts.GetWebServiceToken("https://example.com/", 3));
            user.Wait();
        }

        [Fact]
        public void YahooSignInGivesPastedCode()
        {
            Task user = Drive<MWPWebContactsYAuth>(dialog =>
            {
                Assert.Equal("https://example.com/request_auth?redirect_uri=oob", dialog.Url);
                dialog.Controls.Find("textBox1", true)[0].Text = "  abc123  ";
                dialog.BtnOK.PerformClick();
            });
            Assert.Equal("abc123", WebContacts.GetWebServiceToken("https://example.com/request_auth?redirect_uri=oob", 2));
            user.Wait();
        }

        [Fact]
        public void GoogleSignInGivesCodeOfRedirect()
        {
            Task user = Drive<MWPWebContactsAuth>(dialog =>
            {
                WebBrowser browser = (WebBrowser)dialog.Controls.Find("webBrowser1", true)[0];
                MethodInfo onNavigated = typeof(WebBrowser).GetMethod("OnNavigated", BindingFlags.NonPublic | BindingFlags.Instance);
                // landing on the sign-out page leaves the dialog open for the sign-in
                onNavigated.Invoke(browser, new object[] { new WebBrowserNavigatedEventArgs(new Uri("https://accounts.google.com/Logout")) });
                Assert.True(dialog.Visible);
                Assert.Equal("", dialog.token);
                onNavigated.Invoke(browser, new object[] { new WebBrowserNavigatedEventArgs(new Uri("http://localhost/?code=4%2F0Ab-x&scope=email")) });
            });
            Assert.Equal("4/0Ab-x", WebContacts.GetWebServiceToken("https://accounts.google.com/o/oauth2/auth", 0));
            user.Wait();
        }

        [Fact]
        public void CachedTokensAreRead()
        {
            String email = "reader@example.com";
            Assert.Equal("", yahoooauth2.getLocalToken(email));
            Assert.Equal("", yahoooauth2.getLocalRefreshToken(email));
            Assert.Equal("", yahoooauth2.getLocalExpires(email));

            yahoooauth2.setLocalToken(email, "access_token:" + Encrypt("secret-access") + "\r\nrefresh_token:refresh-1\r\nexpires:1700000000\r\n");
            Assert.True(File.Exists(yahoooauth2.getCacheDirectory() + email + "_token"));
            Assert.Equal("secret-access", yahoooauth2.getLocalToken(email));
            Assert.Equal("refresh-1", yahoooauth2.getLocalRefreshToken(email));
            Assert.Equal("1700000000", yahoooauth2.getLocalExpires(email));

            // a value that isn't encrypted is given back as it stands
            yahoooauth2.setLocalToken(email, "access_token:plain\r\n");
            Assert.Equal("plain", yahoooauth2.getLocalToken(email));

            // a custom data folder with no user named in redirect.dat leaves the cache where it was
            FieldInfo customFile = typeof(Languages).GetField("customUserDirectoryFile");
            Object givenCustomFile = customFile.GetValue(null);
            String cache = yahoooauth2.getCacheDirectory();
            String custom = Path.Combine(TestFolder.Root, "custom");
            File.WriteAllText(Path.Combine(TestFolder.Root, "custom.dat"), custom + "\n");
            customFile.SetValue(null, Path.Combine(TestFolder.Root, "custom.dat"));
            try
            {
                Assert.Equal(cache, yahoooauth2.getCacheDirectory());
                // one that names a user puts it in that user's folder of the custom one
                File.WriteAllText(Languages.currentUserDirectoryFile, "User1\n");
                Assert.Equal(Path.Combine(custom, "User1", "cache") + Path.DirectorySeparatorChar, yahoooauth2.getCacheDirectory());
            }
            finally
            {
                customFile.SetValue(null, givenCustomFile);
                File.Delete(Languages.currentUserDirectoryFile);
            }
        }

        [Fact]
        public void XOAuth2CredentialIsMadeFromCachedToken()
        {
            Assert.Equal("", yahoooauth2.GetUIToken("", "nobody@example.com"));

            yahoooauth2.setLocalToken("imap@example.com", "access_token:" + Encrypt("ya29.token") + "\r\n");
            String credential = yahoooauth2.GetUIToken("account", "imap@example.com");
            Assert.Equal("user=imap@example.com\u0001auth=Bearer ya29.token\u0001\u0001",
                Encoding.UTF8.GetString(Convert.FromBase64String(credential)));
        }

        [Fact]
        public void IdTokenMustCarryTheEmail()
        {
            String idToken = Base64Url("{\"alg\":\"RS256\"}") + "." + Base64Url("{\"email\":\"Someone@Example.com\",\"sub\":\"1\"}") + "." + Base64Url("signature");
            Assert.True(yahoooauth2.IsTokenValid(idToken, "token", "someone@example.com"));
            Assert.False(yahoooauth2.IsTokenValid(idToken, "token", "other@example.com"));
            // the payload of a name such as this one holds base64url's '_' and '-'
            Assert.True(yahoooauth2.IsTokenValid(Base64Url("{\"alg\":\"RS256\"}") + "." + Base64Url("{\"email\":\"someone@example.com\",\"name\":\"Zo\u00eb>>\"}") + "." + Base64Url("signature"),
                "token", "someone@example.com"));
            Assert.False(yahoooauth2.IsTokenValid(idToken, "", "someone@example.com"));
            Assert.False(yahoooauth2.IsTokenValid("e30.not-base64!.c2ln", "token", "someone@example.com"));
            Assert.False(yahoooauth2.IsTokenValid(idToken.Substring(0, idToken.LastIndexOf('.')), "token", "someone@example.com"));
        }

        [Fact]
        public void RefreshAsksTheTokenEndpoint()
        {
            WebRequest.RegisterPrefix("https://api.login.yahoo.com/oauth2/get_token", new TokenEndpoint());
            Assert.Equal("access-for-refresh-7", yahoooauth2.updateToken("refresh-7"));
            Assert.Equal("", yahoooauth2.updateToken(""));
        }

        static String Base64Url(String text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        // The token cache holds access tokens encrypted the way yahoooauth2.Decrypt reads them
        static String Encrypt(String text)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            PasswordDeriveBytes pdb = new PasswordDeriveBytes((String)typeof(yahoooauth2).GetField("encryptionPassword", flags).GetValue(null),
                (byte[])typeof(yahoooauth2).GetField("salt", flags).GetValue(null));
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            byte[] plain = Encoding.Unicode.GetBytes(text);
            return Convert.ToBase64String(alg.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }

        // Acts as the user on the dialog the library opens, on the dialog's own thread
        static Task Drive<T>(Action<T> act) where T : Form
        {
            return Task.Run(() =>
            {
                for (int i = 0; i < 200; i++)
                {
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (form != null && form.IsHandleCreated)
                    {
                        form.Invoke(new Action(() =>
                        {
                            try
                            {
                                act(form);
                            }
                            catch
                            {
                                form.Close();
                                throw;
                            }
                        }));
                        // a dialog the user's act didn't close fails the test instead of hanging it
                        for (int wait = 0; wait < 100 && form.Visible; wait++)
                            Thread.Sleep(50);
                        if (form.Visible)
                        {
                            form.Invoke(new Action(form.Close));
                            throw new TimeoutException(typeof(T).Name + " stayed open");
                        }
                        return;
                    }
                    Thread.Sleep(50);
                }
                throw new TimeoutException(typeof(T).Name);
            });
        }
    }
}
