/*
 * Produces MD5 fingerprints of text as lowercase hexadecimal and checks a text against a given
 * fingerprint.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Brivonor.Common.Utilities
{
    public  class KeyManagement
    {
        public string getMd5Hash( string input)
        {
            
            MD5 md5Hash = MD5.Create();
            
            // Encoding.Default depends on the runtime and platform, so non-ASCII input can hash
            // differently between environments.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }


        public bool verifyMd5Hash(string input, string hash)
        {
            
            string hashOfInput = getMd5Hash(input);

            // An ordinal, case-insensitive comparison lets an uppercase hash match the lowercase
            // output of getMd5Hash.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }

        }


    }
}
