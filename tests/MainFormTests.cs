using System.IO;
using System.Linq;
using Brivonor.Common.Utilities;
using SQLMultiRestore_v1_0_0_0;
using Xunit;

namespace SQLMultiRestore.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void ConnectAndRestoreFillTheDatabases()
        {
            using (new LicenceState())
            {
                // As Program.Main: the form opens only behind the licence check, here on the trial key.
                new SoftEnvironment().setRegistry("FS0MMD-SSMRCB-MTRXJS-USVLME-OPHPY1", false);
                // With the trial file deleted, pCheck gives the same 7 that LibraryTests expects
                // for the trial key when no trial file exists.
                File.Delete(LicenceState.TrialFile);
                Assert.Equal(7, new Check().pCheck());

                string root = Helpers.NewServerRoot();
                string source = Helpers.NewFolder(root, "backups");
                Helpers.WriteBackup(source, "Sales.bak", "Sales");
                Helpers.WriteBackup(source, "Stock.bak", "Stock");
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    Assert.Contains("SQLDEV01", form.cboServers.Items.Cast<string>());
                    form.cboServers.Text = "SQLDEV01";
                    form.btnConnect.PerformClick();
                    Assert.Empty(form.cboDatabases.Items);

                    form.txtSourcePath.Text = source;
                    form.txtDestinationPath.Text = Helpers.NewFolder(root, "data");
                    // A modal message box opened by the restore would keep the click from
                    // returning, so the helper closes any such box every 100 ms.
                    Helpers.ClosingMessageBoxes(() => { form.btnRestore.PerformClick(); return 0; });

                    Assert.Equal(new[] { "Sales", "Stock" }, form.cboDatabases.Items.Cast<string>());
                    Assert.True(File.Exists(Path.Combine(root, "data", "Stock.mdf")));
                }
            }
        }
    }
}
