using System;
using Xunit;

public class HelpersTests
{
    [Theory]
    [InlineData(typeof(int[][,]))]
    [InlineData(typeof(string[]))]
    [InlineData(typeof(long[,,]))]
    public void TypeModifiersRebuildTheType(Type type)
    {
        Type root = TypeUtil.GetRootElementType(type);

        Assert.Equal(type, TypeUtil.ApplyModifiers(root, TypeUtil.BuildModifierStack(type)));
    }

    [Fact]
    public void PointerAndByRefModifiersApplyInOrder()
    {
        Type type = typeof(int[]).MakePointerType().MakeByRefType();

        Assert.Equal(type, TypeUtil.ApplyModifiers(typeof(int), TypeUtil.BuildModifierStack(type)));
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
}
