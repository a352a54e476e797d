using System;
using System.Collections.Generic;
using System.Configuration;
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
            client.SetCredentials(StringTable.Get(-598088545), "secret");

            string reply = await client.PostEntriesAsync(StringTable.Get(-598088868), LicenceEntries());

            Assert.NotEqual(StringTable.Get(-598194948), reply);
            Assert.Equal(string.Empty, reply);
        }
    }

    [Fact]
    public async Task LicenceCheckWithNoServerListeningGrantsNothing()
    {
        SessionClient client = new SessionClient();

        string reply = await client.PostEntriesAsync(StringTable.Get(-598088868), LicenceEntries());

        Assert.NotEqual(StringTable.Get(-598194948), reply);
        Assert.Equal(string.Empty, reply);
    }
}
