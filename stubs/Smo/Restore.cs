// Stand-in for SQL Server's management objects (SMO): restores the stand-in's backup files, which
// are plain text: the database name on the first line, then "LogicalName|PhysicalName" a line.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum RestoreActionType
    {
        Database
    }

    public enum DeviceType
    {
        File
    }

    public class RelocateFile
    {
        public RelocateFile(string logicalFileName, string physicalFileName)
        {
            LogicalFileName = logicalFileName;
            PhysicalFileName = physicalFileName;
        }

        internal string LogicalFileName { get; private set; }
        internal string PhysicalFileName { get; private set; }
    }

    public class BackupDeviceList : List<string>
    {
        /// <summary>
        /// The device type is ignored and only the name is stored, whereas SMO's AddDevice records
        /// a backup device item that carries its type.
        /// </summary>
        public void AddDevice(string name, DeviceType deviceType)
        {
            Add(name);
        }
    }

    public class Restore
    {
        public RestoreActionType Action { get; set; }
        public BackupDeviceList Devices { get; } = new BackupDeviceList();
        public string Database { get; set; }
        public bool ReplaceDatabase { get; set; }
        public List<RelocateFile> RelocateFiles { get; } = new List<RelocateFile>();

        public DataTable ReadBackupHeader(Server server)
        {
            DataTable table = NewTable(server, "DatabaseName");
            foreach (string device in Devices)
                table.Rows.Add(File.ReadLines(device).First());
            return table;
        }

        /// <summary>
        /// The table holds only LogicalName and PhysicalName columns, unlike SMO, whose file list
        /// also carries each file's type, size and other columns.
        /// </summary>
        public DataTable ReadFileList(Server server)
        {
            DataTable table = NewTable(server, "LogicalName", "PhysicalName");
            foreach (string device in Devices)
            {
                foreach (string line in File.ReadLines(device).Skip(1))
                    table.Rows.Add(line.Split('|'));
            }
            return table;
        }

        public void SqlRestore(Server server)
        {
            string record = Path.Combine(server.Folder, Database + Server.RecordExtension);
            if (File.Exists(record) && !ReplaceDatabase)
                throw new SmoException("The database " + Database + " already exists.");
            List<string> paths = new List<string>();
            foreach (DataRow row in ReadFileList(server).Rows)
            {
                string logicalName = (string)row["LogicalName"];
                RelocateFile relocate = RelocateFiles.Find(r => r.LogicalFileName == logicalName);
                string path = relocate == null ? (string)row["PhysicalName"] : relocate.PhysicalFileName;
                try
                {
                    File.WriteAllText(path, logicalName);
                }
                catch (DirectoryNotFoundException)
                {
                    throw new SmoException("Directory lookup for the file " + path + " failed.");
                }
                paths.Add(path);
            }
            File.WriteAllLines(record, paths);
        }

        static DataTable NewTable(Server server, params string[] columns)
        {
            // Reading the folder fails as a real server would when it can't be reached.
            string folder = server.Folder;
            DataTable table = new DataTable();
            foreach (string column in columns)
                table.Columns.Add(column);
            return table;
        }
    }
}
