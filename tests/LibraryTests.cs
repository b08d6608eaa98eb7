/*
 * Calls the licence library directly: Validate's return codes for an empty host, for a message in
 * place of a key, and for a malformed or wrongly filled key; the trial key before and after its
 * trial file ages past fourteen days; a stored registry key read back; and MD5 hashing. Tests that
 * write the registry or the trial file run inside LicenceState, so the machine's own key and trial
 * file are put back afterwards.
 */
using System;
using System.IO;
using Brivonor.Common.Utilities;
using Xunit;

namespace SQLMultiRestore.Tests
{
    public class LibraryTests
    {
        const string TrialKey = "FS0MMD-SSMRCB-MTRXJS-USVLME-OPHPY1";

        [Fact]
        public void ValidateRefusesMissingOrMalformedInput()
        {
            Check check = new Check();

            Assert.Equal(3, check.Validate("", TrialKey));
            Assert.Equal(4, check.Validate("HOST", "License Key does not exist. Contact support@vendor.example"));
            Assert.Equal(2, check.Validate("HOST", "ABC-DEF"));
            Assert.Equal(2, check.Validate("HOST", "AAAAAA-AAAAAA-AAAAAA-AAAAAA-AAAAAA"));
        }

        [Fact]
        public void TheTrialKeyHoldsForFourteenDays()
        {
            using (new LicenceState())
            {
                File.Delete(LicenceState.TrialFile);
                Assert.Equal(7, new Check().Validate("HOST", TrialKey));

                // Two timestamps fifteen days in the past put the trial one day beyond its
                // fourteen days, which turns the result from 7 to 5.
                using (BinaryWriter writer = new BinaryWriter(File.Create(LicenceState.TrialFile)))
                {
                    writer.Write(DateTime.Now.AddDays(-15).Ticks);
                    writer.Write(DateTime.Now.AddDays(-15).Ticks);
                }
                Assert.Equal(5, new Check().Validate("HOST", TrialKey));
            }
        }

        [Fact]
        public void TheStoredKeyIsReadBack()
        {
            using (new LicenceState())
            {
                new SoftEnvironment().setRegistry("STORED-KEY", false);

                Assert.Equal("STORED-KEY", new SoftEnvironment().getRegistry());
            }
        }

        [Fact]
        public void Md5HashIsVerifiedWhateverItsCase()
        {
            KeyManagement keys = new KeyManagement();

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", keys.getMd5Hash("abc"));
            // An uppercase hex string still verifies, so the hash comparison ignores case.
            Assert.True(keys.verifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(keys.verifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }
    }
}
