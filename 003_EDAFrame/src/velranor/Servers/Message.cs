/*
 * Frames text for a byte stream. PackData prefixes the uppercase hex of a string's GBK bytes with
 * a four-byte length, and ReadMessage reassembles such frames in a 1 MB receive buffer. The
 * receiver writes new bytes at Data[StartIndex], no more than RemainSize of them, then calls
 * ReadMessage with that count.
 */
using System;
using System.Linq;
using System.Text;

namespace velranor.Servers
{
    public class Message
    {
        private byte[] data = new byte[1024 * 1024];
        private int startIndex = 0;

        public byte[] Data
        {
            get
            {
                return data;
            }
        }

        public int StartIndex
        {
            get
            {
                return startIndex;
            }
        }

        // 就表示Data数组中剩余的空间的大小
        public int RemainSize
        {
            get
            {
                return data.Length - startIndex;
            }
        }
        /// <summary>
        /// Example: with startIndex 10 and a header of 4, the 8-byte frame is decoded and passed to
        /// the callback. The remaining 2 bytes move to the front, startIndex becomes 2, and the
        /// loop returns to wait for more bytes.
        /// </summary>
        public void ReadMessage(int newDataAmount, Action<string> processDataCallback)
        {
            startIndex += newDataAmount;

            while (true)
            {
                if (startIndex < 4) return;              //解决分包问题的核心代码
                int count = BitConverter.ToInt32(data, 0);     //读取头部四个字节转换为int从而确认本次需要的字符串长度。byte[] => int  在小端机器上正序，大端机器上反序
                if (count < 0 || count > data.Length - 4)      //长度头超出缓冲区范围，丢弃已缓存的数据
                {
                    startIndex = 0;
                    return;
                }
                if ((startIndex - 4) < count) break;       //解决粘包问题的核心代码

                string hex = Encoding.UTF8.GetString(data, 4, count);
                string dst = "";
                User32API.GetRequest(ref dst, hex);//将十六进制字符串解码为文本
                processDataCallback(dst);       //将解码后的数据交给回调处理

                Array.Copy(data, count + 4, data, 0, startIndex - 4 - count);   //处理下一个消息包
                startIndex -= (count + 4);
            }
        }

        /// <summary>
        /// Example: "A" becomes hex "41", which is two ASCII bytes. On a little-endian machine the
        /// frame is therefore 02 00 00 00 34 31.
        /// </summary>
        public static byte[] PackData(string data)//打包数据;
        {
            string dst = "";
            User32API.FormatResponse(ref dst, data);
            byte[] hex = Encoding.ASCII.GetBytes(dst);
            return BitConverter.GetBytes(hex.Length).Concat(hex).ToArray();//在数据前拼接四个字节的长度头,BitConverter.GetBytes(int)返回该int的byte数组;
        }
    }
}
