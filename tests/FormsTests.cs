using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// The form layer's rules that run without WPF: the edit modes that windows index and compare,
/// and the CommonHelpers formatting and parsing through which every form field passes.
/// </summary>
public class FormsTests
{
    // CommonHelpers' constructor fills its key table with WPF keys (WindowsBase, which does not
    // load here); the text and date methods under test use none of its fields.
    private static CommonHelpers Helpers()
    {
        return (CommonHelpers)RuntimeHelpers.GetUninitializedObject(typeof(CommonHelpers));
    }

    [Theory]
    [InlineData(EditMode.Add, 0)]
    [InlineData(EditMode.New, 0)]
    [InlineData(EditMode.please_insert, 0)]
    [InlineData(EditMode.nvModel, 0)]
    [InlineData(EditMode.Update, 1)]
    [InlineData(EditMode.Change, 1)]
    [InlineData(EditMode.MOD, 1)]
    [InlineData(EditMode.DEL, 2)]
    [InlineData(EditMode.please_delete, 2)]
    [InlineData(EditMode.DeleteXOper, 2)]
    public void EditWindowTitleIndexFollowsTheMode(EditMode mode, int titleIndex)
    {
        string[] titles = { "Add", "Change", "Delete" };

        Assert.Equal(titles[titleIndex], titles[(int)mode]);
    }

    [Fact]
    public void ModeSpellingsMeanTheGridsActions()
    {
        // The grid's F9 key sets Print; windows enable their F9 button by Execute, Action or Restore.
        Assert.Equal(EditMode.Print, EditMode.Execute);
        Assert.Equal(EditMode.Print, EditMode.Action);
        Assert.Equal(EditMode.Print, EditMode.Restore);
        // A form in View mode is read-only; Lock and Detail forms are the same.
        Assert.Equal(EditMode.View, EditMode.Lock);
        Assert.Equal(EditMode.View, EditMode.Detail);
        Assert.NotEqual(EditMode.Insert, EditMode.View);
        Assert.NotEqual(EditMode.Edit, EditMode.View);
    }

    [Fact]
    public void OnlyDigitsModeFillsCodesWithZerosOnTheLeft()
    {
        Assert.Equal(ValidationMode.PadLeft, ValidationMode.Digits);
        Assert.NotEqual(ValidationMode.PadLeft, ValidationMode.Existing);
        Assert.NotEqual(ValidationMode.PadRight, ValidationMode.MustExist);
    }

    [Fact]
    public void NoDateShowsAnEmptyField()
    {
        Assert.Equal(string.Empty, Helpers().FormatDate(new DateTime(1, 1, 1)));
    }

    [Theory]
    [InlineData("2024-03-05", 2024, 3, 5)]
    [InlineData("20240305", 2024, 3, 5)]
    [InlineData("2024-03-05 14:30:15", 2024, 3, 5)]
    public void DateFieldTextReadsBack(string text, int year, int month, int day)
    {
        Assert.Equal(new DateTime(year, month, day), Helpers().ParseDateString(text).Date);
    }

    [Theory]
    [InlineData("2024-13-05")]
    [InlineData("2024-02-30")]
    [InlineData("2024-03")]
    public void WrongDateReadsAsNoDate(string text)
    {
        CommonHelpers helpers = Helpers();

        Assert.Equal(new DateTime(1, 1, 1), helpers.ParseDateString(text));
        Assert.False(helpers.IsValidDateString(text));
    }

    [Fact]
    public void DateFieldWithLettersReadsAsNoDate()
    {
        Assert.Equal(new DateTime(1, 1, 1), Helpers().ParseDateString("abcd-ef-gh"));
    }

    [Fact]
    public void LeapDayIsAValidDate()
    {
        Assert.True(Helpers().IsValidDateString("2024-02-29"));
        Assert.False(Helpers().IsValidDateString("2023-02-29"));
    }

    [Fact]
    public void NumbersArePaddedToTheFieldWidth()
    {
        CommonHelpers helpers = Helpers();

        Assert.Equal("007", helpers.PadNumber(7, 3));
        Assert.Equal("1234", helpers.PadNumber(1234, 3));
        Assert.Equal(0, helpers.ParseIntOrZero("12a"));
        Assert.Equal(42, helpers.ParseIntOrZero("42"));
    }

    [Fact]
    public void IdNumberChecksBirthDateAndCheckDigit()
    {
        CommonHelpers helpers = Helpers();
        DateTime birth = new DateTime(1990, 5, 17);

        Assert.True(helpers.IsValidIdNumber("8450611237", birth));
        Assert.False(helpers.IsValidIdNumber("8450611236", birth));
        Assert.False(helpers.IsValidIdNumber("8450611237", birth.AddDays(1)));
        Assert.False(helpers.IsValidIdNumber("7450611237", birth));
        Assert.False(helpers.IsValidIdNumber("845061123", birth));
    }

    [Fact]
    public void EightCharCodeDecodesToWhatWasEncoded()
    {
        string text = "pass1234";
        string encoded = CommonHelpers.EncodeEightChars(text);

        Assert.NotEqual(text.PadRight(8), encoded);
        Assert.Equal(text, CommonHelpers.DecodeEightChars(encoded));
    }

    [Fact]
    public void ChoiceIsFoundByCodeOrByText()
    {
        CommonHelpers helpers = Helpers();
        List<LookupItem> items = new List<LookupItem>
        {
            new LookupItem { Item = string.Empty, Desc = "All" },
            new LookupItem { Item = "01", Desc = "Cash" },
            new LookupItem { Item = "02", Desc = "01" },
        };

        Assert.Equal(0, helpers.FindItemIndex(string.Empty, items, MatchMode.Exact));
        Assert.Equal(1, helpers.FindItemIndex("01", items, MatchMode.Exact));
        Assert.Equal(2, helpers.FindItemIndex("01", items, MatchMode.StartsWith));
        Assert.Equal(-1, helpers.FindItemIndex("Cash", items, MatchMode.GetIndexByItem));
        Assert.Equal(-1, helpers.FindItemIndex(null, items, MatchMode.Exact));
    }

    [Fact]
    public void FieldCheckDigitIsTheWeightedSumOfTheFirstEight()
    {
        CommonHelpers helpers = Helpers();

        Assert.True(helpers.IsValidCheckDigit("123456788"));
        Assert.False(helpers.IsValidCheckDigit("123456789"));
        Assert.False(helpers.IsValidCheckDigit("12345678"));
    }

    [Fact]
    public void AccountFieldTakesEmptyShortOrDashedLongForm()
    {
        CommonHelpers helpers = Helpers();

        Assert.True(helpers.IsValidFormatLength(string.Empty));
        Assert.True(helpers.IsValidFormatLength("12345678-12345678"));
        Assert.True(helpers.IsValidFormatLength("12345678-12345678-12345678"));
        Assert.False(helpers.IsValidFormatLength("123456781234567812345678AB"));
        Assert.False(helpers.IsValidFormatLength("1234567812345678"));
    }
}
