using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

public class StartTests
{
    private static string SourceDir([CallerFilePath] string here = "")
    {
        return Path.Combine(Path.GetDirectoryName(here), "..", "src");
    }

    [Fact]
    public void StartupUriResolvesToTheStartWindowXaml()
    {
        string startupUri = StringTable.Get(-598065041);

        string xaml = File.ReadAllText(Path.Combine(SourceDir(), startupUri));
        Assert.Contains("x:Class=\"App.Records.MainWindow2\"", xaml);
    }
}
