using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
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
            DeleteScript();
        }

        static List<CadenceInstallInfo> getRegistry(Microsoft.Win32.RegistryKey key)
        {
            List<CadenceInstallInfo> result = new List<CadenceInstallInfo>();
            // Each subkey is one uninstall entry; only those whose Publisher contains "Cadence",
            // that have a non-empty InstallLocation and whose DisplayName lacks "Manage" are returned.
            string[] names = key.GetSubKeyNames();
            foreach (string name in names)
            {
                CadenceInstallInfo info = new CadenceInstallInfo();

                Microsoft.Win32.RegistryKey unistallKey = key.OpenSubKey(name);
                object publisher = unistallKey.GetValue("Publisher");
                if (publisher != null)
                {
                    if (publisher.ToString().IndexOf("Cadence") >= 0)
                    {
                        object installPath = unistallKey.GetValue("InstallLocation");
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

                            object displayName = unistallKey.GetValue("DisplayName");
                            if (displayName != null)
                            {
                                if (displayName.ToString().IndexOf("Manage") < 0)
                                {
                                    //获取版本信息
                                    object version = unistallKey.GetValue("DisplayVersion");
                                    if (version != null)
                                    {
                                        info.version = version.ToString();
                                    }
                                    result.Add(info);
                                }
                            }
                           
                        }
                    }
                }
                unistallKey.Close();
            }
            return result;
        }


        static List<CadenceInstallInfo> ReadInstallPath()
        {
            List<CadenceInstallInfo> installPathes = new List<CadenceInstallInfo>();

            Microsoft.Win32.RegistryKey unistallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
            if (unistallKey != null)
            {

                foreach (CadenceInstallInfo iter in getRegistry(unistallKey))
                {
                    // Comparing full paths drops an install already listed by another entry, so
                    // each folder is cleaned once.
                    var findInfo = installPathes.Find(r => (Path.GetFullPath(r.installPath) == Path.GetFullPath(iter.installPath)));
                    if (findInfo == null)
                    {
                        installPathes.Add(iter);
                    }
                }
            }

            // Per-user entries are merged after the machine-wide ones, so on a duplicate path the
            // machine entry is kept.
            Microsoft.Win32.RegistryKey unistallKey86 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
            if (unistallKey86 != null)
            {
                foreach (CadenceInstallInfo iter in getRegistry(unistallKey86))
                {
                    var findInfo = installPathes.Find(r => (Path.GetFullPath(r.installPath) == Path.GetFullPath(iter.installPath)));
                    if (findInfo == null)
                    {
                        installPathes.Add(iter);
                    }
                }
            }

            // Ordinal-free string sort, so "10.0" sorts before "9.0"; order only decides which
            // install is processed first.
            installPathes.Sort((x, y) => x.version.CompareTo(y.version));

            return installPathes;
        }

        static void DeleteFile(string selectPath)
        {
            string oldScriptPath = string.Empty; //原始脚本文件的路径
            string pasteScriptPath = string.Empty; //用来拷贝脚本文件的路径


            oldScriptPath = selectPath + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl";
            pasteScriptPath = selectPath + @"\share\pcb\etc\allegro.ilinit";

            //在当前路径下读取不到tcl文件和脚本初始化文件（代表当前路径不是想要的路径）
            if (!File.Exists(oldScriptPath) || !File.Exists(pasteScriptPath))
            {
                //如果用户选择了根路径，那么程序就自动寻找下面有哪些目录，逐个尝试
                // A folder that no longer exists has no subfolders to try.
                DirectoryInfo di = new DirectoryInfo(selectPath);
                DirectoryInfo[] directories = di.Exists ? di.GetDirectories() : new DirectoryInfo[0];
                int directoriesCount = directories.Length;

                int i = 0;
                for (i = 0; i < directoriesCount; ++i)
                {
                    oldScriptPath = selectPath + @"\" + directories[i].Name + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl";
                    pasteScriptPath = selectPath + @"\" + directories[i].Name + @"\share\pcb\etc\allegro.ilinit";

                    // Either file alone is enough to accept a subfolder, and the first match wins.
                    if (File.Exists(oldScriptPath) || File.Exists(pasteScriptPath))
                    {
                        selectPath = selectPath + @"\" + directories[i].Name;
                        break;
                    }
                }
                // No subfolder matched, so the original paths are restored; the existence checks
                // below then skip them.
                if (i >= directoriesCount)
                {
                    oldScriptPath = selectPath + @"\tools\capture\tclscripts\capAutoLoad\Gyro.tcl";
                    pasteScriptPath = selectPath + @"\share\pcb\etc\allegro.ilinit";
                }
            }
            if (File.Exists(oldScriptPath))
            {
                File.Delete(oldScriptPath);
            }

            //修改脚本文件
            if (File.Exists(pasteScriptPath))
            {
                List<string> pastedScriptLines = new List<string>(File.ReadAllLines(pasteScriptPath));

                // Only the first line containing "GTAllegro" is removed; the break is required
                // because removing from a list during foreach would throw on the next step.
                foreach (string line in pastedScriptLines)
                {
                    if (line.IndexOf("GTAllegro") >= 0)
                    {
                        pastedScriptLines.Remove(line);
                        break;
                    }
                }

                // The file is rewritten even when no line was removed.
                File.WriteAllLines(pasteScriptPath, pastedScriptLines.ToArray());
            }
        }


        static void DeleteScript()
        {
            foreach (CadenceInstallInfo iter in ReadInstallPath())
            {
                DeleteFile(Path.GetFullPath(iter.installPath));
            }


            //删除注册表
            try
            {
                // Opening first lets the method return quietly when the key is absent instead of
                // relying on the delete to throw.
                RegistryKey classesRoot = Registry.ClassesRoot;
                RegistryKey delScriptKey = classesRoot.OpenSubKey("VelraNor");
                if (delScriptKey == null)
                {
                    return;
                }
                delScriptKey.Close();

                // The whole tree is removed; failures such as missing rights are printed and
                // otherwise ignored.
                classesRoot.DeleteSubKeyTree("VelraNor");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

           
            
        }
    }
}
