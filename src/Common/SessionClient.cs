using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Client of the licence and update server. Its address is the "LicenceServer" setting shipped
/// with the program (App.config); every call posts named entries to one of the server's paths
/// and hands back the server's reply.
/// </summary>
internal sealed class SessionClient
{
    private const string AddressSetting = "LicenceServer";

    private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

    private readonly Uri serverAddress;

    private string userName = string.Empty;

    private string password = string.Empty;

    public SessionClient()
    {
        serverAddress = ReadServerAddress();
    }

    /// <summary>The account that the server knows this program by (sent as basic authentication).</summary>
    public void SetCredentials(string user, string pass)
    {
        userName = user ?? string.Empty;
        password = pass ?? string.Empty;
    }

    /// <summary>
    /// Posts the entries (Id = name, Name() = value) as a form to the server path and returns the
    /// server's reply text. A refusal (any status but success) or a server that can't be reached
    /// gives an empty reply: no answer that any caller takes for a grant or a version.
    /// </summary>
    public async Task<string> PostEntriesAsync(string path, List<ItemIdentity> entries)
    {
        var fields = new List<KeyValuePair<string, string>>();
        foreach (ItemIdentity entry in entries)
        {
            fields.Add(new KeyValuePair<string, string>(entry.Id ?? string.Empty, entry.Name() ?? string.Empty));
        }

        using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(serverAddress, path)))
        {
            request.Content = new FormUrlEncodedContent(fields);
            if (userName.Length != 0)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
            }

            try
            {
                using (HttpResponseMessage response = await http.SendAsync(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return string.Empty;
                    }

                    return (await response.Content.ReadAsStringAsync()).Trim();
                }
            }
            catch (HttpRequestException)
            {
                return string.Empty;
            }
            catch (TaskCanceledException)
            {
                return string.Empty;
            }
        }
    }

    private static Uri ReadServerAddress()
    {
        Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(SessionClient).Assembly.Location);
        KeyValueConfigurationElement setting = config.AppSettings.Settings[AddressSetting];
        if (setting == null || setting.Value.Trim().Length == 0)
        {
            throw new ConfigurationErrorsException("The setting " + AddressSetting + " (licence server address) is missing.");
        }

        string address = setting.Value.Trim();
        return new Uri(address.EndsWith("/") ? address : address + "/", UriKind.Absolute);
    }
}
