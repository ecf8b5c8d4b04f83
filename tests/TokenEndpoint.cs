using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Tests
{
    // Stands in for Yahoo's OAuth2 token endpoint: answers a refresh_token grant with a new access token
    class TokenEndpoint : WebRequest, IWebRequestCreate
    {
        private MemoryStream body = new MemoryStream();

        public WebRequest Create(Uri uri)
        {
            // A fresh instance per request keeps one request's form body from leaking into the
            // next.
            return new TokenEndpoint();
        }

        public override String Method { get; set; }
        public override String ContentType { get; set; }
        public override long ContentLength { get; set; }

        public override Stream GetRequestStream()
        {
            // GetResponse reads this with ToArray, which still works after the caller closes the
            // stream.
            return body;
        }

        public override WebResponse GetResponse()
        {
            // A duplicate key makes ToDictionary throw, and a pair without '=' fails on pair[1].
            var form = Encoding.UTF8.GetString(body.ToArray()).Split('&')
                .Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
            if (Method != "POST" || ContentType != "application/x-www-form-urlencoded"
                || form["grant_type"] != "refresh_token" || form["refresh_token"] == "")
                throw new WebException("400 Bad Request", WebExceptionStatus.ProtocolError);
            // The token echoes the refresh token, so "abc" yields "access-for-abc".
            return new Answer("{\"access_token\":\"access-for-" + form["refresh_token"] + "\",\"token_type\":\"bearer\",\"expires_in\":3600}");
        }

        class Answer : WebResponse
        {
            private String json;

            public Answer(String json)
            {
                this.json = json;
            }

            public override Stream GetResponseStream()
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(json));
            }

            public override void Close()
            {
            }
        }
    }
}
