using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The tests share the registry, the trial file, the stand-in's root and GlobalVariables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SQLMultiRestore.Tests
{
    static class Helpers
    {
        // A new stand-in root holding one server folder, SQLDEV01; returns the root.
        internal static string NewServerRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "standin-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "SQLDEV01"));
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_ROOT", root);
            return root;
        }

        internal static string NewFolder(string root, string name)
        {
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }

        // A backup file of the stand-in: the database name, then a data and a log file.
        internal static void WriteBackup(string folder, string file, string database)
        {
            File.WriteAllLines(Path.Combine(folder, file), new[] { database, database + "_Data|C:\\Data\\" + database + ".mdf", database + "_Log|C:\\Data\\" + database + "_log.ldf" });
        }

        // Runs job while a timer closes each message box it opens.
        internal static T ClosingMessageBoxes<T>(Func<T> job)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        form.Close();
                };
                timer.Start();
                return job();
            }
        }
    }

    // Keeps this machine's stored licence key and trial file, and puts them back.
    sealed class LicenceState : IDisposable
    {
        const string Key = @"Software\Brivonor Interactive\Brivonor SQL Multi Restore";
        internal static readonly string TrialFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brivonor", "Brivonor SQL Multi Restore", "History.dat");
        readonly object machineKey = Get(Registry.LocalMachine);
        readonly object userKey = Get(Registry.CurrentUser);
        readonly byte[] trial = File.Exists(TrialFile) ? File.ReadAllBytes(TrialFile) : null;

        public void Dispose()
        {
            Put(Registry.LocalMachine, machineKey);
            Put(Registry.CurrentUser, userKey);
            if (trial == null)
                File.Delete(TrialFile);
            else
                File.WriteAllBytes(TrialFile, trial);
        }

        static object Get(RegistryKey hive)
        {
            using (RegistryKey key = hive.OpenSubKey(Key))
                return key == null ? null : key.GetValue("License Key");
        }

        static void Put(RegistryKey hive, object value)
        {
            using (RegistryKey key = hive.CreateSubKey(Key))
            {
                if (value == null)
                    key.DeleteValue("License Key", false);
                else
                    key.SetValue("License Key", value);
            }
        }
    }
}
