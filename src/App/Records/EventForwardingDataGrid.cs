/*
 * Extends the WPF DataGrid so that key, row-loading, double-click and cell-selection events are
 * passed on to the QueryView held in the grid's Tag. It also adds a helper that selects and
 * focuses a row by index. When Tag is null the forwarding calls are skipped, and when Tag holds
 * any other type the cast throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
  public sealed class EventForwardingDataGrid : DataGrid
  {
    static EventForwardingDataGrid()
    {
      // Makes WPF look up the default theme style keyed by this type instead of the one for
      // DataGrid.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(EventForwardingDataGrid), new FrameworkPropertyMetadata(typeof(EventForwardingDataGrid)));
    }

    public EventForwardingDataGrid() { }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      // Return is marked handled and kept from the base preview handling, so the paired bubbling
      // KeyDown arrives already handled. Every other key goes through the base first, and every
      // key, Return included, is then forwarded.
      if (e.Key == Key.Return)
      {
        e.Handled = true;
      }
      else
      {
        base.OnPreviewKeyDown(e);
      }

      QueryView cbin = (QueryView)Tag;
      cbin?.OnKeyDown(e);
    }

    protected override void OnLoadingRow(DataGridRowEventArgs e)
    {
      base.OnLoadingRow(e);
      QueryView cbin = (QueryView)Tag;
      cbin?.OnRowLoaded(e);
    }

    protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseDoubleClick(e);
      QueryView cbin = (QueryView)Tag;
      cbin?.OnMouseDown(e);
    }

    protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
    {
      base.OnSelectedCellsChanged(e);
      ((QueryView)Tag)?.OnSelectedCellsChanged(e);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseRightButtonDown(e);
    }

    public override void BeginInit()
    {
      base.BeginInit();
    }

    public override void EndInit()
    {
      base.EndInit();
    }

    // Selects the row, brings it into view and gives it the keyboard focus (a grid window does this when it opens).
    public void SelectRow(int index)
    {
      if (index >= 0 && index < Items.Count)
      {
        SelectedIndex = index;
        // UpdateLayout after scrolling lets the grid generate the row container, and a row that is
        // still not generated gives null and is not focused.
        ScrollIntoView(Items[index]);
        UpdateLayout();
        DataGridRow row = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(index);
        row?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }

  }
}
