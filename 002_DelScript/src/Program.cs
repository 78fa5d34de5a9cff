/*
 * Removes a Gyro Capture autoload script and its Allegro startup hook from each Cadence
 * installation found in the registry, then deletes the VelraNor key under HKEY_CLASSES_ROOT.
 * ReadInstallPath collects uninstall entries from the machine's 32-bit registry view and from the
 * current user's hive through ReadCadenceInstalls, drops duplicate folders and sorts the rest by
 * version. DeleteScript passes each folder to RemoveScripts, which searches the immediate
 * subfolders when the expected files are not directly under the given path. Errors while deleting
 * the registry key are printed to the console and do not stop the program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;

namespace DelScript
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The whole run is this one call.
            DeleteScript();
        }

        /// <summary>
        /// Scans every subkey of a key the caller has already opened and still owns; each subkey
        /// opened here is closed once it has been checked.
        /// </summary>
        static List<CadenceInstallInfo> ReadCadenceInstalls(RegistryKey key)
        {
            List<CadenceInstallInfo> result = new List<CadenceInstallInfo>();
            // Each subkey is one uninstall entry; only those whose Publisher contains "Cadence",
            // that have a non-empty InstallLocation and whose DisplayName lacks "Manage" are returned.
            string[] names = key.GetSubKeyNames();
            foreach (string name in names)
            {
                // A new record is made for each subkey, so a rejected entry never carries its
                // fields into the next one.
                CadenceInstallInfo info = new CadenceInstallInfo();

                RegistryKey entry = key.OpenSubKey(name);
                object publisher = entry.GetValue("Publisher");
                if (publisher != null)
                {
                    if (publisher.ToString().IndexOf("Cadence") >= 0)
                    {
                        object installPath = entry.GetValue("InstallLocation");
                        if (installPath != null && installPath.ToString().Length > 0)
                        {
                            string path = installPath.ToString();
                            // Trailing backslash is trimmed so later paths join with exactly one
                            // separator, e.g. "C:\Cad\" becomes "C:\Cad".
                            if (path[path.Length - 1] == '\\')
                            {
                                path = path.Substring(0, path.Length - 1);
                            }
                            info.installPath = path;

                            object displayName = entry.GetValue("DisplayName");
                            if (displayName != null)
                            {
                                if (displayName.ToString().IndexOf("Manage") < 0)
                                {
                                    //获取版本信息
                                    object version = entry.GetValue("DisplayVersion");
                                    if (version != null)
                                    {
                                        info.version = version.ToString();
                                    }
                                    // An entry with no DisplayVersion is still kept, with an empty
                                    // version, and that empty version sorts to the front in
                                    // ReadInstallPath.
                                    result.Add(info);
                                }
                            }
                           
                        }
                    }
                }
                entry.Close();
            }
            return result;
        }


        static List<CadenceInstallInfo> ReadInstallPath()
        {
            List<CadenceInstallInfo> installs = new List<CadenceInstallInfo>();

            // On 64-bit Windows, the Wow6432Node key lists uninstall entries for 32-bit programs
            // installed for all users.
            RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
            if (uninstallKey != null)
            {

                foreach (CadenceInstallInfo install in ReadCadenceInstalls(uninstallKey))
                {
                    // Paths are compared after full-path normalisation, so one folder listed in
                    // both hives is kept once. The machine-wide entry is read first, so it is the
                    // copy that remains.
                    var findInfo = installs.Find(r => (Path.GetFullPath(r.installPath) == Path.GetFullPath(install.installPath)));
                    if (findInfo == null)
                    {
                        installs.Add(install);
                    }
                }
            }

            RegistryKey userUninstallKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
            if (userUninstallKey != null)
            {
                foreach (CadenceInstallInfo install in ReadCadenceInstalls(userUninstallKey))
                {
                    var findInfo = installs.Find(r => (Path.GetFullPath(r.installPath) == Path.GetFullPath(install.installPath)));
                    if (findInfo == null)
                    {
                        installs.Add(install);
                    }
                }
            }

            // Versions are compared as text, not as numbers: for example, "16.6" sorts before
            // "17.2".
            installs.Sort((x, y) => x.version.CompareTo(y.version));

            return installs;
        }

        static void RemoveScripts(string selectPath)
        {
            string tclScriptPath = selectPath + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl"; //原始脚本文件的路径
            string ilinitPath = selectPath + @"\share\pcb\etc\allegro.ilinit"; //加载脚本的初始化文件的路径

            //在当前路径下读取不到tcl文件和脚本初始化文件（代表当前路径不是想要的路径）
            if (!File.Exists(tclScriptPath) || !File.Exists(ilinitPath))
            {
                //如果用户选择了根路径，那么程序就自动寻找下面有哪些目录，逐个尝试
                // A folder that no longer exists has no subfolders to try.
                DirectoryInfo di = new DirectoryInfo(selectPath);
                DirectoryInfo[] directories = di.Exists ? di.GetDirectories() : new DirectoryInfo[0];
                int directoriesCount = directories.Length;

                int i = 0;
                for (i = 0; i < directoriesCount; ++i)
                {
                    // Builds the candidate files under one immediate subfolder. For example, root
                    // "C:\Cadence" with subfolder "SPB_17.4" gives
                    // "C:\Cadence\SPB_17.4\tools\...".
                    tclScriptPath = selectPath + @"\" + directories[i].Name + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl";
                    ilinitPath = selectPath + @"\" + directories[i].Name + @"\share\pcb\etc\allegro.ilinit";

                    // A subfolder is accepted if either file exists there, while the root above
                    // needed both.
                    if (File.Exists(tclScriptPath) || File.Exists(ilinitPath))
                    {
                        selectPath = selectPath + @"\" + directories[i].Name;
                        break;
                    }
                }
                // When no subfolder matches, the loop ends with i equal to the count, and both
                // paths are reset to the originally selected folder.
                if (i >= directoriesCount)
                {
                    tclScriptPath = selectPath + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl";
                    ilinitPath = selectPath + @"\share\pcb\etc\allegro.ilinit";
                }
            }
            if (File.Exists(tclScriptPath))
            {
                File.Delete(tclScriptPath);
            }

            //修改脚本文件
            if (File.Exists(ilinitPath))
            {
                List<string> ilinitLines = new List<string>(File.ReadAllLines(ilinitPath));

                foreach (string line in ilinitLines)
                {
                    if (line.IndexOf("GTAllegro") >= 0)
                    {
                        // The break matters because removing an item changes the list, and the
                        // enumerator would throw on its next step. Only the first line that
                        // mentions GTAllegro is removed.
                        ilinitLines.Remove(line);
                        break;
                    }
                }

                // The file is rewritten even when no line was removed.
                File.WriteAllLines(ilinitPath, ilinitLines.ToArray());
            }
        }


        static void DeleteScript()
        {
            foreach (CadenceInstallInfo install in ReadInstallPath())
            {
                // Normalises the stored folder before it is used to build the script paths.
                RemoveScripts(Path.GetFullPath(install.installPath));
            }


            //删除注册表
            try
            {
                RegistryKey classesRoot = Registry.ClassesRoot;
                RegistryKey delScriptKey = classesRoot.OpenSubKey("VelraNor");
                // Checking first avoids DeleteSubKeyTree, which throws when the key is missing; a
                // missing key simply ends the run.
                if (delScriptKey == null)
                {
                    return;
                }
                delScriptKey.Close();

                classesRoot.DeleteSubKeyTree("VelraNor");
            }
            catch (Exception e)
            {
                // Failures such as missing permission on HKEY_CLASSES_ROOT are only printed, so
                // the program still exits normally.
                Console.WriteLine(e.Message);
            }

           
            
        }
    }
}
