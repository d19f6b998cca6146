/*
 * Computes an HMAC-SHA256 of the request text, keyed with the given key, both ASCII-encoded, and
 * returns the digest as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace Core.Utils
{
    public class Crypto
    {
        public static string GetHMAC(string authCreationKey, string requestData)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(authCreationKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(requestData)));
            }
        }
    }
}
