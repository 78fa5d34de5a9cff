using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using AlgIPC;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using velranor.Servers;
using Xunit;

namespace AlgIPC.Tests
{
    // Runs AlgIPC.exe as Allegro does: a child process whose stdin and stdout are piped. One class,
    // so the tests run one at a time: those with a server listen on the fixed port 9610.
    public class AllegroTcpTests : IDisposable
    {
        const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Filled by the process's output event thread and drained by Reply, which waits at most 10
        /// s per line, so a missing reply fails instead of hanging.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>
        /// Unique per test instance; only the GBK test creates it, hence the existence check in
        /// Dispose.
        /// </summary>
        readonly string locales = Path.Combine(Path.GetTempPath(), "algipctest" + Guid.NewGuid().ToString("N"));
        Process process;
        StreamWriter input;
        TcpListener listener;

        public void Dispose()
        {
            // A test that fails before Finish leaves AlgIPC running, so it is killed here.
            if (process != null && !process.HasExited) process.Kill();
            listener?.Stop();
            // With false, a key that this test never created raises no error.
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + @"\algipctest_spb", false);
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + @"\algipctest_other", false);
            if (Directory.Exists(locales)) Directory.Delete(locales, true);
        }

        void Start(Action<ProcessStartInfo> setup = null)
        {
            // Redirection needs UseShellExecute false; reading stdout as UTF-8 keeps the byte
            // counts that Reply checks true.
            var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlgIPC.exe"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // setup runs before Process.Start, so environment changes it makes reach the child.
            setup?.Invoke(info);
            process = Process.Start(info);
            // The null Data that marks the end of output is not queued.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            input = process.StandardInput;
        }

        Socket Listen()
        {
            listener = new TcpListener(IPAddress.Loopback, 9610);
            // Lets each test bind 9610 again while a previous test's socket may still linger.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Start();
            var accept = listener.AcceptSocketAsync();
            Assert.True(accept.Wait(10000), "AlgIPC did not connect");
            return accept.Result;
        }

        // One message as SocketClients.SendToAlg writes it: "<byte count>_<text>", over lines of
        // at most 4000 characters.
        string Reply()
        {
            // Empty lines are skipped. For "6_héllo", count is 6 and héllo is six UTF-8 bytes, so
            // no further line is taken; a longer message is joined from the following lines,
            // without separators, until its byte count is reached.
            string line = "";
            while (line.Length == 0)
                Assert.True(lines.TryTake(out line, 10000), "no reply");
            int split = line.IndexOf('_');
            int count = int.Parse(line.Substring(0, split));
            string text = line.Substring(split + 1);
            while (Encoding.UTF8.GetByteCount(text) < count)
            {
                Assert.True(lines.TryTake(out line, 10000), "reply cut short");
                text += line;
            }
            // Also fails when the joined text overshoots the count.
            Assert.Equal(count, Encoding.UTF8.GetByteCount(text));
            return text;
        }

        JObject Command(string command, string param)
        {
            input.WriteLine(new JObject { ["Command"] = command, ["Data"] = new JObject { ["params"] = new JArray(param) } }.ToString(Newtonsoft.Json.Formatting.None));
            return JObject.Parse(Reply());
        }

        // Closing stdin ends the process, with or without a server.
        void Finish()
        {
            input.Close();
            Assert.True(process.WaitForExit(10000), "AlgIPC did not end when stdin closed");
            Assert.Equal(0, process.ExitCode);
        }

        /// <summary>
        /// Bytes below 128 stay as their character; others become a backslash and octal digits,
        /// always three since 128..255 is 200..377 in octal, so 185 gives \271.
        /// </summary>
        static string Octal(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b < 128 ? ((char)b).ToString() : "\\" + Convert.ToString(b, 8)));
        }

        [Fact]
        public void GetHzCodeGivesOctalEscapesOfEachMenuStringInGbkOrUtf8()
        {
            // Allegro on a Chinese system: the ANSI code page is GBK.
            Directory.CreateDirectory(locales);
            // Compiles a zh_CN locale with the GBK charset into the temp folder; LOCPATH and
            // LC_ALL below make the child use it.
            var localedef = Process.Start("localedef", "-i zh_CN -f GBK " + Path.Combine(locales, "zh_CN.GBK"));
            localedef.WaitForExit();
            Assert.True(localedef.ExitCode == 0, "localedef failed: needs Debian's locales package");
            Start(info =>
            {
                info.EnvironmentVariables["LOCPATH"] = locales;
                info.EnvironmentVariables["LC_ALL"] = "zh_CN.GBK";
            });
            // Expected values come from AllegroFun's private menus field, read by reflection.
            var menus = (string[])typeof(AllegroFun).GetField("menus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new AllegroFun());

            var gbk = Command("GetHzCode", "gbk");
            var utf8 = Command("GetHzCode", "utf8");

            Assert.Equal(0, (int)gbk["Result"]);
            // Code page 936 is GBK; each menu string, in order, must appear as the Octal of its
            // bytes.
            Assert.Equal(menus.Select(m => Octal(Encoding.GetEncoding(936).GetBytes(m))), gbk["Alg_Result"]["Data"].Values<string>());
            Assert.Equal(menus.Select(m => Octal(Encoding.UTF8.GetBytes(m))), utf8["Alg_Result"]["Data"].Values<string>());
            // An ASCII entry passes through unchanged, while entry 7 gives four escaped bytes in
            // GBK and six in UTF-8.
            Assert.Equal(new[] { "About", @"\271\330\323\332" }, gbk["Alg_Result"]["Data"].Values<string>().Skip(6).Take(2));
            Assert.Equal(@"\345\205\263\344\272\216", (string)utf8["Alg_Result"]["Data"][7]);
            Finish();
        }

        [Fact]
        public void GetCadenceInstallPathListsCadenceEntriesWithSpbFolders()
        {
            // Two Uninstall entries with the same DisplayName that differ only in whether the
            // folder is an SPB one.
            foreach (var entry in new[] { new[] { "algipctest_spb", @"C:\Cadence\SPB_17.4" }, new[] { "algipctest_other", @"C:\Cadence\Other" } })
                using (var key = Registry.CurrentUser.CreateSubKey(Uninstall + @"\" + entry[0]))
                {
                    key.SetValue("DisplayName", "Cadence Allegro");
                    key.SetValue("InstallLocation", entry[1]);
                }
            Start();

            var paths = Command("getCadenceInstallPath", null)["Alg_Result"]["Data"].Values<string>().ToList();

            Assert.Contains(@"C:\Cadence\SPB_17.4", paths);
            Assert.DoesNotContain(@"C:\Cadence\Other", paths);
            Finish();
        }

        [Fact]
        public void LoadCxtSendsTheDecryptedLinesAndAnUnknownNameGivesResultOne()
        {
            Start();

            // This command gets a JSON reply with Result 1; the next is written raw and its reply
            // is compared as plain text, not parsed as JSON.
            Assert.Equal(1, (int)Command("LoadCxt", "NoSuchResource")["Result"]);
            input.WriteLine("{\"Command\":\"LoadCxt\",\"Data\":{\"params\":[\"SampleCxt\"]}}");
            Assert.Equal("sample config second line", Reply());
            Finish();
        }

        [Fact]
        public void ServerMessagesReachStdoutWholeAndOtherLinesReachTheServer()
        {
            using (var server = Listen())
            {
                // A framed message holding non-ASCII text must come out on stdout as one whole
                // message.
                server.Send(Message.PackData("打开 design.brd"));
                Assert.Equal("打开 design.brd", Reply());
                // Sent while the first of many 4000-character lines of a reply is out.
                input.WriteLine("{\"Command\":\"GetHzCode\",\"Data\":{\"params\":[\"utf8\"]}}");
                // Waits for the first line of the long GetHzCode reply, then sends a server
                // message, which must come out after the whole reply and not inside it.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => lines.Count > 0, 10000));
                server.Send(Message.PackData("mid-reply"));
                Assert.Equal("GetHzCode", (string)JObject.Parse(Reply())["Command"]);
                Assert.Equal("mid-reply", Reply());

                // Both lines must reach the server in order, each as one framed message.
                input.WriteLine("{\"Command\":\"OpenFile\",\"Data\":{}}");
                input.WriteLine("plain 文本");
                var msg = new Message();
                var received = new System.Collections.Generic.List<string>();
                server.ReceiveTimeout = 10000;
                while (received.Count < 2)
                {
                    // One read can hold part of a message or several; ReadMessage calls
                    // received.Add for each one it completes.
                    int count = server.Receive(msg.Data, msg.StartIndex, msg.RemainSize, SocketFlags.None);
                    Assert.True(count > 0, "AlgIPC closed the connection");
                    msg.ReadMessage(count, received.Add);
                }
                Assert.Equal(new[] { "{\"Command\":\"OpenFile\",\"Data\":{}}", "plain 文本" }, received);
            }
            // The server goes away, and AlgIPC still ends cleanly when stdin closes.
            listener.Stop();
            System.Threading.Thread.Sleep(500);
            Finish();
        }
    }
}
