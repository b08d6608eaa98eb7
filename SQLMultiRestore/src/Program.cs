/*
 * Gates the restore wizard behind the stored license check. On failure it asks once for a key,
 * stores it and checks again. Only codes 0 and 7 open MainForm; any other code ends with an error
 * message.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Brivonor.Common.Utilities;

namespace SQLMultiRestore_v1_0_0_0
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Check check = new Check();
            SoftEnvironment environment = new SoftEnvironment();
            int iCheck = check.pCheck();
            if (iCheck == 4)
            {
                // First run: no key is stored yet.
                environment.setRegistry("", true);
            }
            if (iCheck != 0 && iCheck != 7)
            {
                // For example, code 5 prompts "The trial period is over. Enter your license key:".
                // An empty answer, which is also what InputBox returns on Cancel, skips storing a
                // key.
                string sKey = Interaction.InputBox(Reason(iCheck) + " Enter your license key:", "Brivonor SQL Multi Restore", "");
                if (sKey != "")
                {
                    environment.setRegistry(sKey, false);
                    // The check is repeated so that the newly stored key decides the outcome.
                    iCheck = check.pCheck();
                }
            }
            // A second failure exits before MainForm is created.
            if (iCheck != 0 && iCheck != 7)
            {
                MessageBox.Show(Reason(iCheck), "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        // The codes are those of Check.Validate.
        static string Reason(int iCheck)
        {
            switch (iCheck)
            {
                case 1: return "The license key has expired.";
                case 3: return "The machine name could not be read.";
                case 4: return "No license key is stored.";
                case 5: return "The trial period is over.";
                // Codes 0 and 7 never reach Reason, and codes such as 2 or 6 fall here.
                default: return "The license key is not valid.";
            }
        }
    }
}
