using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Stubs;
using Xunit;

public class SpineTests
{
    private static string LicenceServerAddress()
    {
        Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(SessionClient).Assembly.Location);
        return config.AppSettings.Settings["LicenceServer"].Value;
    }

    private static List<ItemIdentity> LicenceEntries()
    {
        ItemIdentity user = new ItemIdentity { Id = "user" };
        user.SetValue("Any Company");
        ItemIdentity code = new ItemIdentity { Id = "code" };
        code.SetValue("0000-0000-0000");
        return new List<ItemIdentity> { user, code };
    }

    [Fact]
    public async Task LicenceCheckAgainstTheStandInServerIsRefused()
    {
        string address = LicenceServerAddress();
        Assert.Equal("localhost", new Uri(address).Host);

        using (LicenceServer server = new LicenceServer(address))
        {
            server.Start();
            SessionClient client = new SessionClient();
            client.SetCredentials("records-client", "secret");

            string reply = await client.PostEntriesAsync("licence", LicenceEntries());

            Assert.Equal(string.Empty, reply);
        }
    }

    [Fact]
    public async Task LicenceCheckWithNoServerListeningGrantsNothing()
    {
        SessionClient client = new SessionClient();

        string reply = await client.PostEntriesAsync("licence", LicenceEntries());

        Assert.Equal(string.Empty, reply);
    }

    [Fact]
    public async Task LicenceEntriesAndCredentialsReachTheServerAsAForm()
    {
        using (HttpListener echo = new HttpListener())
        {
            echo.Prefixes.Add(LicenceServerAddress());
            echo.Start();
            Task serve = Task.Run(async () =>
            {
                HttpListenerContext context = await echo.GetContextAsync();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] reply = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Authorization"] + " " + body);
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            SessionClient client = new SessionClient();
            client.SetCredentials("records-client", "secret");

            string reply = await client.PostEntriesAsync("licence", LicenceEntries());
            await serve;

            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes("records-client:secret"));
            Assert.Equal("/" + "licence" + " Basic " + credentials + " user=Any+Company&code=0000-0000-0000", reply);
        }
    }
}
