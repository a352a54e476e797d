// Stand-in for the licence and update server that SessionClient (src/Common/SessionClient.cs) talks to.
// The real server is not reachable from here. This one listens on this machine at the address of the
// program's "LicenceServer" setting (App.config) and refuses every request (403 Forbidden): no licence,
// registration or update is ever granted through it.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class LicenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LicenceServer(string address)
        {
            listener.Prefixes.Add(address.EndsWith("/") ? address : address + "/");
        }

        public void Start()
        {
            listener.Start();
            _ = ServeAsync();
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                context.Request.InputStream.CopyTo(Stream.Null);
                byte[] body = Encoding.UTF8.GetBytes("refused");
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
