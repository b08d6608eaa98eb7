/*
 * Wraps the environment and registry access that the license check needs. That is the machine
 * name, plus the installation time and license key stored under the product's registry key in both
 * the current-user and local-machine hives.
 */
using System;
using Microsoft.Win32;

namespace Brivonor.Common.Utilities
{
    public  class SoftEnvironment
    {
        public string getServerName()
        {
            string sServerName = System.Environment.MachineName;

            return sServerName;
        }

        public void  setRegistry(string pString, Boolean bFirstRun)
        {
            // A first-run call records only the installation time and ignores pString. It returns
            // before any key is written, so storing the key needs a second call with bFirstRun
            // false.
            if (bFirstRun)
            {
                //This will add the key setting the first time the  this is called

                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Brivonor Interactive\Brivonor SQL Multi Restore", "Installation Date", DateTime.Now);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brivonor Interactive\Brivonor SQL Multi Restore", "Installation Date", DateTime.Now);

                return;

            }

                        
          //This will set the true key
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Brivonor Interactive\Brivonor SQL Multi Restore", "License Key", pString);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brivonor Interactive\Brivonor SQL Multi Restore", "License Key", pString);

        }

        public string getRegistry()
        {
            // The third argument comes back when the value is missing, and Check treats that exact
            // text as no key. If the registry key itself is absent, GetValue returns null, which
            // Check also rejects with 4.
            string sValue = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brivonor Interactive\Brivonor SQL Multi Restore", "License Key", "License Key does not exist. Contact support@vendor.example" );


            return sValue;
        }
    }
}
