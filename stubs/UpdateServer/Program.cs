// Stand-in for the update web service that libGalbeNexInfo's CUpdatesXML asks (it can't be had here).
// It answers the client's three requests on 127.0.0.1:
//   1. the updates URL (any path but the feed's)  -> the pointer URL of the feed, as plain text;
//   2. the pointer URL                            -> the feed file, read from disk at each request;
//   3. the pointer URL + ".md5.signed"             -> base64 RSA signature over MD5(MD5(feed)), as CVerify checks.
// The key pair is made at each start; the public key is written beside the feed as <feed>.pubkey.xml.
// With --register <region> it also points the current user's client at it: the region's sUpdatesURL
// and a PubKeys value "UpdateServer" under HKCU\SOFTWARE\Solvimex\TSU\Updates\<region>.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace UpdateServer
{
    public class Server
    {
        public const string FeedPath = "/feed/updates.xml";
        private readonly HttpListener m_listener = new HttpListener();
        private readonly RSACryptoServiceProvider m_rsa = new RSACryptoServiceProvider(2048);
        private readonly string m_sFeedFile;

        public Server(string sFeedFile, int nPort)
        {
            m_sFeedFile = sFeedFile;
            BaseUrl = "http://127.0.0.1:" + nPort;
            m_listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }
        public string UpdatesUrl { get { return BaseUrl + "/UpdatesWS/Updates.ashx"; } }
        public string PublicKeyXml { get { return m_rsa.ToXmlString(false); } }

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        public void Register(string sRegion)
        {
            string sKey = @"HKEY_CURRENT_USER\SOFTWARE\Solvimex\TSU\Updates\" + sRegion;
            Registry.SetValue(sKey, "sUpdatesURL", UpdatesUrl);
            Registry.SetValue(sKey + @"\PubKeys", "UpdateServer", PublicKeyXml);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = m_listener.EndGetContext(ar);
                m_listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            string sPath = ctx.Request.Url.AbsolutePath;
            string sBody;
            if (sPath == FeedPath)
            {
                sBody = File.ReadAllText(m_sFeedFile);
            }
            else if (sPath == FeedPath + ".md5.signed")
            {
                byte[] rgbData = Encoding.UTF8.GetBytes(File.ReadAllText(m_sFeedFile));
                using (MD5 md5 = MD5.Create())
                {
                    sBody = Convert.ToBase64String(m_rsa.SignData(md5.ComputeHash(rgbData), "MD5"));
                }
            }
            else
            {
                sBody = BaseUrl + FeedPath;
            }

            Console.WriteLine("{0} {1}", ctx.Request.HttpMethod, ctx.Request.RawUrl);
            byte[] rgbBody = Encoding.UTF8.GetBytes(sBody);
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = rgbBody.Length;
            ctx.Response.OutputStream.Write(rgbBody, 0, rgbBody.Length);
            ctx.Response.Close();
        }

        // UpdateServer.exe <feed.xml> [--port N] [--register REGION]
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <feed.xml> [--port N] [--register REGION]");
                return 2;
            }

            int nPort = 8090;
            string sRegion = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") nPort = int.Parse(args[i + 1]);
                else if (args[i] == "--register") sRegion = args[i + 1];
            }

            Server server = new Server(Path.GetFullPath(args[0]), nPort);
            File.WriteAllText(args[0] + ".pubkey.xml", server.PublicKeyXml);
            if (sRegion != null)
            {
                server.Register(sRegion);
            }
            server.Start();
            Console.WriteLine("Serving {0} at {1} (public key in {0}.pubkey.xml); Ctrl+C stops.", args[0], server.UpdatesUrl);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
