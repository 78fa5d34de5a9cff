/*
 * Finds Cadence install folders that contain allegro.exe and prints them as a JSON array of
 * objects with installPath and version. It first walks the native and Wow6432node Uninstall keys
 * of every registry hive listed, keeping entries whose InstallLocation holds allegro.exe under
 * tools\pcb\bin or tools\bin, and uses DisplayVersion as the version. It then adds the folders of
 * running allegro and Capture processes, versioned by the executable's file version. Both passes
 * share one output array and skip a path already in it, so a registry entry wins over a process
 * for the same folder; the result is sorted by version before printing.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GetCadencePath
{
    class Program
    {
        static void Main(string[] args)
        {
            JArray output = new JArray();
            // uninstallから探す
            try
            {
                // Any exception inside this scan ends the whole registry pass, so hives after the
                // failing one are not searched. Results found so far are kept and the process pass
                // still runs.
                var registries = new List<RegistryKey>()
                {
                    Registry.ClassesRoot,
                    Registry.CurrentConfig,
                    Registry.CurrentUser,
                    Registry.LocalMachine,
                    Registry.PerformanceData,
                    Registry.Users
                };
                var uninstallPaths = new List<string>()
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Uninstall",
                    @"Software\Wow6432node\Microsoft\Windows\CurrentVersion\Uninstall"
                };
                foreach (var registry in registries)
                {
                    foreach (var uninstallPath in uninstallPaths)
                    {
                        // OpenSubKey returns null when the key is absent; a using on null is
                        // allowed and disposes nothing.
                        using (var uninstall = registry.OpenSubKey(uninstallPath))
                        if (uninstall != null)
                        {
                            var subNames = uninstall.GetSubKeyNames();
                            if (subNames != null)
                            {
                                foreach (var subname in subNames)
                                {
                                    using (var entry = uninstall.OpenSubKey(subname))
                                    if (entry != null)
                                    {
                                        // A missing InstallLocation defaults to an empty string.
                                        // The path is lowercased so later duplicate checks ignore
                                        // case.
                                        var installLocation = entry.GetValue("InstallLocation", "").ToString().ToLower();
                                        installLocation = installLocation.Replace(@"\", "/");
                                        if (File.Exists(installLocation + @"\tools\pcb\bin\allegro.exe") ||
                                            File.Exists(installLocation + @"\tools\bin\allegro.exe"))
                                        {
                                            // Stored paths are already lowercase with forward
                                            // slashes, so this matches the same folder reported by
                                            // two hives or by both Uninstall views.
                                            if (output.FirstOrDefault(x => x.Value<string>("installPath").ToLower() == installLocation) == null)
                                            {
                                                var install = new JObject();
                                                install["installPath"] = installLocation;
                                                install["version"] = entry.GetValue("DisplayVersion", "").ToString();
                                                output.Add(install);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // プロセスから探す
            var allegros = Process.GetProcessesByName("allegro");
            var captures = Process.GetProcessesByName("Capture");
            // Allegro processes come first, then Capture ones, in one array.
            var processes = new Process[allegros.Length + captures.Length];
            Array.Copy(allegros, 0, processes, 0, allegros.Length);
            Array.Copy(captures, 0, processes, allegros.Length, captures.Length);
            foreach (var process in processes)
            {
                FileVersionInfo info;
                try
                {
                    info = FileVersionInfo.GetVersionInfo(process.MainModule.FileName);
                }
                catch (Exception)
                {
                    // A process whose main module cannot be read (elevated, another user's, other
                    // bitness, or already exited) is skipped.
                    continue;
                }
                // Removes the known executable suffix to get the install root. For example,
                // C:\Cadence\SPB_17.4\tools\bin\allegro.exe becomes c:\cadence\spb_17.4, then
                // c:/cadence/spb_17.4 after the slash replacement.
                var installLocation = process.MainModule.FileName.ToLower().Replace(@"\tools\pcb\bin\allegro.exe", "").Replace(@"\tools\bin\allegro.exe", "");
                installLocation = installLocation.Replace(@"\tools\capture\capture.exe", "").Replace(@"\tools\bin\capture.exe", "");
                installLocation = installLocation.Replace(@"\", "/");
                if (output.FirstOrDefault(x => x.Value<string>("installPath").ToLower() == installLocation) == null)
                {
                    var install = new JObject();
                    install["installPath"] = installLocation;
                    // The version comes from the executable's file version resource, not the
                    // registry's DisplayVersion, so the two passes may format versions
                    // differently.
                    install["version"] = info.FileVersion;
                    output.Add(install);
                }
            }
            // Versions are compared as text, not as numbers, so for example "10.0" sorts before
            // "9.0".
            output = new JArray(output.OrderBy(x=>(string)x["version"]));
            Console.WriteLine(JsonConvert.SerializeObject(output));
        }
    }
}
