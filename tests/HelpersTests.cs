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
}
