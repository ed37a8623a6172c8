using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text;

namespace Falcon
{
    /// <summary>
    /// Holds the session token and signs requests: an HMAC-SHA256 of token + data + key, keyed by
    /// the token, in lower-case hex.
    /// </summary>
    class ValtedorUtility
    {
        public const string SESSIONLESS_TOKEN = "NO-TOKEN";
        public const string CLIENT_KEY = "YOUR_CLIENT_KEY";

        private static readonly ValtedorUtility instance = new ValtedorUtility();
        private string token = SESSIONLESS_TOKEN;

        private ValtedorUtility() { }

        public static ValtedorUtility getInstance => instance;

        public string getToken() => token;

        public void setToken(string t) => token = t;

        public string getCheckSum(string request) => getSuperviseCheckSum(request, token, CLIENT_KEY);

        /// <summary>A request or reply as the log shows it: its password and session token read [hidden].</summary>
        public static string hideSecrets(string data) => Regex.Replace(data, @"(<password>|<Session>\s*<token>)[^<]*", "$1[hidden]");

        public string getSuperviseCheckSum(string request, string token, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(token)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(token + request + key));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
