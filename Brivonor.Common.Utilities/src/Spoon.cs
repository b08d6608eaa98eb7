/*
 * Holds the decoding and bookkeeping helpers behind Check. pTransmute turns a hyphenated key into
 * "machine|ddddd|ddddd" by swapping characters through fixed tables, and ConvertDate and
 * CompareDate turn the last digit group into a day and compare it with today. AppData, ReadDates
 * and WriteDates keep a small binary file of DateTime ticks for the lite trial. They share the
 * static appDataFile path, which AppData must set before either of the other two runs. pBitConvert
 * and pBitUnConvert turn text into hyphenated hex and back for the error log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;


namespace Brivonor.Common.Utilities
{
    class Spoon
    {

        public string pBitConvert(string pString) {

            string sBitString = string.Empty;

            // ASCII turns any character above 127 into '?', so round-tripping such text through
            // pBitUnConvert loses it. BitConverter.ToString gives pairs such as "48-69".
            Byte[] array = Encoding.ASCII.GetBytes(pString);

            sBitString = BitConverter.ToString(array);

            return sBitString;


        }

        public string pBitUnConvert(string pString)
        {

            string sBitString = string.Empty;

           Byte[] readBack = FromHex(pString);


           sBitString= Encoding.ASCII.GetString(readBack);

            return sBitString ;
        
        
        }

        public byte[] FromHex(string hex)
        {
            // Accepts hex with or without hyphens: "48-69" becomes "4869" and then bytes 0x48 and
            // 0x69. With an odd digit count the last digit is dropped, because Length / 2 rounds
            // down.
            hex = hex.Replace("-", "");
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        public string pTransmute(string pString)
        {

            // Removing the hyphens from a 34-character key leaves 30 characters. asIn holds them
            // one per entry so that Array.IndexOf can find where a marker character first occurs.
            pString = pString.Replace("-", "");

            //Create an array of strings to convert the string passed into.
            string[] asIn = new string[pString.Length];
            int iCounter;

            for ( iCounter = 0; iCounter < pString.Length; iCounter ++)
            {

                asIn[iCounter] = pString.Substring(iCounter, 1);
            }

            //Create an array of strings to include the alphabet and ten digits for basic encryption
            string[] as36 = new string[36];
            
            int iAlpha;
            char cAlpha;

            // as36 ends up with A–Z at positions 0–25 and the digits 0–9 at 26–35, so index 26 + n
            // yields the digit n.
            for (iAlpha = 0; iAlpha < 26; iAlpha++)
            {
                //Generate the character
                cAlpha = (char)(iAlpha + 65);
                //Convert to string and push it to the array 
                as36[iAlpha] = cAlpha.ToString();
            }
            //Begin the arry at 26 for numbers
            for (iAlpha = 0; iAlpha < 10; iAlpha++)
            {
                as36[26 + iAlpha] = iAlpha.ToString();
            }

            //Create an array of strings to test the string passed in
            string[] asFirst = { "I", "K", "Q", "F", "C", "N", "S", "P", "R", "W", "V", "O", "U", "B", "D", "L", "M", "H", "J", "Z", "A", "X", "G", "Y", "E", "T" };
            string[] asSecond = { "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T" };
            string[] asThird = { "A", "E", "I", "O", "U", "Y", "M", "T", "R", "X" };
            string[] asFourth = { "7", "4", "9" };
          
            
            string[] asFifth = { "A", "E", "I", "O", "U", "Y", "M", "T", "R", "X" };

            string sLevel = string.Empty;

            string sDateString = string.Empty;

            string sOutString = string.Empty;
            string sMACString = string.Empty;

            string sDate = string.Empty;

            string sLicenseString = string.Empty;

            string sFinalString = string.Empty;

            //Check level string {2}
            string sCheckString = string.Empty;

            int iCheck;

            int iTempIn;
            int iHold;
            int iLength;
            string sString;
            string sHolder;
            // The third character selects the key level by its position in asFifth. Only position
            // 1 is decoded; any other level leaves all three parts empty and the result is "||".
            sCheckString = pString.Substring(2, 1);
            
            iCheck = Array.IndexOf(asFifth, sCheckString);

            sCheckString = iCheck.ToString();
            
            //Determine level paramaters

            if (sCheckString == "1")
            {
                sString = asFourth[0];

                // The machine part runs from index 3 up to the first occurrence of asFourth[0]. If
                // that marker is absent, IndexOf returns -1 and Substring throws.
                iTempIn = Array.IndexOf(asIn, sString);

                sMACString = pString.Substring(3 , iTempIn-3);

                iLength = sMACString.Length;

                for (iCounter = 0; iCounter < iLength; iCounter++)
                { 
                    sHolder = sMACString.Substring(iCounter, 1);

                    iHold = Array.IndexOf(asFirst, sHolder);

                    // Each character's position in asFirst picks the character at the same
                    // position in as36. A character missing from asFirst gives -1, and as36[-1]
                    // throws, which Check's catch reports as 2.
                    sOutString = sOutString + as36[iHold];

                }

                sString = asFourth[1];

                // Each marker is searched from the start of the whole key, not after the previous
                // part. A marker character appearing earlier therefore moves where these five
                // characters are read.
                iTempIn = Array.IndexOf(asIn, sString);

                sLevel = pString.Substring(iTempIn + 1, 5);

                    iLength = sLevel.Length;

                    for (iCounter = 0; iCounter < iLength; iCounter++)
                    {

                        sHolder = sLevel.Substring(iCounter, 1);

                        iHold = Array.IndexOf(asSecond, sHolder);

                        // Each character maps to the digit equal to its position in asSecond; for
                        // example, position 3 gives as36[29], which is "3".
                        sDateString = sDateString + as36[iHold + 26];

                    }
                    //The expiration date starts 
                    sString = asFourth[2];

                    iTempIn = Array.IndexOf(asIn, sString);


                    sDate = pString.Substring(iTempIn + 1, 5);

                    iLength = sDate.Length;

                    for (iCounter = 0; iCounter < iLength; iCounter++)
                    {

                        sHolder = sDate.Substring(iCounter, 1);

                        iHold = Array.IndexOf(asThird, sHolder);

                        // This group is decoded the same way through asThird, and it is the group
                        // Check reads as the YYDDD expiry.
                        sLicenseString = sLicenseString + as36[iHold + 26];

                    }

                }

            sFinalString = sOutString + "|" + sDateString + "|" + sLicenseString; ;



            return sFinalString;

           
        }

        public string Format(string number, int batchSize, string separator)
        {
            StringBuilder result = new StringBuilder();
            // Splits number into groups of batchSize joined by separator. "ABCDEFGH" with 3 and
            // "-" runs i from 0 to 2 with offsets 0, 3 and 6, giving "ABC-DEF-GH". For "ABCDEF"
            // the i = 2 pass has offset 6 and breaks, giving "ABC-DEF", and an empty string gives
            // "". batchSize must be positive.
            for (int i = 0; i <= number.Length / batchSize; i++)
            {
                int offset = i * batchSize;
                if (i > 0 && offset >= number.Length) break;
                if (i > 0) result.Append(separator);
                result.Append(number.Substring(offset, Math.Min(batchSize, number.Length - offset)));
            }

            return result.ToString();
        }

        public DateTime ConvertDate(string pYYDDD)
        {
            string sYear = pYYDDD.Substring(0, 2);
            string sDay = pYYDDD.Substring(2, 3);

            // The two-digit year always falls in the 2000s. DDD is one-based, so "001" is January
            // 1 and "032" is February 1 of that year. The input needs at least five characters.
            sYear = "20" + sYear;

            string sMonth = "January 1, " + sYear;

            DateTime dtExpire = DateTime.Parse(sMonth, CultureInfo.InvariantCulture);

            DateTime dtNewDate = dtExpire.AddDays(Convert.ToUInt32(sDay) - 1u);

            return dtNewDate;
        }


        public int CompareDate(DateTime date1, DateTime date2)
        {
            // Returns a negative, zero or positive value as date1 is earlier than, equal to or
            // later than date2. Time of day counts, so Check passes midnight values on both sides.
            int iReturn = DateTime.Compare(date1, date2);

           

            return iReturn;
        }

        public DateTime[] AppData()
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            sPath = System.IO.Path.Combine(sPath, @"Brivonor\Brivonor SQL Multi Restore");

            // Creating the folder first keeps the first write of History.dat from failing on a
            // missing directory.
            if (!System.IO.Directory.Exists(sPath))
            {
                System.IO.Directory.CreateDirectory(sPath);
            }

           appDataFile = System.IO.Path.Combine(sPath, "History.dat");

           DateTime[] dt;

            if (File.Exists(appDataFile))
            {

              dt = ReadDates();
                

            }
            else
            {
                // First use stores two copies of the current time. The first element then stays
                // fixed across later runs and marks the start of the trial.
                dt = new[] { DateTime.Now, DateTime.Now, };

                WriteDates(dt);

           
            }
          
            // Always set the second date to the actual date
            dt[1] = DateTime.Now;

            // The refreshed second value exists only in memory and is never written back, so the
            // file keeps its first-run values. The file must hold at least two values for that
            // assignment to succeed.
            return dt;
        }

      /// <summary>
      /// Set only by AppData and shared by every instance; ReadDates and WriteDates use whatever
      /// path it holds at the time.
      /// </summary>
      static string appDataFile;


        public DateTime[] ReadDates()
        {
            var fn = new FileStream(appDataFile, FileMode.Open, FileAccess.Read);

            var dates = new List<DateTime>();

            // Reads whole 8-byte tick values while enough bytes remain, so a trailing partial
            // value is ignored. Disposing the reader also closes the FileStream.
            using (var reader = new BinaryReader(fn))
            {
                while (reader.BaseStream.Length - reader.BaseStream.Position >= sizeof(long)) dates.Add(new DateTime(reader.ReadInt64()));
                reader.Close();
            }

        
            return dates.ToArray();
        }

        public void WriteDates(IEnumerable<DateTime> dates)
        {
            // FileMode.Create truncates any existing file, so afterwards it holds exactly the
            // given dates, each as 8 bytes of ticks.
            var fs = new FileStream(appDataFile, FileMode.Create, FileAccess.Write);

            using (var writer = new BinaryWriter(fs))
            {
                foreach (var d in dates)
                    writer.Write(d.Ticks);
                writer.Close();
            }


           
        }

    }
}
