/*
 * Restores databases through SQL Server Management Objects: it lists instances, fills a combo box
 * with database names, and restores every backup file in a folder. Each connecting method builds a
 * ServerConnection from the server name and uses the shared login and password only when
 * GlobalVariables.Step1Auth equals the exact text "SQL Server Authentication". DatabaseRestore
 * reads each file's header and file list, moves every data file into the destination folder, and
 * restores over any existing database.
 */
using System;
using System.Data;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Windows.Forms;
using System.IO;
namespace SQLMultiRestore_v1_0_0_0
{
    public class SoftUtils
    {
        /// <summary>
        /// If enumeration fails, the error is shown and an empty DataTable with no columns is
        /// returned, so callers cannot rely on any column being present.
        /// </summary>
        public static System.Data.DataTable ListAllKnownInstances()
        {
            DataTable instanceTable = new DataTable();
            try
            {
                instanceTable = SmoApplication.EnumAvailableSqlServers(false);
            }
            catch (SmoException smoEx)
            {
                MessageBox.Show(smoEx.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return instanceTable;
        }
        /// <summary>
        /// Appends names without clearing the combo box, so repeated calls add duplicates. Errors
        /// raised while enumerating Databases are not caught here.
        /// </summary>
        public static void FillComboWithDatabases(string serverName, bool includeSystemDB, ref ComboBox cbo)
        {
            ServerConnection srvConn = new ServerConnection();
            srvConn.ServerInstance = serverName;
            // Any other value keeps ServerConnection's default integrated Windows login.
            if (GlobalVariables.Step1Auth == "SQL Server Authentication")
            {
                srvConn.LoginSecure = false;
                srvConn.Login = GlobalVariables.Step1Login;
                srvConn.Password = GlobalVariables.Step1Password;
            }
            Server server = new Server(srvConn);
            foreach (Database database in server.Databases)
            {
                if (includeSystemDB || !database.IsSystemObject)
                    cbo.Items.Add(database.Name);
            }
        }
        /// <summary>
        /// Returns 1 on both branches without querying the server. Under SQL authentication it only
        /// shows a notice and constructs a Server.
        /// </summary>
        public static int ConnectSMO(string serverName)
        {
            ServerConnection srvConn = new ServerConnection();
            srvConn.ServerInstance = serverName;
            if (GlobalVariables.Step1Auth == "SQL Server Authentication"){
                srvConn.LoginSecure = false;
                srvConn.Login = GlobalVariables.Step1Login;
                srvConn.Password = GlobalVariables.Step1Password;
 
                MessageBox.Show("SQL Auth");
                Server server = new Server(srvConn);
                return 1;
            }
            return 1;
        }
        public static int DatabaseRestore(string serverName, string SourcePath, string DestinationPath, string Extension)
        {
            ServerConnection srvConn = new ServerConnection();
            srvConn.ServerInstance = serverName;
            if (GlobalVariables.Step1Auth == "SQL Server Authentication")
            {
                srvConn.LoginSecure = false;
                srvConn.Login = GlobalVariables.Step1Login;
                srvConn.Password = GlobalVariables.Step1Password;

            }
            Server server = new Server(srvConn);

            String RelocatedFileName;

            // this code bit will check whether or not the string ends with trailing "\" and if it does, removes it 
           
            if (SourcePath.Length > 3)
            {
                // Only paths longer than three characters are trimmed, so a drive root such as C:\
                // stays intact; trimming it to C: would mean that drive's current directory.
                String SlashCheck = SourcePath.Substring(SourcePath.Length - 1, 1);
                if (SlashCheck == "\\")
                {
                    SourcePath = SourcePath.Substring(0, SourcePath.Length - 1);
                }
            }

          
            // Reset first so that a value from an earlier call cannot carry over.
            GlobalVariables.SoftUtilsDestinationFlag = 0;
            if (DestinationPath.Length > 3)
            {
                String SlashCheck = DestinationPath.Substring(DestinationPath.Length - 1, 1);
                if (SlashCheck == "\\")
                {
                    DestinationPath = DestinationPath.Substring(0, DestinationPath.Length - 1);
                }
                GlobalVariables.SoftUtilsDestinationFlag = 1;
            }
            try
            {
                // Only the top folder is searched, and files are restored one by one, so the first
                // failure stops the rest.
                string[] files = Directory.GetFiles(SourcePath, "*." + Extension);
                foreach (String fn in files)
                {

                    Restore restore = new Restore();
                    String databaseName = null;
                    restore.Action = RestoreActionType.Database;
                    restore.Devices.AddDevice(fn, DeviceType.File);
                    // Only the first header row supplies the name; with no rows, Database is never
                    // set.
                    DataTable backupHeader = restore.ReadBackupHeader(server);
                    foreach (DataRow row in backupHeader.Select())
                    {
                        databaseName = row["DatabaseName"].ToString();
                        restore.Database = databaseName;
                        break;
                    }
                    restore.ReplaceDatabase = true;
                    DataTable fileList = restore.ReadFileList(server);

                    foreach (DataRow row in fileList.Select())
                    {
                        String logicalName = row["LogicalName"].ToString();
                        String physicalName = row["PhysicalName"].ToString();
                        // The last segment keeps just the file name, e.g. C:\Data\Sales.mdf gives
                        // Sales.mdf.
                        String[] physicalNameParts = physicalName.Split('\\');
                        if(GlobalVariables.SoftUtilsDestinationFlag==1){
                            // The flag was set above for this call's destination path.
                            RelocatedFileName = DestinationPath + "\\" + physicalNameParts[physicalNameParts.Length - 1];
                        }
                        else
                        {
                            // A short destination such as D:\ is used as given, giving
                            // D:\Sales.mdf, while an empty destination leaves the bare file name.
                            RelocatedFileName = DestinationPath + physicalNameParts[physicalNameParts.Length - 1];

                        }
                        restore.RelocateFiles.Add(new RelocateFile(logicalName, RelocatedFileName));

                    }
                    // Runs synchronously, so a UI caller blocks until each restore finishes.
                    restore.SqlRestore(server);
                }
                return 1;
            }
            catch (SmoException smoEx)
            {
                MessageBox.Show("Error. Please screen capture the following error message and send to: support@brivonor.com", "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBox.Show(smoEx.ToString(), "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
 
                // Exit only asks the message loops to close, so 0 is still returned to the caller.
                Application.Exit();
                return 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error. Please screen capture the following error message and send to: support@brivonor.com", "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageBox.Show(ex.ToString(), "Brivonor SQL Multi Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
 
                Application.Exit();
                return 0;
            }
            
        }
    }
}
