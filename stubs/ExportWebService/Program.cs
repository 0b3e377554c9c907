// Stand-in for the vendor's web upload and membership service that the web export tab
// (ExportWebTabDll) sends clips to: a local HTTP program that stores the uploaded files in a
// folder. No account has premium membership here, so an upload over the free size limit is
// refused with 402 Payment Required.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace ExportWebService
{
    class Program
    {
        static void Main()
        {
            string sListenUrl = ConfigurationManager.AppSettings["ListenUrl"];
            string sStorageFolder = Path.GetFullPath(ConfigurationManager.AppSettings["StorageFolder"]);
            long nFreeSizeLimit = long.Parse(ConfigurationManager.AppSettings["FreeSizeLimitBytes"]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(sListenUrl);
            listener.Start();
            Console.WriteLine("Listening on " + sListenUrl + ", storing uploads in " + sStorageFolder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context.Request, context.Response, sStorageFolder, nFreeSizeLimit);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    context.Response.Abort();
                }
            }
        }

        // POST /upload?account=&title=&name= with the file as the body: stored as <account>/<title><extension of name>
        static void Answer(HttpListenerRequest request, HttpListenerResponse response, string sStorageFolder, long nFreeSizeLimit)
        {
            string sAccount = request.QueryString["account"];
            string sTitle = request.QueryString["title"];
            string sName = request.QueryString["name"];
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/upload")
            {
                Reply(response, 404, "Not found");
                return;
            }
            if (string.IsNullOrEmpty(sAccount) || string.IsNullOrEmpty(sTitle) || string.IsNullOrEmpty(sName))
            {
                Reply(response, 400, "account, title and name are needed");
                return;
            }
            if (request.ContentLength64 > nFreeSizeLimit)
            {
                request.InputStream.CopyTo(Stream.Null);
                Reply(response, 402, "The account " + sAccount + " has no premium membership, which clips over " + nFreeSizeLimit + " bytes need");
                return;
            }
            string sFolder = Path.Combine(sStorageFolder, SafeName(sAccount));
            Directory.CreateDirectory(sFolder);
            string sPath = Path.Combine(sFolder, SafeName(sTitle) + Path.GetExtension(SafeName(sName)));
            using (FileStream streamFile = File.Create(sPath))
            {
                request.InputStream.CopyTo(streamFile);
            }
            Console.WriteLine("Stored " + sPath);
            Reply(response, 200, "Stored " + sPath);
        }

        static string SafeName(string sName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                sName = sName.Replace(c, '_');
            }
            return sName;
        }

        static void Reply(HttpListenerResponse response, int nStatus, string sText)
        {
            byte[] arBytes = Encoding.UTF8.GetBytes(sText);
            response.StatusCode = nStatus;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = arBytes.Length;
            response.OutputStream.Write(arBytes, 0, arBytes.Length);
            response.Close();
        }
    }
}
