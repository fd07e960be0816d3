using System;
using System.Security.Cryptography;
using System.Text;

namespace PCSpeedUp.Misc
{
    public static class CryptoHash
    {
        /// <summary>
        /// The code is separated by a dash, which is not part of the unique code, so we must get
        /// all words promptly and calc its sha256
        /// </summary>
        private static string[] GetSeperatedStrings(string code)
        {
            // A code with no dash gives one part, the whole code.
            string[] arr = code.Split('-');
            return arr;
        }

        /// <summary>
        /// Unique Code to localize users without installed PCSU
        /// </summary>
        public static bool CheckUniqueCode(string code)
        {
            bool bGeo = false;

            if (!string.IsNullOrEmpty(code))
            {
                string[] arr = GetSeperatedStrings(code);
                foreach (string word in arr)
                {
                    // Each part is upper-cased before hashing, so letters match in either case.
                    // The loop stops at the first matching part.
                    if (CheckSubString(word.ToUpper()))
                    {
                        bGeo = true;
                        break;
                    }
                }

                return bGeo;
            }

            // Null or empty input is false and never reaches the hash.
            return bGeo;
        }

        /// <summary>
        /// Single check of sha2
        /// </summary>
        private static bool CheckSubString(string code)
        {
            try
            {
                using (SHA256Managed sha2 = new SHA256Managed())
                {
                    // BitConverter.ToString gives upper-case hex byte pairs joined by dashes, the
                    // same form as parseID. The 32 bytes of a SHA-256 hash make 95 characters.
                    string val = BitConverter.ToString(sha2.ComputeHash(Encoding.UTF8.GetBytes(code)));
                    return (val == parseID);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
                return false;
            }
        }

        private static string parseID = "5A-3C-CE-EF-73-A2-1F-7A-E1-20-14-25-AC-BF-66-1B-39-36-E4-D3-DA-E2-A9-C2-63-FB-1C-5B-42-48-FF-6B";
    }
}
