/*
 * Runs the RegUsersCleaner tool as a separate Mono process against a temporary HKEY_USERS, then
 * checks each user hive. It passes the child the same MONO_REGISTRY_PATH the tests use, so both
 * processes read and write one registry store. The tests cover deleting a key, deleting one value,
 * and exit code 1 with a usage message for bad arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace pelretix.Tests
{
    public class RegUsersCleanerTests
    {
        /// <summary>
        /// Two user hive names under HKEY_USERS, so each test can prove that every hive is changed
        /// and not only the first.
        /// </summary>
        static readonly string[] Users = { "S-1-5-21-1001", "S-1-5-21-1002" };

        public RegUsersCleanerTests()
        {
            // Use is empty; calling it runs the TempRegistry static constructor, which redirects
            // the registry before any key here is touched.
            TempRegistry.Use();
        }

        static void CreateInEveryHive(string keyPath)
        {
            foreach (string user in Users)
            {
                using (RegistryKey key = Registry.Users.CreateSubKey(user + keyPath))
                {
                    // Two values in each key, so deleting one can be told apart from deleting the
                    // key.
                    key.SetValue("Name", "x");
                    key.SetValue("Other", "y");
                }
            }
        }

        /// <summary>
        /// Runs RegUsersCleaner.exe under Mono on the temporary HKEY_USERS.
        /// </summary>
        static int Run(out string output, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegUsersCleaner.exe");
            // Each argument is quoted, so a registry path is passed as a single argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The child must use the same store as the test process, or it would clean a different
            // HKEY_USERS.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = TempRegistry.MachineStore;
            using (Process process = Process.Start(info))
            {
                // Reads all output before WaitForExit, so a full output pipe cannot leave the
                // child blocked while the test waits.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void KeyOptionDeletesTheKeyFromEveryUserHive()
        {
            // The key has a subkey, so /k must delete a whole tree.
            CreateInEveryHive(@"\Software\DeleteMe\Sub");

            Assert.Equal(0, Run(out _, "/k", @"\Software\DeleteMe"));

            foreach (string user in Users)
            {
                using (RegistryKey software = Registry.Users.OpenSubKey(user + @"\Software"))
                using (RegistryKey deleted = Registry.Users.OpenSubKey(user + @"\Software\DeleteMe"))
                {
                    // Only the named key is deleted; its parent Software stays.
                    Assert.NotNull(software);
                    Assert.Null(deleted);
                }
            }
        }

        [Fact]
        public void ValueOptionDeletesTheValueFromEveryUserHiveAndLeavesTheOthers()
        {
            CreateInEveryHive(@"\Software\Values");

            Assert.Equal(0, Run(out _, "/v", @"\Software\Values", "Name"));

            foreach (string user in Users)
            {
                using (RegistryKey key = Registry.Users.OpenSubKey(user + @"\Software\Values"))
                {
                    // Name is deleted and only Other is left in each hive.
                    Assert.Equal(new[] { "Other" }, key.GetValueNames());
                }
            }
        }

        /// <summary>
        /// Covers /k with no key path, an unknown option, and /v with no value name; each must exit
        /// with 1.
        /// </summary>
        [Theory]
        [InlineData("/k")]
        [InlineData("/x", @"\Software\Foo")]
        [InlineData("/v", @"\Software\Foo")]
        public void BadArgumentsPrintTheUsageAndReturnOne(params string[] args)
        {
            string output;
            Assert.Equal(1, Run(out output, args));
            Assert.StartsWith("Usage: RegUsersCleaner", output);
        }
    }
}
