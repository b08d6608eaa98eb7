/*
 * Checks a license key against this machine's server name and prints the numeric result with a
 * readable meaning, then hashes the second argument with MD5 and checks that hash against the same
 * text. Both steps run on every call, whatever the license result.
 */
using System;
using Brivonor.Common.Utilities;

namespace Example
{
    // A short use of Brivonor.Common.Utilities: mono Example.exe <license key> <text>
    class Program
    {
        static void Main(string[] args)
        {
            // Exactly two arguments are required; any other count prints the usage line and ends
            // the program.
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: mono Example.exe <license key> <text>");
                return;
            }
            string sMachineName = new SoftEnvironment().getServerName();
            int iCheck = new Check().Validate(sMachineName, args[0]);
            // For example, code 7 prints "trial", and any code not listed in Meaning, such as 2 or
            // 6, prints "invalid".
            Console.WriteLine("Machine " + sMachineName + ", licence check " + iCheck + ": " + Meaning(iCheck));

            KeyManagement keys = new KeyManagement();
            string sHash = keys.getMd5Hash(args[1]);
            // The hash is verified against the text it was just computed from.
            Console.WriteLine("MD5 of \"" + args[1] + "\": " + sHash + ", verified: " + keys.verifyMd5Hash(args[1], sHash));
        }

        // The codes are those of Check.Validate.
        static string Meaning(int iCheck)
        {
            switch (iCheck)
            {
                case 0: return "valid";
                case 1: return "expired";
                case 3: return "no machine name";
                case 4: return "no key";
                case 5: return "trial over";
                case 7: return "trial";
                default: return "invalid";
            }
        }
    }
}
