using System;
using System.Collections.Generic;
using Xunit;

public class ValuesTests
{
    private struct Point
    {
        public int X;
        public int Y;
    }

    private enum Shade
    {
        Light,
        Dark,
    }

    private static Int32Value Int(int value, int flags = 0)
    {
        Int32Value v = new Int32Value(value);
        v.SetFlags(flags);
        return v;
    }

    [Fact]
    public void CloneKeepsKindValueAndFlagsAndStandsApart()
    {
        Int32Value original = Int(42, 5);

        Int32Value copy = (Int32Value)original.Clone();
        original.SetValue(7);
        original.SetFlags(1);

        Assert.NotSame(original, copy);
        Assert.Equal(15, copy.GetKind());
        Assert.Equal(42, copy.GetValue());
        Assert.Equal(5, copy.GetFlags());
    }

    [Fact]
    public void CopyFromTakesTheFlagsAndConvertsTheValue()
    {
        UnsignedShortValue target = new UnsignedShortValue();

        TypedValue result = target.CopyFrom(Int(-1, 9));

        Assert.Same(target, result);
        Assert.Equal((ushort)65535, target.GetRawValue());
        Assert.Equal(9, target.GetFlags());
    }

    [Fact]
    public void CopyFromAKindThatDoesNotConvertThrows()
    {
        MethodVariant method = new MethodVariant();

        Assert.Throws<ArgumentOutOfRangeException>(() => method.CopyFrom(Int(1)));
        Assert.Throws<ArgumentOutOfRangeException>(() => new TypedStringValue().CopyFrom(new BoolVariant()));
        Assert.Throws<ArgumentOutOfRangeException>(() => Int(0).CopyFrom(new TypedStringValue()));
    }

    [Fact]
    public void NumbersConvertAsCastsDoNotAsRounding()
    {
        Int32Value fromDouble = Int(0);
        DoubleValue d = new DoubleValue();
        d.SetValue(3.9);
        fromDouble.CopyFrom(d);

        ByteValue fromLong = new ByteValue();
        IntValue l = new IntValue();
        l.SetValue(300);
        fromLong.CopyFrom(l);

        UnsignedSizeVariant fromNegative = new UnsignedSizeVariant();
        fromNegative.CopyFrom(Int(-1));

        ShortNode fromDecimal = new ShortNode();
        DecimalVariant m = new DecimalVariant();
        m.SetValue(-12.75m);
        fromDecimal.CopyFrom(m);

        Assert.Equal(3, fromDouble.GetValue());
        Assert.Equal((byte)44, fromLong.GetValue());
        Assert.Equal(UIntPtr.MaxValue, fromNegative.Size());
        Assert.Equal((short)-12, fromDecimal.GetShort());
    }

    [Fact]
    public void SignedAndUnsignedKindsKeepTheirBits()
    {
        ByteVariant signedByte = new ByteVariant();
        signedByte.SetValue(-2);
        UIntValue wide = new UIntValue();
        wide.CopyFrom(signedByte);

        IntValue back = new IntValue();
        back.CopyFrom(wide);

        Assert.Equal(ulong.MaxValue - 1, wide.GetValue());
        Assert.Equal(-2L, back.GetValue());
    }

    [Fact]
    public void ObjectValueSetterWrapsLikeACast()
    {
        ByteValue b = new ByteValue();
        b.ObjectValue(300L);

        Int32Value i = Int(0);
        i.ObjectValue(-2.7);

        UnsignedShortValue u = new UnsignedShortValue();
        u.ObjectValue(-1);

        Assert.Equal((byte)44, b.ObjectValue());
        Assert.Equal(-2, i.ObjectValue());
        Assert.Equal((ushort)65535, u.ObjectValue());
        Assert.Equal(-2, i.ReadValue());
    }

    [Fact]
    public void BoolTakesNonZeroAsTrue()
    {
        BoolVariant flag = new BoolVariant();

        flag.CopyFrom(Int(2));
        bool fromTwo = flag.Value();
        flag.CopyFrom(Int(0));
        bool fromZero = flag.Value();

        flag.Value(true);
        Int32Value number = Int(0);
        number.CopyFrom(flag);

        Assert.True(fromTwo);
        Assert.False(fromZero);
        Assert.Equal(1, number.GetValue());
    }

    [Fact]
    public void EnumKeepsItsOwnTypeWhateverItIsCopiedFrom()
    {
        EnumValue day = new EnumValue(DayOfWeek.Monday);

        day.CopyFrom(Int(5));
        Enum fromNumber = day.GetValue();

        day.CopyFrom(new EnumValue(Shade.Dark));
        Enum fromOtherEnum = day.GetValue();

        day.ObjectValue("Saturday");

        Assert.Equal(DayOfWeek.Friday, fromNumber);
        Assert.Equal(DayOfWeek.Monday, fromOtherEnum);
        Assert.Equal(DayOfWeek.Saturday, day.GetValue());
    }

    [Fact]
    public void EnumRefusesNoValue()
    {
        EnumValue value = new EnumValue(null);

        Assert.NotNull(value.GetValue());
        Assert.Throws<ArgumentException>(() => value.SetValue(null));
    }

    [Fact]
    public void EnumCloneKeepsTypeValueAndFlags()
    {
        EnumValue original = new EnumValue(Shade.Dark);
        original.SetFlags(3);

        EnumValue copy = (EnumValue)original.Clone();

        Assert.Equal(Shade.Dark, copy.GetValue());
        Assert.Equal(3, copy.GetFlags());
    }

    [Fact]
    public void BoxedStructIsCopiedIntoTheSameBox()
    {
        Point start = new Point { X = 1, Y = 2 };
        BoxedValue target = new BoxedValue(start);
        object box = target.GetBoxedValue();

        target.CopyFrom(new BoxedValue(new Point { X = 10, Y = 20 }));

        Assert.Same(box, target.GetBoxedValue());
        Assert.Equal(10, ((Point)box).X);
        Assert.Equal(20, ((Point)box).Y);
    }

    [Fact]
    public void BoxedPrimitivesAreReplacedNotPatched()
    {
        BoxedValue number = new BoxedValue(1);
        object numberBox = number.GetBoxedValue();
        number.CopyFrom(new BoxedValue(2));

        Assert.Equal(1, (int)numberBox);
        Assert.Equal(2, number.GetBoxedValue());
    }

    [Fact]
    public void BoxedValueTakesOtherKindsByTheirObjectAndRefusesReferences()
    {
        BoxedValue boxed = new BoxedValue(null);
        boxed.CopyFrom(Int(7, 4));

        Assert.Equal(7, boxed.GetBoxedValue());
        Assert.Equal(4, boxed.GetFlags());
        Assert.Throws<ArgumentException>(() => new BoxedValue("text"));
        Assert.Throws<ArgumentException>(() => boxed.SetBoxedValue(new object()));
    }

    [Fact]
    public void NonConvertibleValuesHaveNoObjectAndCloneShareTheTarget()
    {
        ObjectWrapper wrapper = new ObjectWrapper();
        Int32Value inner = Int(3);
        wrapper.SetValue(inner);
        wrapper.SetFlags(2);

        ObjectWrapper copy = (ObjectWrapper)wrapper.Clone();

        Assert.Same(inner, copy.GetValue());
        Assert.Equal(2, copy.GetFlags());
        Assert.Throws<InvalidOperationException>(() => wrapper.ObjectValue());
        Assert.Throws<InvalidOperationException>(() => wrapper.ObjectValue(1));
        Assert.Throws<InvalidOperationException>(() => new ArrayNode().CopyFrom(wrapper));
    }

    [Fact]
    public void StringTakesTextFromAnObjectValue()
    {
        ArrayNode node = new ArrayNode();
        node.SetValue("abc");
        node.SetFlags(6);
        TypedStringValue text = new TypedStringValue();

        text.CopyFrom(node);
        TypedStringValue copy = (TypedStringValue)text.Clone();

        Assert.Equal("abc", copy.Text());
        Assert.Equal(6, copy.GetFlags());
        Assert.Equal("abc", text.ObjectValue());
    }

    [Fact]
    public void ObjectNodeHoldsTheOtherValueBoxed()
    {
        ArrayNode node = new ArrayNode();
        UIntValue big = new UIntValue();
        big.SetValue(ulong.MaxValue);

        node.CopyFrom(big);

        Assert.Equal((object)ulong.MaxValue, node.GetValue());
        Assert.Throws<OverflowException>(() => Int(0).CopyFrom(node));
    }

    [Fact]
    public void ArrayReferenceReadsAndWritesTheElementAndItsCopiesShareIt()
    {
        int[,] grid = new int[2, 3];
        ArrayRef cell = new ArrayRef();
        cell.SetArray(grid);
        cell.SetIndices(new[] { 1, 2 });
        cell.SetFlags(8);

        cell.ObjectValue(5);
        ArrayRef copy = (ArrayRef)cell.Clone();
        copy.ObjectValue(9);

        Assert.Equal(9, grid[1, 2]);
        Assert.Equal(9, cell.ObjectValue());
        Assert.Equal(8, copy.GetFlags());
        Assert.True(cell.IsEqual(copy));
    }

    [Fact]
    public void ArrayReferencesAreEqualOnlyForTheSameArrayAndPlace()
    {
        int[] numbers = { 1, 2 };
        ArrayRef first = new ArrayRef();
        first.SetArray(numbers);
        first.SetIndices(new[] { 0 });
        ArrayRef other = new ArrayRef();
        other.CopyFrom(first);
        ArrayRef sameValues = new ArrayRef();
        sameValues.SetArray(new[] { 1, 2 });
        sameValues.SetIndices(new[] { 0 });

        Assert.True(first.IsEqual(other));
        Assert.False(first.IsEqual(sameValues));
        other.SetIndices(new[] { 1 });
        Assert.False(first.IsEqual(other));
        Assert.Throws<ArgumentOutOfRangeException>(() => first.CopyFrom(Int(1)));
    }
}
