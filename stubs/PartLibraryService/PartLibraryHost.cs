// Stand-in for the online part library that DranoTro's SearchPart and GetComponentsFromId call,
// which cannot be had here. Listens on http://127.0.0.1:<port>/ and answers from a folder holding
// one <uuid>.json file per component (the component object the converters read):
// - GET .../<uuid>: {"result": <that component>}, or 404 when the folder has no such file.
// - POST {"symbol": text}: {"number", "package"} of the first component (by file name) whose part
//   name or package (head.c_para of its dataStr, else of its first subpart) contains the text,
//   ignoring case; 404 when none does.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PartLibraryService
{
    public class PartLibraryHost : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        public PartLibraryHost(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Accept(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
            }
            catch (Exception)
            {
                return;
            }
            Handle(context);
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            JObject reply = null;
            try
            {
                if (req.HttpMethod == "POST")
                {
                    string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                    reply = Search((string)JObject.Parse(body)["symbol"] ?? string.Empty);
                }
                else
                {
                    string uuid = Uri.UnescapeDataString(req.Url.Segments.Last());
                    string file = Path.Combine(folder, uuid + ".json");
                    if (uuid.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file))
                    {
                        reply = new JObject { ["result"] = JObject.Parse(File.ReadAllText(file)) };
                    }
                }
            }
            catch (Exception)
            {
                reply = null;
            }
            HttpListenerResponse res = context.Response;
            byte[] bytes = Encoding.UTF8.GetBytes(reply == null ? "{}" : reply.ToString());
            res.StatusCode = reply == null ? 404 : 200;
            res.ContentType = "application/json;charset=UTF-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        JObject Search(string symbol)
        {
            foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                JObject component = JObject.Parse(File.ReadAllText(file));
                JToken para = component.SelectToken("dataStr.head.c_para") ?? component.SelectToken("subparts[0].dataStr.head.c_para");
                string name = (string)para?["name"] ?? string.Empty;
                string package = (string)para?["package"] ?? string.Empty;
                if (name.IndexOf(symbol, StringComparison.OrdinalIgnoreCase) >= 0 || package.IndexOf(symbol, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return new JObject { ["number"] = name, ["package"] = package };
                }
            }
            return null;
        }
    }
}
