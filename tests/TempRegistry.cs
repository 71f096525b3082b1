using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

// Lang and the settings are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelretix.Tests
{
    /// <summary>
    /// Keeps Mono's file-based registry in a temporary folder for the tests: HKEY_USERS under
    /// MONO_REGISTRY_PATH, and HKCU, which Mono keeps under the HOME it read at start, by setting
    /// the path of its store before the first use.
    /// </summary>
    static class TempRegistry
    {
        public static readonly string MachineStore;

        static TempRegistry()
        {
            string root = Path.Combine(Path.GetTempPath(), "pelretix-tests-" + Guid.NewGuid().ToString("N"));
            MachineStore = Path.Combine(root, "machine");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", MachineStore);
            typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Path.Combine(root, "user"));
        }

        public static void Use()
        {
        }
    }
}
