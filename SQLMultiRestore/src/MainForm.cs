/*
 * A three-step restore wizard laid out on one form. Connect copies the server and credential
 * fields into GlobalVariables, records the connection status and fills the database list. Restore
 * copies the folder and extension fields, runs the restore for the stored server and refreshes the
 * list when it succeeds. Both steps share state only through GlobalVariables, so Restore uses the
 * server from the last Connect and not whatever is currently typed in the server box.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SQLMultiRestore_v1_0_0_0
{
    // The wizard's three steps on one form: what they collect goes into GlobalVariables.
    class MainForm : Form
    {
        /// <summary>
        /// The controls are internal so other code in the assembly can reach them.
        /// </summary>
        internal ComboBox cboServers = new ComboBox();
        internal ComboBox cboAuth = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        internal TextBox txtLogin = new TextBox();
        internal TextBox txtPassword = new TextBox { UseSystemPasswordChar = true };
        internal Button btnConnect = new Button { Text = "Connect" };
        internal ComboBox cboDatabases = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        internal TextBox txtSourcePath = new TextBox();
        /// <summary>
        /// The default extension is read from GlobalVariables once, when the form is constructed.
        /// </summary>
        internal TextBox txtExtension = new TextBox { Text = GlobalVariables.Step2Extension };
        internal TextBox txtDestinationPath = new TextBox();
        /// <summary>
        /// Restore stays disabled until a Connect returns status 1.
        /// </summary>
        internal Button btnRestore = new Button { Text = "Restore", Enabled = false };
        /// <summary>
        /// With two columns, each label and control pair added by AddRow fills one row.
        /// </summary>
        TableLayoutPanel panel = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true };

        public MainForm()
        {
            Text = "Brivonor SQL Multi Restore";
            Width = 520;
            Height = 380;
            // The server list comes from the Name column of the table of known instances.
            foreach (DataRow row in SoftUtils.ListAllKnownInstances().Rows)
                cboServers.Items.Add(row["Name"]);
            cboAuth.Items.AddRange(new object[] { "Windows Authentication", "SQL Server Authentication" });
            cboAuth.SelectedIndex = 0;
            btnConnect.Click += btnConnect_Click;
            btnRestore.Click += btnRestore_Click;
            AddRow("Step 1 - Server", cboServers);
            AddRow("Authentication", cboAuth);
            AddRow("Login", txtLogin);
            AddRow("Password", txtPassword);
            AddRow("", btnConnect);
            AddRow("Databases", cboDatabases);
            AddRow("Step 2 - Backup folder", txtSourcePath);
            AddRow("Backup extension", txtExtension);
            AddRow("Step 3 - Destination folder", txtDestinationPath);
            AddRow("", btnRestore);
            Controls.Add(panel);
        }

        /// <summary>
        /// An empty label still takes the first column, which keeps buttons aligned under the
        /// controls.
        /// </summary>
        void AddRow(string label, Control control)
        {
            control.Width = 300;
            panel.Controls.Add(new Label { Text = label, AutoSize = true });
            panel.Controls.Add(control);
        }

        void btnConnect_Click(object sender, EventArgs e)
        {
            GlobalVariables.Step1Servers = cboServers.Text;
            GlobalVariables.Step1Auth = cboAuth.Text;
            GlobalVariables.Step1Login = txtLogin.Text;
            GlobalVariables.Step1Password = txtPassword.Text;
            // Only the server name is passed here; the login, password and authentication choice
            // are kept in GlobalVariables. Any status other than 1 disables Restore again.
            GlobalVariables.Step1Status = SoftUtils.ConnectSMO(GlobalVariables.Step1Servers);
            btnRestore.Enabled = GlobalVariables.Step1Status == 1;
            // The database list is refilled whether or not the connection succeeded, and errors
            // are shown in FillDatabases.
            FillDatabases();
        }

        void btnRestore_Click(object sender, EventArgs e)
        {
            GlobalVariables.Step2SourcePath = txtSourcePath.Text;
            GlobalVariables.Step2Extension = txtExtension.Text;
            GlobalVariables.Step3DestinationPath = txtDestinationPath.Text;
            // Only a result of 1 shows the message and refreshes the list; any other result shows
            // nothing here.
            if (SoftUtils.DatabaseRestore(GlobalVariables.Step1Servers, GlobalVariables.Step2SourcePath, GlobalVariables.Step3DestinationPath, GlobalVariables.Step2Extension) == 1)
            {
                MessageBox.Show("The restore is done.", "Brivonor SQL Multi Restore");
                FillDatabases();
            }
        }

        void FillDatabases()
        {
            // The list is cleared first, so a failed fill leaves it empty rather than showing the
            // previous server's databases.
            cboDatabases.Items.Clear();
            try
            {
                // The combo box is passed by reference.
                SoftUtils.FillComboWithDatabases(GlobalVariables.Step1Servers, false, ref cboDatabases);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
