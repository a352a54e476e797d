using System;
using System.IO;
using System.Text;
using Xunit;

public class DataTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "DataTests-" + Guid.NewGuid().ToString("N"));

    public DataTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void FileWriterWritesPartOfATextAndReadsTheFileBack()
    {
        string path = Path.Combine(folder, "export.csv");
        FileWriter writer = new FileWriter(path, 512);
        Assert.True(writer.Open(FileMode.Create));
        writer.SetEncoding(Encoding.UTF8);
        writer.Write("xxa;b;č\r\nyy", 2, 7);
        writer.Close();

        FileWriter reader = new FileWriter(path, 512);
        Assert.True(reader.Open(FileMode.Open));
        Assert.Equal("a;b;č\r\n", reader.ReadAll());
        reader.Close();
    }

    [Fact]
    public void FileWriterOpenedToAddAppendsAtTheEndOfWhatIsThere()
    {
        string path = Path.Combine(folder, "connect.log");
        foreach (string line in new[] { "first\n", "second\n" })
        {
            FileWriter log = new FileWriter(path, 512);
            Assert.True(log.Open(FileMode.OpenOrCreate));
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            log.Seek(0, SeekOrigin.End);
            log.Write(bytes, 0, bytes.Length);
            log.Close();
        }

        Assert.Equal("first\nsecond\n", File.ReadAllText(path));
    }

    [Fact]
    public void FileWriterAnswersFalseForAFileThatIsNotThere()
    {
        FileWriter reader = new FileWriter(Path.Combine(folder, "missing.ini"), 512);

        Assert.False(reader.Open(FileMode.Open));
    }

    [Fact]
    public void FileSystemHelperAnswersInsteadOfThrowing()
    {
        string file = Path.Combine(folder, "12345.pdf");
        File.WriteAllText(file, "x");

        Assert.True(FileSystemHelper.TryListFiles(folder, "12345.pdf"));
        Assert.False(FileSystemHelper.TryListFiles(folder, "9.pdf"));
        Assert.False(FileSystemHelper.TryListFiles(Path.Combine(folder, "none"), "*"));
        Assert.False(FileSystemHelper.TryCreateDirectory(Path.Combine(file, "sub")));
        Assert.True(FileSystemHelper.TryDeleteFile(file));
        Assert.False(FileSystemHelper.TryFileExists(file));
        Assert.True(FileSystemHelper.TryDeleteFile(file));
    }
}
