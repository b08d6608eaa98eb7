/*
 * Decides whether the product's stored license can be used on this machine and reports the result
 * as an integer code. pCheck collects the machine name and the key stored in the local-machine
 * registry, then passes both to Validate. Validate runs cheap shape checks first. It then takes
 * either the fixed lite-key trial path or full decoding through Spoon. Any exception during
 * decoding is written, hex-encoded, to errorlog.txt beside the assembly and reported as 2.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace Brivonor.Common.Utilities
{
    public  class Check
    {
        public int pCheck()
        {

            SoftEnvironment Server = new SoftEnvironment();

           // Only the HKEY_LOCAL_MACHINE copy of the key is read, so a key stored only in the
           // current-user hive is not seen here.
           return Validate(Server.getServerName(), Server.getRegistry());
           
        }


        public int Validate(string MachineName, string LicenseKey)
        {
            // Later steps index into both strings, so empty or null input must be rejected here
            // first, with 3 for the name.
            if (MachineName == "" || MachineName == null)
            {
                return 3;
            }
            // getRegistry returns this exact text when the value is missing, so an absent registry
            // value also yields 4.
            if (LicenseKey == "" || LicenseKey == null || LicenseKey == "License Key does not exist. Contact support@vendor.example")
            {
                return 4;
            }
            // Any length other than 34 gives 2; hyphens count, as in the lite key's five groups of
            // six joined by four hyphens.
            if (LicenseKey.Length < 34 || LicenseKey.Length > 34)
            {
                return 2;
            }


            //Check for lite key 
            if (LicenseKey == "FS0MMD-SSMRCB-MTRXJS-USVLME-OPHPY1")
            {

                //Enforce lite period restriction here


                Spoon cd = new Spoon();

                 // The first element is the time recorded on first use and the second is now. Date
                 // drops the time of day, so whole calendar days are counted: first use on day 1
                 // checked on day 16 gives 15 and returns 5, while day 15 gives 14 and returns 7.
                 DateTime[] dts = cd.AppData();

                TimeSpan ts = dts[1].Date.Subtract(dts[0].Date);

                if (ts.Days > 14)
                {
                    //This is <0 and should return an expired key
                    return 5;
  
                }
                                
                return 7;

            }

            try
            {
                //return 0 is valid key-- right now ignoring engine level check
                string sMachineName = string.Empty;
                string sLicense = string.Empty;

                string sDecString = string.Empty;

                
                string sExpiration = string.Empty;

                Spoon TwoStep = new Spoon();

                sDecString = TwoStep.pTransmute(LicenseKey);

                // Decoded text has the form machine|ddddd|ddddd. The name runs up to the first
                // pipe, and the five characters from intPosition+7 skip the second pipe and are
                // read as YYDDD. A key at any other level decodes to "||", which is too short for
                // these substrings, so the catch returns 2.
                int intPosition = sDecString.IndexOf("|");

                sMachineName = sDecString.Substring(0, intPosition);

                sLicense = sDecString.Substring(intPosition + 1, 5); 

                sExpiration = sDecString.Substring(intPosition + 7, 5);

                //Compare dates
                System.DateTime dtDate;

                dtDate = System.DateTime.Today;

                int iTest;

                // Both sides are midnight values, so a key expiring today compares as 0 and still
                // returns 0.
                iTest = TwoStep.CompareDate(TwoStep.ConvertDate(sExpiration), dtDate);

                // The machine match ignores case, and a mismatch returns 2 even when the expiry
                // has also passed.
                if (sMachineName.ToUpper() != MachineName.ToUpper())
                {
                    return 2;
                }

                else
                {
             

                        if (iTest < 0)
                        {
 
                            return 1;
                        }
                   
                        return 0;

                   }
            }
            catch (Exception Ex)
            {
                // pBitConvert turns the log text into hyphenated ASCII hex, which pBitUnConvert
                // reverses. WriteAllText replaces the file, so only the latest failure is kept.
                String sString = "********" + DateTime.Today;

                sString = sString + Ex.ToString();
               
                Spoon cd2 = new Spoon();

                sString = cd2.pBitConvert(sString);

                string path = Assembly.GetExecutingAssembly().Location;
                FileInfo fileInfo = new FileInfo(path);
                DirectoryInfo assemblyDirectory = fileInfo.Directory;



                System.IO.File.WriteAllText(assemblyDirectory.FullName + @"\errorlog.txt", sString);

                return 2;
            }

                      
        }

    }
}
