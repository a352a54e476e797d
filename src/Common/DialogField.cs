using System.Windows.Controls;

/// <summary>
/// One field that a lookup dialog hands back: the column of the chosen row (FieldName) and the
/// control that gets its value (Target). The windows give the two under other names too.
/// </summary>
public sealed class DialogField
{
    public string FieldName { get; set; }

    public Control Target { get; set; }

    public string Name { get => FieldName; set => FieldName = value; }

    public string Field { get => FieldName; set => FieldName = value; }

    public string Column { get => FieldName; set => FieldName = value; }

    public string ColumnName { get => FieldName; set => FieldName = value; }

    public string Key { get => FieldName; set => FieldName = value; }

    public string bck { get => FieldName; set => FieldName = value; }

    public Control TargetBox { get => Target; set => Target = value; }

    public Control Control { get => Target; set => Target = value; }

    public Control bcl { get => Target; set => Target = value; }
}
