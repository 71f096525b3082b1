/*
 * Removes a registry key tree or one named value from every subkey of HKEY_USERS, so one command
 * reaches each loaded user hive. Main reads the option (/k or /v), the key path and, for /v, the
 * value name, then calls DeleteKey or DeleteValue. It returns 1 on bad arguments, -1 if an
 * exception reaches Main, and 0 otherwise.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace pelretix.Tools.RegUsersCleaner
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                // Both options need at least a key path; /v also needs the value name, which is
                // checked in its own case.
                if (args.Length < 2)
                {
                    PrintUsage();
                    return 1;
                }

                switch (args[0])
                {
                    case "/k":
                    case "/K":
                        DeleteKey(args[1]);
                        break;
                    case "/v":
                    case "/V":
                        if (args.Length < 3)
                        {
                            PrintUsage();
                            return 1;
                        }

                        DeleteValue(args[1], args[2]);
                        break;
                    default:
                        PrintUsage();
                        return 1;
                }
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        private static void PrintUsage()
        {
            Console.WriteLine("Usage: RegUsersCleaner <Option> <Key Path> [Value Name]");
            Console.WriteLine("<Option> ... /k or /v");
        }

        private static void DeleteKey(string keyPath)
        {
            // A failure in one hive is swallowed so the remaining hives are still processed.
            foreach (string subName in Registry.Users.GetSubKeyNames())
            {
                try
                {
                    // The path is joined directly onto the hive name, so it must start with a
                    // backslash: "\Software\Foo\Bar" opens "<hive>\Software\Foo" and deletes its
                    // "Bar" subtree.
                    string parentPath = Path.GetDirectoryName(keyPath);
                    string subKeyName = Path.GetFileName(keyPath);

                    using (RegistryKey key = Registry.Users.OpenSubKey(subName + parentPath, true))
                    {
                        if (key != null)
                        {
                            key.DeleteSubKeyTree(subKeyName);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private static void DeleteValue(string keyPath, string valueName)
        {
            foreach (string subName in Registry.Users.GetSubKeyNames())
            {
                try
                {
                    // Hives where the key is absent give null and are skipped.
                    using (RegistryKey key = Registry.Users.OpenSubKey(subName + keyPath, true))
                    {
                        if (key != null)
                        {
                            // The false argument means a missing value is not an error.
                            key.DeleteValue(valueName, false);
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
