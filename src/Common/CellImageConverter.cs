using System;
using System.Data.Common;
using System.Globalization;
using System.Windows.Data;

/// <summary>What an image column of a QueryView grid shows: its definition's expression ("*" and the image function's name) and the grid.</summary>
public sealed class ImageColumnInfo
{
    public string Expression;

    public QueryView View;
}

/// <summary>
/// Gives the image of a QueryView grid's image column for a row: the image function that the
/// column's expression names (after its "*"), run on the row's record.
/// </summary>
public sealed class CellImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        ImageColumnInfo info = parameter as ImageColumnInfo;
        DbDataRecord record = value as DbDataRecord;
        if (info == null || record == null || info.Expression == null || info.Expression.Length < 2)
        {
            return null;
        }
        ImageFunc function = FunctionRegistry.FindImageFunc(info.Expression.Substring(1).Trim());
        return function?.Invoke(record, info.View);
    }

    // The column only shows images: nothing goes back to the record.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
