using System.Windows.Controls;

/// <summary>Colours a row of a QueryView's grid as the row is loaded (the grid definition names the function).</summary>
public delegate void ColorFunc(QueryView view, DataGridRowEventArgs e);
