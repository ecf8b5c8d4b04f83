using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;



#pragma warning disable 1701,1702

namespace MWPHeaderParser
{
    public class yahoooauth2
    {

        private static string y_client_id = "YOUR_YAHOO_CLIENT_ID";
        private static string y_client_secret = "YOUR_YAHOO_CLIENT_SECRET";
        private static String decodedtoken = "";
        private static string encryptionPassword = "YOUR_ENCRYPTION_PASSWORD";
        private static byte[] salt = System.Text.Encoding.ASCII.GetBytes("YOUR_SALT_HERE");
        public static string MWPUserAppDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            Path.DirectorySeparatorChar + "Fenrorex" + Path.DirectorySeparatorChar + "MailWasher";
        private static Boolean loginTimeout = false;
        public static String getCacheDirectory()
        {
            String ret = Languages.MWPUserAppDataDirectory + Path.DirectorySeparatorChar + "cache" + Path.DirectorySeparatorChar;
            if (System.IO.File.Exists(Languages.customUserDirectoryFile))
            {
                String customuserdirectory = null;
                String currentuserdirectory = null;
                using (StreamReader fs = new StreamReader(Languages.customUserDirectoryFile))
                {
                    customuserdirectory = fs.ReadLine() + Path.DirectorySeparatorChar;
                }
                if (System.IO.File.Exists(Languages.currentUserDirectoryFile))
                {
                    using (StreamReader fs = new StreamReader(Languages.currentUserDirectoryFile))
                    {
                        currentuserdirectory = fs.ReadLine();
                    }
                    if (!string.IsNullOrEmpty(currentuserdirectory))
                    {
                        int position = currentuserdirectory.LastIndexOf('\\');
                        if (position > -1)
                        {
                            currentuserdirectory = currentuserdirectory.Substring(position + 1);
                            using (StreamWriter writer = new StreamWriter(Languages.currentUserDirectoryFile))
                            {
                                writer.WriteLine(currentuserdirectory);
                            }
                        }
                        customuserdirectory += currentuserdirectory;
                        ret = customuserdirectory;
                        if (ret.Length > 0 && ret[ret.Length - 1] != Path.DirectorySeparatorChar) ret += Path.DirectorySeparatorChar;
                        ret = ret + "cache" + Path.DirectorySeparatorChar;
                    }
                }
            }
            return ret;
        }

        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public static string Decrypt(string text)
        {
            String result = "";
            try
            {
                byte[] cipherBytes = Convert.FromBase64String(text);
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(encryptionPassword, salt);
                byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
                result = System.Text.Encoding.Unicode.GetString(decryptedData);
            }
            catch (Exception)
            {
                result = "";
            }
            return result;
        }

        public static string getLocalToken(string email)
        {
            String token = "";
            String decryptedtoken;
            try
            {
                int access_token_index = -1;
                int eol_index = -1;
                string cachedir = getCacheDirectory();
                if (!File.Exists(cachedir + email + "_token"))
                {
                    return token;
                }
                string tokenfilecontents = "";

                using (FileStream fs = File.Open(cachedir + email + "_token", FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite))
                using (BufferedStream bs = new BufferedStream(fs))
                using (StreamReader sr = new StreamReader(bs))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        tokenfilecontents = tokenfilecontents + line + "\r\n";
                    }
                }

                if (tokenfilecontents.IndexOf("\n") == -1)
                {
                    setLocalToken(email, "");
                    return token;
                }

                if (tokenfilecontents != "")
                {
                    access_token_index = tokenfilecontents.IndexOf("access_token:", StringComparison.OrdinalIgnoreCase);
                    if ((access_token_index >= 0) && (access_token_index < tokenfilecontents.Length))
                    {
                        access_token_index = access_token_index + 13;
                        eol_index = tokenfilecontents.IndexOf("\n", access_token_index);
                        if ((eol_index >= 0) && (eol_index > access_token_index) && (eol_index < tokenfilecontents.Length))
                        {
                            token = tokenfilecontents.Substring(access_token_index, eol_index - access_token_index).Trim();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogLine(err.Message);
            }
            decryptedtoken = Decrypt(token);
            if (!String.IsNullOrEmpty(decryptedtoken))
                token = decryptedtoken;
            return token;
        }

        public static String getLocalRefreshToken(String email)
        {
            String token = "";
            try
            {
                int refresh_token_index = -1;
                int eol_index = -1;
                string cachedir = getCacheDirectory();
                if (!File.Exists(cachedir + email + "_token"))
                {
                    return token;
                }
                string tokenfilecontents = "";

                using (FileStream fs = File.Open(cachedir + email + "_token", FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite))
                using (BufferedStream bs = new BufferedStream(fs))
                using (StreamReader sr = new StreamReader(bs))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        tokenfilecontents = tokenfilecontents + line + "\r\n";
                    }
                }

                if (tokenfilecontents.IndexOf("\n") == -1)
                {
                    setLocalToken(email, "");
                    return token;
                }
                if (tokenfilecontents != "")
                {
                    refresh_token_index = tokenfilecontents.IndexOf("refresh_token:",
                        StringComparison.OrdinalIgnoreCase);
                    if ((refresh_token_index >= 0) && (refresh_token_index <= tokenfilecontents.Length))
                    {
                        refresh_token_index = refresh_token_index + 14;
                        eol_index = tokenfilecontents.IndexOf("\n", refresh_token_index);
                        if (eol_index == -1)
                            eol_index = tokenfilecontents.Length;
                        if ((eol_index >= 0) && (eol_index > refresh_token_index)
                            && (eol_index <= tokenfilecontents.Length))
                        {
                            token = tokenfilecontents.Substring(refresh_token_index, eol_index - refresh_token_index).Trim();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogLine(err.Message);
            }
            return token;
        }

        public static string getLocalExpires(string email)
        {
            string expires = "";
            try
            {
                string cachedir = getCacheDirectory();
                if (!File.Exists(cachedir + email + "_token")) {
                    return expires;
                }
                string tokenfilecontents = "";

                using (FileStream fs = File.Open(cachedir + email + "_token", FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    using (BufferedStream bs = new BufferedStream(fs))
                    {
                        using (StreamReader sr = new StreamReader(bs))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                tokenfilecontents = tokenfilecontents + line + "\r\n";
                            }
                            sr.Close();
                        }
                        bs.Close();
                    }
                    fs.Close();
                }

                if (tokenfilecontents.IndexOf("\n") == -1)
                {
                    setLocalToken(email, "");
                    return expires;
                }

                if (tokenfilecontents != "")
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(tokenfilecontents))
                        {
                            int expires_index = tokenfilecontents.IndexOf("expires:", StringComparison.OrdinalIgnoreCase);
                            int eol_index = -1;
                            if ((expires_index >= 0) && (expires_index <= tokenfilecontents.Length))
                            {
                                expires_index = expires_index + 8;
                                eol_index = tokenfilecontents.IndexOf("\n", expires_index);
                                if (eol_index == -1)
                                    eol_index = tokenfilecontents.Length;
                                if ((eol_index >= 0) && (eol_index > expires_index)
                                        && (eol_index <= tokenfilecontents.Length))
                                    expires = tokenfilecontents.Substring(expires_index, eol_index - expires_index).Trim();
                                LogLine("expires3: " + expires);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        LogLine("getlocalexpires1: " + err.Message);
                    }
                }
            }
            catch (Exception err)
            {
                LogLine("getlocalexpires: " + err.Message);
            }
            return expires;
        }

        public static void setLocalToken(string email, string token)
        {
            try
            {
                if (token.Length == 0 || email.Length == 0) return;
                System.IO.File.WriteAllText(getCacheDirectory() + email + "_token", token);
            }
            catch (Exception err)
            {

            }
        }

        private static string DecodeIdToken(string id_token)
        {
            string result = "";
            string b64header = "";
            string b64profile = "";
            string b64signature = "";
            string decodedHeader = "";
            string decodedProfile = "";
            string decodedSignature = "";
            try
            {
                // split id_token
                string[] b64chunks = id_token.Split('.');
                if (b64chunks.Length == 3)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // the parts are base64url: turn them into standard Base64 before decoding
                        string b64chunk = b64chunks[i].Replace('-', '+').Replace('_', '/');
                        if (b64chunk.Length > 0)
                        {
                            if (((b64chunk.Length % 4) != 0))
                            {
                                if (((b64chunk.Length + 1) % 4) == 0)
                                    b64chunk += "=";
                                if (((b64chunk.Length + 2) % 4) == 0)
                                    b64chunk += "==";
                            }
                            switch (i)
                            {
                                case 0:
                                    b64header = b64chunk;
                                    break;
                                case 1:
                                    b64profile = b64chunk;
                                    break;
                                case 2:
                                    b64signature = b64chunk;
                                    break;
                            }
                        }
                    }
                }
                if (!String.IsNullOrEmpty(b64header) && !String.IsNullOrEmpty(b64profile) && !String.IsNullOrEmpty(b64signature))
                {
                    decodedHeader = base64decode.decode(b64header);
                    try
                    {
                        decodedProfile = base64decode.decode(b64profile);
                    }
                    catch (Exception)
                    {
                    }
                    decodedSignature = base64decode.decode(b64signature);

                    string decoded2 = "";
                    if (b64profile.Contains("_"))
                    {
                        decodedProfile = "";
                        string[] b64profile2 = b64chunks[1].Split('_');
                        if (b64profile2.Length != 0)
                        {
                            foreach (var item in b64profile2)
                            {
                                string b64chunk = item;
                                if (((b64chunk.Length % 4) != 0))
                                {
                                    if (((b64chunk.Length + 1) % 4) == 0)
                                        b64chunk += "=";
                                    if (((b64chunk.Length + 2) % 4) == 0)
                                        b64chunk += "==";
                                }
                                decoded2 = base64decode.decode(b64chunk);
                                if (!String.IsNullOrEmpty(decoded2) && !decoded2.Equals("NONE"))
                                {
                                    decodedProfile += decoded2;
                                }
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(decodedHeader) && !String.IsNullOrEmpty(decodedProfile) && !String.IsNullOrEmpty(decodedSignature))
                        result = decodedProfile;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static Boolean IsTokenValid(string id_token, string token, string email)
        {
            Boolean result = false;
            if (String.IsNullOrEmpty(token))
                return false;
            if (String.IsNullOrEmpty(id_token))
                return false;
            if (String.IsNullOrEmpty(email))
                return false;
            string token_email = "";
            string decoded_id_token = DecodeIdToken(id_token);
            decodedtoken = decoded_id_token;

            var unixtimestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            try
            {
                if (!String.IsNullOrEmpty(decoded_id_token))
                {
                    JObject claims = JObject.Parse(decoded_id_token);
                    if (claims.HasValues)
                    {
                        try
                        {
                            JValue email_claim = claims.GetValue("email") as JValue;
                            if ((email_claim.Value != null) && (email_claim.Type == JTokenType.String))
                                token_email = email_claim.Value.ToString().Trim();
                        }
                        catch (Exception)
                        {
                            token_email = "";
                        }
                    }
                }
                if (!String.IsNullOrEmpty(token_email) && token_email.ToLower().Equals(email, StringComparison.OrdinalIgnoreCase))
                    result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static string updateToken(string refreshToken)
        {
            string token = "";
            string jsonstr = "";
            try
            {
                WebRequest req = WebRequest.Create("https://api.login.yahoo.com/oauth2/get_token");
                req.Method = "POST";
                string bodyContent =  "client_id=" + y_client_id + "&";
                bodyContent = bodyContent + "client_secret=" + y_client_secret + "&";
                bodyContent = bodyContent + "redirect_uri=oob&";
                bodyContent = bodyContent + "refresh_token=" + refreshToken + "&";
                bodyContent = bodyContent + "grant_type=refresh_token";
                byte[] bodyContentBytes = System.Text.Encoding.UTF8.GetBytes(bodyContent);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = bodyContentBytes.Length;
                Stream writeStream = req.GetRequestStream();
                writeStream.Write(bodyContentBytes, 0, bodyContentBytes.Length);
                writeStream.Close();
                WebResponse resp = req.GetResponse();
                Stream stream = resp.GetResponseStream();
                StreamReader sr = new StreamReader(stream);
                jsonstr = sr.ReadToEnd();
                int pos1 = -1;
                int pos2 = -1;
                pos1 = jsonstr.IndexOf("\"access_token\":", StringComparison.OrdinalIgnoreCase);
                if (pos1 != -1)
                {
                    pos1 = pos1 + 14;
                    if (pos1 <= jsonstr.Length)
                    {
                        pos1 = jsonstr.IndexOf("\"", pos1);
                        if (pos1 != -1)
                        {
                            pos1++; // get through the " itself
                            pos2 = jsonstr.IndexOf("\"", pos1);
                            if ((pos2 != -1) && (pos2 > pos1))
                            {
                                token = jsonstr.Substring(pos1, pos2 - pos1);
                            }
                        }
                    }
                }
                sr.Close();
                resp.Close();
                stream.Close();
            }
            catch (Exception err)
            {
                token = "";
            }
            return token;
        }

        static void ThreadProc(Object param)
        {
        }

        static void DoOauthTask(System.Threading.Thread t, String userEmail, String accountName)
        {
            t.Start(userEmail + "|" + accountName);
            return;

        }

        static void LogLine(String str)
        {
        }

        public static string GetUIOAuth2(String accountName, String userEmail)
        {
            String result = "";
            String token = getLocalToken(userEmail);
            if (!string.IsNullOrEmpty(token))
            {
                result = MakeOAuthCredentials(userEmail, token);
            }
            return result;
        }

        public static string GetUIToken(String accountName, String userEmail)
        {
            return GetUIOAuth2(accountName, userEmail);
        }

        public String TimeToEpoch(DateTime time)
        {
            return ((Int32)(time - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        public int TimeToEpochInt(DateTime time)
        {
            return (Int32)(time - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        static string MakeOAuthCredentials(string login, string token, string vendor = null)
        {
            byte[] part1 = System.Text.Encoding.UTF8.GetBytes("user=" + login);
            byte[] part2 = System.Text.Encoding.UTF8.GetBytes("auth=Bearer ");
            byte[] part3 = System.Text.Encoding.UTF8.GetBytes(token);
            using (var stream = new MemoryStream())
            {
                stream.Write(part1, 0, part1.Length);
                stream.WriteByte(1);
                stream.Write(part2, 0, part2.Length);
                stream.Write(part3, 0, part3.Length);
                stream.WriteByte(1);
                stream.WriteByte(1);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
