/*
 * Static Windows and text helpers with no mutable shared state. They provide a Toolhelp walk that
 * finds the parent of the current process, and a codec pair that turns text into uppercase hex of
 * its GBK bytes and back. They also provide a Triple DES decryptor for Base64 lines.
 * FormatResponse and GetRequest are inverses for any text that GBK can encode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

public class User32API
{
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

    [DllImport("kernel32.dll")]
    static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

    [DllImport("kernel32.dll")]
    static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

    [DllImport("kernel32.dll")]
    static extern bool CloseHandle(IntPtr hObject);
    static uint TH32CS_SNAPPROCESS = 0x00000002;
    /// <summary>
    /// Scans a process snapshot for the entry whose ID matches this process and returns the process
    /// with that entry's parent ID. Returns null on a failed snapshot, an empty walk, a parent ID
    /// of 0 or any exception, including GetProcessById failing because the parent has exited.
    /// </summary>
    public static System.Diagnostics.Process GetParentProcess()
    {
        try
        {
            uint parentPid = 0;
            int currentPid = System.Diagnostics.Process.GetCurrentProcess().Id;
            IntPtr handleToSnapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            if (handleToSnapshot == IntPtr.Zero)
            {
                return null;
            }
            PROCESSENTRY32 procEntry = new PROCESSENTRY32();
            // Process32First rejects the entry unless dwSize holds the structure's size.
            procEntry.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));
            if (!Process32First(handleToSnapshot, ref procEntry))
            {
                CloseHandle(handleToSnapshot);
                return null;
            }
            do
            {
                if (currentPid == procEntry.th32ProcessID)
                {
                    parentPid = procEntry.th32ParentProcessID;
                }
            } while (parentPid == 0 && Process32Next(handleToSnapshot, ref procEntry));
            CloseHandle(handleToSnapshot);
            if (parentPid > 0)
            {
                return System.Diagnostics.Process.GetProcessById((int)parentPid);
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// Field order must match the native PROCESSENTRY32 layout, because the API fills the structure
    /// by position. szExeFile is a fixed 260-character buffer.
    /// </summary>
    public struct PROCESSENTRY32
    {
        public uint dwSize;
        public uint cntUsage;
        public uint th32ProcessID;
        public IntPtr th32DefaultHeapID;
        public uint th32ModuleID;
        public uint cntThreads;
        public uint th32ParentProcessID;
        public int pcPriClassBase;
        public uint dwFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szExeFile;
    }
    /// <summary>
    /// Example: "A中" has GBK bytes 41 D6 D0 and becomes "41D6D0". Always returns 0.
    /// </summary>
    public static int FormatResponse(ref string dst, string src)
    {
        dst = "";
        foreach (byte b in Encoding.GetEncoding("GBK").GetBytes(src))
        {
           dst += b.ToString("X2");
        }
        return 0;
    }
    public static int GetRequest(ref string dst, string src)
    {
        dst = string.Empty;
        // Two hex digits make one byte. An odd-length input drops its last digit, and a non-hex
        // pair throws FormatException.
        byte[] bytes = new byte[src.Length / 2];
        for (var i = 0; i < bytes.Length; i++)
        {
            bytes[i] = Convert.ToByte(src.Substring(i * 2, 2), 16);
        }
        dst = Encoding.GetEncoding("GBK").GetString(bytes);
        return 0;
    }
    public static int Get3DESData(ref string dst, string src)
    {
        byte[] binData = Convert.FromBase64String(src);
        using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
        {
            des.Key = Encoding.ASCII.GetBytes("REPLACE_WITH_24BYTE_KEY!");
            des.IV = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            des.Mode = CipherMode.ECB;//定义工作模式
            // With no padding, the decoded data must be a whole number of 8-byte blocks or
            // decryption throws. Zero bytes and outer white space are stripped from the plaintext
            // afterwards, and 0 is returned whenever no exception occurs.
            des.Padding = PaddingMode.None;//定义填充模式
            ICryptoTransform transform = des.CreateDecryptor();
            dst = Encoding.UTF8.GetString(transform.TransformFinalBlock(binData, 0, binData.Length)).Replace("\0", "").Trim();//解密
        }
        return 0;
    }
}
