/*
 * Hashes a file's whole contents with MD5 and renders the 16 bytes as 32 hex characters; the
 * result names imported packages.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Karty_porozumění
{
    public static class Md5Helper
    {
        public static string ComputeHash(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(File.ReadAllBytes(filePath));

                //this is an extension method...
                return hash.ToHex(false);
            }
        } 

        public static string ToHex(this byte[] bytes, bool upperCase)
        {
            StringBuilder result = new StringBuilder(bytes.Length * 2);

            for (int i = 0; i < bytes.Length; i++)
                result.Append(bytes[i].ToString(upperCase ? "X2" : "x2"));

            return result.ToString();
        }
    }

}
