/*
 * Builds fake install entries and fixture folders, runs each tool through mono, and checks its
 * JSON output or its effect on files and keys. AddEntry writes one uninstall record with
 * publisher, display name, version and location; MakeFile plants files under the per-instance
 * root; Run starts an executable from the test output folder and returns its standard output after
 * requiring exit code 0. Dispose removes the four named entries from both uninstall paths, the
 * VelraNor classes key and the temp root, so every test starts from the same registry state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tools.Tests
{
    // Runs DelScript.exe and GetCadencePath.exe as a user would, against uninstall entries in
    // Mono's registry and install folders made here. One class: the tools read the same keys.
    public class ToolTests : IDisposable
    {
        /// <summary>
        /// The per-user path and the 32-bit machine path; tests put entries in both so that merging
        /// across the two can be checked.
        /// </summary>
        const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        const string Uninstall32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        readonly string root = Path.Combine(Path.GetTempPath(), "toolstest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (var name in new[] { "toolstest_a", "toolstest_b", "toolstest_c", "toolstest_d" })
            {
                // Passing false turns deleting a key that a test never created into a no-op
                // instead of an exception.
                Registry.CurrentUser.DeleteSubKeyTree(Uninstall + @"\" + name, false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall32 + @"\" + name, false);
            }
            Registry.ClassesRoot.DeleteSubKeyTree("VelraNor", false);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        /// <summary>
        /// The defaults give every entry the same publisher, display name and version unless a test
        /// overrides them.
        /// </summary>
        static void AddEntry(RegistryKey hive, string path, string name, string location, string display = "SPB", string version = "17.4")
        {
            using (var key = hive.CreateSubKey(path + @"\" + name))
            {
                key.SetValue("Publisher", "Cadence Design Systems");
                key.SetValue("DisplayName", display);
                key.SetValue("DisplayVersion", version);
                key.SetValue("InstallLocation", location);
            }
        }

        string MakeFile(string relative, string text = "")
        {
            var path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        static string Run(string exe)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all lets Mono map Windows-style paths, such as backslashes in a stored
            // location, onto real folders.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot stall the
                // child while the test waits for it to exit.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        [Fact]
        public void GetCadencePathListsEachAllegroInstallOnceSortedByVersion()
        {
            MakeFile(@"new/tools/bin/allegro.exe");
            // The executable sits one level deeper here, under tools/pcb/bin, so both layouts must
            // be found.
            MakeFile(@"old/tools/pcb/bin/allegro.exe");
            Directory.CreateDirectory(Path.Combine(root, "noallegro"));
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_a", Path.Combine(root, "new"), version: "23.1");
            // The same folder and version are listed in both hives, and the expected output shows
            // it only once.
            AddEntry(Registry.LocalMachine, Uninstall32, "toolstest_b", Path.Combine(root, "new"), version: "23.1");
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_c", Path.Combine(root, "old"), version: "17.4");
            // A folder without the executable, which is expected to be left out.
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_d", Path.Combine(root, "noallegro"), version: "16.6");

            // Filtered to entries under root, because the machine's registry may list other
            // installs.
            var found = JArray.Parse(Run("GetCadencePath.exe"))
                .Where(x => ((string)x["installPath"]).StartsWith(root)).ToList();

            // Forward slashes because Path.Combine on Mono joins with '/'; the order follows
            // version, so 17.4 comes first.
            Assert.Equal(new[] { root + "/old", root + "/new" }, found.Select(x => (string)x["installPath"]));
            Assert.Equal(new[] { "17.4", "23.1" }, found.Select(x => (string)x["version"]));
        }

        [Fact]
        public void GetCadencePathSkipsAnAllegroProcessWhoseModuleCannotBeRead()
        {
            MakeFile(@"cad/tools/bin/allegro.exe");
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_a", Path.Combine(root, "cad"));
            // An allegro that has exited but is not yet reaped by its parent: its main module is gone.
            var info = new ProcessStartInfo("sh", "-c \"cp /bin/true allegro; ./allegro & echo $!; read x; wait\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = root,
            };
            using (var parent = Process.Start(info))
            {
                // Polls the child's /proc stat file until the state after the closing parenthesis
                // is Z, the zombie state, before running the tool.
                var stat = "/proc/" + parent.StandardOutput.ReadLine() + "/stat";
                while (!File.ReadAllText(stat).Contains(") Z")) Thread.Sleep(10);
                // Closing stdin in finally ends the shell's read, so it reaps the child and exits
                // even if the assertion throws.
                try
                {
                    Assert.Contains(JArray.Parse(Run("GetCadencePath.exe")), x => (string)x["installPath"] == root + "/cad");
                }
                finally { parent.StandardInput.Close(); parent.WaitForExit(); }
            }
        }

        [Fact]
        public void DelScriptRemovesScriptsAndClassesKey()
        {
            var tcl = MakeFile(@"cad/tools/capture/tclscripts/capAutoLoad/Gyro.tcl");
            // Only the exact load line is expected to go; the line that merely mentions the same
            // name must stay.
            var init = MakeFile(@"cad/share/pcb/etc/allegro.ilinit", "first\nload(\"GTAllegro.il\")\nlast\nGTAllegro again\n");
            // This script sits below a spb_17.4 subfolder of the install location, so the tool
            // must search beneath that location.
            var subTcl = MakeFile(@"root/spb_17.4/tools/capture/tclscripts/capAutoLoad/Gyro.tcl");
            var other = MakeFile(@"empty/readme.txt", "keep");
            var managed = MakeFile(@"manage/tools/capture/tclscripts/capAutoLoad/Gyro.tcl");
            // The trailing backslash on this location must not stop its script from being found.
            AddEntry(Registry.LocalMachine, Uninstall32, "toolstest_a", Path.Combine(root, "cad") + @"\");
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_b", Path.Combine(root, "root"));
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_c", Path.Combine(root, "empty"));
            // An entry with this display name is expected to keep its script.
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_d", Path.Combine(root, "manage"), display: "License Manager");
            Registry.ClassesRoot.CreateSubKey(@"VelraNor\shell").Close();

            Run("DelScript.exe");

            Assert.False(File.Exists(tcl));
            Assert.Equal(new[] { "first", "last", "GTAllegro again" }, File.ReadAllLines(init));
            Assert.False(File.Exists(subTcl));
            Assert.Equal("keep", File.ReadAllText(other));
            // Only readme.txt remains, so the tool neither adds nor removes anything in a folder
            // without scripts.
            Assert.Single(Directory.GetFileSystemEntries(Path.Combine(root, "empty")));
            Assert.True(File.Exists(managed));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("VelraNor"));
        }

        [Theory]
        [InlineData(null)]   // an empty InstallLocation
        [InlineData("gone")] // a folder removed after install
        public void DelScriptCleansTheOtherInstallsPastAnEntryWithoutFolder(string missing)
        {
            var tcl = MakeFile(@"cad/tools/capture/tclscripts/capAutoLoad/Gyro.tcl");
            // The first entry has an empty or missing folder, and the run must still exit with 0
            // and clean the second install.
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_a", missing == null ? "" : Path.Combine(root, missing), version: "16.6");
            AddEntry(Registry.CurrentUser, Uninstall, "toolstest_b", Path.Combine(root, "cad"));
            Registry.ClassesRoot.CreateSubKey("VelraNor").Close();

            Run("DelScript.exe");

            Assert.False(File.Exists(tcl));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("VelraNor"));
        }
    }
}
