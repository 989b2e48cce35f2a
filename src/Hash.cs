using System.Security.Cryptography;
using System.Text;

namespace TELRERIX
{
    /// <summary>
    /// Keyed one-way hash of a text. The same text and passphrase always give the same value, so the
    /// server compares what it stored.
    /// </summary>
    class Hash
    {
        public static string Encrypt(string text, string passphrase)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(passphrase)))
            {
                var sb = new StringBuilder();
                foreach (byte b in hmac.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
