using System;
using Xunit;

public class HelpersTests
{
    [Theory]
    [InlineData(typeof(int[][,]))]
    [InlineData(typeof(string[]))]
    [InlineData(typeof(long[,,]))]
    public void TypeNameModifiersRebuildTheType(Type type)
    {
        Type root = TypeUtil.GetRootElementType(type);

        Assert.Equal(type, TypeUtil.ApplyModifiers(root, TypeUtil.ParseModifiers(type.FullName)));
        Assert.Equal(type, TypeUtil.ApplyModifiers(root, TypeUtil.BuildModifierStack(type)));
    }

    [Fact]
    public void PointerAndByRefModifiersApplyInNameOrder()
    {
        Type type = typeof(int[]).MakePointerType().MakeByRefType();

        Assert.Equal(type, TypeUtil.ApplyModifiers(typeof(int), TypeUtil.ParseModifiers("System.Int32[]*&")));
    }

    [Theory]
    [InlineData("System.Int32[x]")]
    [InlineData(",]")]
    public void MalformedArrayTypeNameIsRefused(string name)
    {
        Assert.Throws<InvalidOperationException>(() => TypeUtil.ParseModifiers(name));
    }

    [Theory]
    [InlineData(typeof(int), 15)]
    [InlineData(typeof(int[]), 5)]
    [InlineData(typeof(DayOfWeek), 10)]
    [InlineData(typeof(int?), 0)]
    [InlineData(typeof(DateTime), 25)]
    [InlineData(typeof(Uri), 16)]
    public void TypeCodeFollowsTheKindOfType(Type type, int code)
    {
        Assert.Equal(code, TypeUtil.GetTypeCode(type));
    }

    [Fact]
    public void IntegersAreWrittenLowByteFirstAndReadBack()
    {
        byte[] buffer = new byte[13];
        EndianConverter.WriteInt32(0x12345678, buffer, 1);
        EndianConverter.WriteInt64(-2L, buffer, 5);

        Assert.Equal(new byte[] { 0, 0x78, 0x56, 0x34, 0x12, 0xFE, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, buffer);
        Assert.Equal(0x12345678, EndianConverter.ReadInt32(buffer, 1));
        Assert.Equal(-2L, EndianConverter.ReadInt64(buffer, 5));
        Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, EndianConverter.ToBytes(0x12345678));
    }

    [Fact]
    public void FloatingValuesAreReadFromLittleEndianBytes()
    {
        byte[] buffer = { 0xAA, 0x00, 0x00, 0xC0, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xF8, 0xBF };

        Assert.Equal(1.5f, EndianConverter.ReadSingle(buffer, 1));
        Assert.Equal(-1.5d, EndianConverter.ReadDouble(buffer, 5));
    }

    private const string Document =
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<Document xmlns=\"urn:x\">\r\n  <Header>\r\n    <Name>A &amp; B</Name>\r\n    <Code>7</Code>\r\n  </Header>\r\n  <Total>12</Total>\r\n</Document>\r\n";

    [Fact]
    public void MarkupIsReadIntoATreeOfContainersAndValues()
    {
        MarkupTree tree = new MarkupTree();
        tree.ParseBytes(System.Text.Encoding.UTF8.GetBytes(Document), 0);

        Assert.Equal("UTF-8", tree.GetCharset());
        Assert.Equal("xmlns=\"urn:x\"", tree.GetTitle());
        Assert.Equal("Document", Assert.Single(tree.GetRootNodes()).ham());
        var header = tree.FindChildren(null, "Header");
        Assert.Equal("A & B", tree.FindLeaf(header, "Name").GetPath());
        Assert.Equal("7", tree.FindLeaf(header, "Code").GetPath());
        Assert.Equal("12", tree.FindLeaf(tree.FindChildren(null, "Document"), "Total").GetPath());
    }

    [Fact]
    public void MarkupTreeIsWrittenBackIndentedAndEscaped()
    {
        MarkupTree tree = new MarkupTree();
        tree.ParseBytes(System.Text.Encoding.UTF8.GetBytes(Document), 0);

        string text = string.Empty;
        Assert.True(tree.BuildText(ref text));

        Assert.Equal(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document xmlns=\"urn:x\">\n  <Header>\n    <Name>A &amp; B</Name>\n    <Code>7</Code>\n  </Header>\n  <Total>12</Total>\n</Document>\n",
            text);
    }

    [Fact]
    public void MarkupFileIsLoadedAndSavedAgain()
    {
        string source = System.IO.Path.GetTempFileName();
        string target = System.IO.Path.GetTempFileName();
        try
        {
            System.IO.File.WriteAllText(source, Document, new System.Text.UTF8Encoding(true));
            MarkupTree tree = new MarkupTree();

            Assert.True(tree.LoadFile(source));
            Assert.True(tree.SaveFile(target, true));

            string saved = System.IO.File.ReadAllText(target);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document xmlns=\"urn:x\">\n", saved);
            Assert.Contains("    <Name>A &amp; B</Name>\n", saved);
            Assert.EndsWith("</Document>\n", saved);
        }
        finally
        {
            System.IO.File.Delete(source);
            System.IO.File.Delete(target);
        }
    }

    [Fact]
    public void SpecialCharactersSurviveEscapeAndUnescape()
    {
        MarkupTree tree = new MarkupTree();
        string plain = "a<b> & 'c' \\ d";

        Assert.Equal("a&lt;b&gt; &amp; &apos;c&apos; &#92; d", tree.EscapeText(plain));
        Assert.Equal(plain, tree.UnescapeText(tree.EscapeText(plain)));
    }
}
