/*
 * Hashing and device-identity helpers for the request code. MD5Hash digests the login password,
 * GenerateCheckSum signs each request envelope through HmacSha256Digest, and GetMacAddress
 * supplies the client's session hash. Digests come back as lowercase hex with the dashes removed.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System;

namespace supervisionUI.Api
{
    public static class ApiUtility
    {
        public static string MD5Hash(string message)
        {
            var encoding = new UTF8Encoding();
            byte[] hash = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(encoding.GetBytes(message));
            return BitConverter.ToString(hash)
                .Replace("-", string.Empty)
                .ToLower();
        }

        public static string HmacSha256Digest(string message, string secret)
        {
            var encoding = new UTF8Encoding();

            byte[] keyByte = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);

            HMACSHA256 hmacsha256 = new HMACSHA256(keyByte);
            return BitConverter.ToString(hmacsha256.ComputeHash(messageBytes)).Replace("-", "").ToLower();
        }

        public static string GenerateCheckSum(string data, string token, string key)
        {
            // The input is token + data + key, and the HMAC key is the token alone. For example,
            // token "T", data "D" and key "K" give the HMAC-SHA256 of "TDK" keyed by "T".
            return HmacSha256Digest(token + data + key, token);
        }

        public static string GetMacAddress()
        {
            Logger.Log("Method:" + MethodBase.GetCurrentMethod().Name, LogLevel.INFO, "GetMacAddress");
            // Takes the first Ethernet adapter in enumeration order; when there is none, the
            // result is an empty string rather than null.
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .FirstOrDefault(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet)?
                .GetPhysicalAddress()
                .ToString() ?? string.Empty;
        }
    }
}
