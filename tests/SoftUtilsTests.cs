using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SQLMultiRestore_v1_0_0_0;
using Xunit;

namespace SQLMultiRestore.Tests
{
    public class SoftUtilsTests
    {
        [Fact]
        public void ListsEachServerFolderAsAnInstance()
        {
            string root = Helpers.NewServerRoot();
            Helpers.NewFolder(root, "SQLDEV02");

            // The names are sorted before comparing, since Directory.GetDirectories promises no
            // order.
            var names = SoftUtils.ListAllKnownInstances().Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]).OrderBy(n => n);

            Assert.Equal(new[] { "SQLDEV01", "SQLDEV02" }, names);
        }

        [Fact]
        public void FillsTheComboWithOrWithoutSystemDatabases()
        {
            string root = Helpers.NewServerRoot();
            ComboBox all = new ComboBox();
            ComboBox own = new ComboBox();

            SoftUtils.FillComboWithDatabases("SQLDEV01", true, ref all);
            SoftUtils.FillComboWithDatabases("SQLDEV01", false, ref own);

            Assert.Equal(new[] { "master", "model", "msdb", "tempdb" }, all.Items.Cast<string>());
            // A fresh server lists nothing without the system databases, because only a restore
            // leaves a ".database" record.
            Assert.Empty(own.Items);

            // A server that accepts only a SQL Server login is listed with the login of step 1.
            File.WriteAllLines(Path.Combine(root, "SQLDEV01", "logins"), new[] { "restorer secret" });
            GlobalVariables.Step1Auth = "SQL Server Authentication";
            GlobalVariables.Step1Login = "restorer";
            GlobalVariables.Step1Password = "secret";
            ComboBox withLogin = new ComboBox();
            try
            {
                SoftUtils.FillComboWithDatabases("SQLDEV01", true, ref withLogin);
            }
            finally
            {
                // The reset sits in finally so that later tests, which share GlobalVariables,
                // never connect with this login even if the fill throws.
                GlobalVariables.Step1Auth = "";
            }
            Assert.Equal(4, withLogin.Items.Count);
        }

        [Fact]
        public void RestoresEachBackupOfTheFolderIntoTheDestination()
        {
            string root = Helpers.NewServerRoot();
            string source = Helpers.NewFolder(root, "backups");
            string destination = Helpers.NewFolder(root, "data");
            Helpers.WriteBackup(source, "Sales.bak", "Sales");
            Helpers.WriteBackup(source, "Stock.bak", "Stock");
            Helpers.WriteBackup(source, "Other.txt", "Other");

            // Other.txt lacks the "bak" extension, so only Sales and Stock are expected to be
            // restored.
            Assert.Equal(1, SoftUtils.DatabaseRestore("SQLDEV01", source + "\\", destination + "\\", "bak"));

            ComboBox own = new ComboBox();
            SoftUtils.FillComboWithDatabases("SQLDEV01", false, ref own);
            Assert.Equal(new[] { "Sales", "Stock" }, own.Items.Cast<string>());
            // The backups name files under C:\Data, yet the files land in the destination, so each
            // file is relocated by its file name.
            Assert.Equal(new[] { "Sales.mdf", "Sales_log.ldf", "Stock.mdf", "Stock_log.ldf" }, Directory.GetFiles(destination).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void ARestoreFromAMissingFolderReturnsZero()
        {
            string root = Helpers.NewServerRoot();

            // A missing source folder gives 0 rather than an exception, and the helper closes any
            // message box shown on the way.
            int result = Helpers.ClosingMessageBoxes(() => SoftUtils.DatabaseRestore("SQLDEV01", Path.Combine(root, "missing"), root, "bak"));

            Assert.Equal(0, result);
        }

        [Fact]
        public void AShortDestinationAfterALongOneGetsOneSeparator()
        {
            string root = Helpers.NewServerRoot();
            string first = Helpers.NewFolder(root, "first");
            string second = Helpers.NewFolder(root, "second");
            Helpers.NewFolder(root, "d");
            Helpers.WriteBackup(first, "Sales.bak", "Sales");
            Helpers.WriteBackup(second, "Stock.bak", "Stock");
            string directory = Environment.CurrentDirectory;
            // The current directory is switched so that the relative "d\" resolves to the root's d
            // folder.
            Environment.CurrentDirectory = root;
            try
            {
                Assert.Equal(1, SoftUtils.DatabaseRestore("SQLDEV01", first, Helpers.NewFolder(root, "data"), "bak"));
                Assert.Equal(1, SoftUtils.DatabaseRestore("SQLDEV01", second, "d\\", "bak"));
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }

            // The first call passes a destination without a trailing separator and the second
            // passes "d\" with one. The record holds "d\Stock.mdf", so the short destination is
            // joined with exactly one separator.
            Assert.Equal(new[] { "d\\Stock.mdf", "d\\Stock_log.ldf" }, File.ReadAllLines(Path.Combine(root, "SQLDEV01", "Stock.database")));
        }
    }
}
