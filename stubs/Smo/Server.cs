// Stand-in for SQL Server's management objects (SMO), which manage a running SQL Server that
// these machines can't run. Its servers are folders: each folder directly under the environment
// variable SQLSERVER_STANDIN_ROOT (unset: "sqlserver-standin" in the temp folder) is one instance.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Microsoft.SqlServer.Management.Smo
{
    public class SmoException : Exception
    {
        public SmoException(string message) : base(message)
        {
        }
    }

    public static class SmoApplication
    {
        internal static string Root
        {
            get { return Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_ROOT") ?? Path.Combine(Path.GetTempPath(), "sqlserver-standin"); }
        }

        public static DataTable EnumAvailableSqlServers(bool localOnly)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            if (Directory.Exists(Root))
            {
                foreach (string folder in Directory.GetDirectories(Root))
                    table.Rows.Add(Path.GetFileName(folder));
            }
            return table;
        }
    }

    public class Database
    {
        internal Database(string name, bool isSystemObject)
        {
            Name = name;
            IsSystemObject = isSystemObject;
        }

        public string Name { get; private set; }
        public bool IsSystemObject { get; private set; }
    }

    public class Server
    {
        // Each restored database is recorded as a file "<name>.database" in the server's folder,
        // holding the paths of its files, one a line.
        internal const string RecordExtension = ".database";
        readonly Management.Common.ServerConnection connection;

        public Server(Management.Common.ServerConnection connection)
        {
            this.connection = connection;
        }

        internal string Folder
        {
            get
            {
                string folder = Path.Combine(SmoApplication.Root, connection.ServerInstance);
                if (!Directory.Exists(folder))
                    throw new SmoException("Failed to connect to server " + connection.ServerInstance + ".");
                // A server folder may hold a file "logins" of the logins it accepts, one a line: a
                // Windows account's name alone, or a SQL Server login's name and password.
                string login = connection.LoginSecure ? Environment.UserName : connection.Login + " " + connection.Password;
                string logins = Path.Combine(folder, "logins");
                if (File.Exists(logins) && Array.IndexOf(File.ReadAllLines(logins), login) < 0)
                    throw new SmoException("Login failed for user '" + login.Split(' ')[0] + "'.");
                return folder;
            }
        }

        public List<Database> Databases
        {
            get
            {
                List<Database> databases = new List<Database>();
                foreach (string system in new[] { "master", "model", "msdb", "tempdb" })
                    databases.Add(new Database(system, true));
                string[] records = Directory.GetFiles(Folder, "*" + RecordExtension);
                Array.Sort(records, StringComparer.Ordinal);
                foreach (string record in records)
                    databases.Add(new Database(Path.GetFileNameWithoutExtension(record), false));
                return databases;
            }
        }
    }
}

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public string ServerInstance { get; set; }
        public bool LoginSecure { get; set; } = true;
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
