/*
 * Shows the result of a configured database query in a WPF DataGrid and runs the actions bound to
 * its keys, buttons and context menu. Construction runs Initialize, then LoadDefinition, which
 * reads the definition and column rows for ConfigPath, binds actions through BuildContextMenu,
 * composes the SQL in BuildSelectQuery, creates the grid columns and binds the grid to
 * Query.OleReader. Key, mouse, button and menu events set PendingAction, clear NeedsRefresh, run
 * the bound function and call RefreshGrid, which requeries only if that function set NeedsRefresh.
 * Selection changes rebuild each child view's query through BuildChildQuery, filling link
 * placeholders from the selected parent row. User filters and sort columns collect in ExtraClause,
 * UserFilters and SortClause, and ApplyFilters splices them onto the base query. RecordContext is
 * a project-wide alias for this same class.
 */
global using RecordContext = QueryView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using App.Records;
using Shared;

public sealed class QueryView
{
    /// <summary>
    /// Live query whose OleReader is the grid's ItemsSource; it is created at the end of
    /// LoadDefinition and stays null when the definition is not loaded or the two-argument
    /// constructor is used.
    /// </summary>
    public MyQuery Query;

    public Orientation2 Options;

    public EventForwardingDataGrid Grid;

    public QueryView ParentView;

    public QueryView Owner;

    public List<DialogField> Entries;

    public object FilterValue;

    public object SortValue;

    public object GroupValue;

    public object ExtraValue;

    public TextBox SearchBox;

    public RichTextBox SqlTextBox;

    public RichTextBox ResultTextBox;

    public RichTextBox NoteTextBox;

    public TextBox FilterBox1;

    public TextBox FilterBox2;

    public TextBox FilterBox3;

    public TextBox FilterBox4;

    public TextBox FilterBox5;

    public TextBox FilterBox6;

    public Button ActionButton;

    /// <summary>
    /// Cached row index written by GetSelectedIndex and reused by RefreshGrid to reselect the same
    /// row after a requery; -1 means no current item.
    /// </summary>
    public int SelectedRowIndex;

    public Window OwnerWindow;

    public Window ActiveWindow;

    public bool IsReadOnly;

    /// <summary>
    /// Set by OnColumnWidthChanged once any recorded column width has been copied into
    /// ColumnDefinitions.
    /// </summary>
    public bool ColumnWidthsChanged;

    /// <summary>
    /// Width changes are copied into ColumnDefinitions only while this is true; the width listeners
    /// are attached to every column regardless.
    /// </summary>
    public bool TrackColumnWidths;

    /// <summary>
    /// Cleared just before each bound action runs; the action must set it to true for the following
    /// RefreshGrid call to requery and rebind the grid.
    /// </summary>
    public bool NeedsRefresh;

    /// <summary>
    /// Index into Actions of the binding being examined by OnKeyDown and OnMouseDown, so it holds
    /// the firing binding's index while its function runs; RunButtonAction sets it to
    /// FindIndexByMode's result.
    /// </summary>
    public int ScanIndex;

    public List<ShortcutBinding> Actions;

    public string Subtitle;

    /// <summary>
    /// Row colouring callback looked up by name from the definition; it stays null when the
    /// definition names none, and OnRowLoaded then does nothing.
    /// </summary>
    private ColorFunc colorFunc;

    /// <summary>
    /// Created only when the definition's paging field parses to a positive number; its Start value
    /// is inserted right after the select head in BuildSelectQuery.
    /// </summary>
    public FileRecord PagingInfo;

    public List<ImageContainer> Images;

    /// <summary>
    /// Callback run after a selection change; it comes from the definition's field, or from a fixed
    /// default name when that field is blank.
    /// </summary>
    private SelectionChanged selectionChanged;

    private bool autoFilter;

    private TextBlock statusText;

    private Image applyIcon;

    private Image refreshIcon;

    public RecordNavigatorControl Template;

    /// <summary>
    /// Used only by LoadDefinition to look up a replacement for QueryCode.
    /// </summary>
    private readonly ReportBuilder reportBuilder = new ReportBuilder();

    private readonly CommonHelpers helpers = new CommonHelpers();

    /// <summary>
    /// Mode of the action about to run, read by the invoked functions through this view; custom
    /// keys leave the previous value in place.
    /// </summary>
    public EditMode PendingAction = EditMode.Browse;

    /// <summary>
    /// Views whose queries depend on this view's selected row; RefreshGrid and
    /// OnSelectedCellsChanged requery each of them through RefreshChild.
    /// </summary>
    public List<QueryView> ChildViews = new List<QueryView>();

    public List<QueryView> RelatedViews = new List<QueryView>();

    public List<IdentityHolder> Definitions = new List<IdentityHolder>();

    public List<string> Names = new List<string>();

    /// <summary>
    /// Extra condition passed to a constructor; it is added to the initial select and again to
    /// every query built by ApplyFilters.
    /// </summary>
    private string initialFilter = string.Empty;

    /// <summary>
    /// Taken from the shared value store when the object is built, so every constructor starts with
    /// the same shared connection.
    /// </summary>
    public MyConnect Connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598084335));

    public string KeyCommand = string.Empty;

    /// <summary>
    /// The filter arrays hold three slots each; ClearFilters empties the values, operators and
    /// texts but keeps labels, columns and sort directions.
    /// </summary>
    public string[] FilterValues = new string[] { string.Empty, string.Empty, string.Empty };

    public string[] FilterOperators = new string[] { string.Empty, string.Empty, string.Empty };

    public string[] FilterLabels = new string[] { string.Empty, string.Empty, string.Empty };

    public string[] FilterTexts = new string[] { string.Empty, string.Empty, string.Empty };

    /// <summary>
    /// Sort column names for the three slots, joined into SortClause by BuildSortClause together
    /// with FilterAscending.
    /// </summary>
    public string[] FilterColumns = new string[] { string.Empty, string.Empty, string.Empty };

    public bool[] FilterAscending = new bool[] { true, true, true };

    /// <summary>
    /// Parameters collected by AddFilterCondition, one per value-based condition, and handed to the
    /// query in ApplyFilters; a non-empty list also makes the apply icon visible.
    /// </summary>
    public List<QueryParameter> UserFilters = new List<QueryParameter>();

    /// <summary>
    /// One entry per loaded column row, including image columns, in the same order the grid columns
    /// are added; lookups index it by a column's DisplayIndex, so they line up only while display
    /// order equals insertion order.
    /// </summary>
    public List<ChoiceEntry> ColumnDefinitions = new List<ChoiceEntry>();

    public SolidColorBrush BlueBrush = new SolidColorBrush();

    public SolidColorBrush BlackBrush = new SolidColorBrush();

    public SolidColorBrush IndigoBrush = new SolidColorBrush();

    public string LastFilter = string.Empty;

    private string title = string.Empty;

    public string ConfigPath = string.Empty;

    private string queryName = string.Empty;

    public string QueryCode = string.Empty;

    public string ScratchText1 = string.Empty;

    public string ScratchText2 = string.Empty;

    public string ScratchText3 = string.Empty;

    public string ScratchText4 = string.Empty;

    public string ScratchText5 = string.Empty;

    public string ReplaceFrom = string.Empty;

    public string ReplaceTo = string.Empty;

    /// <summary>
    /// Action commands built from the configuration rows and the fixed menu entries, searched by
    /// the FindAction methods; BuildContextMenu clears it before refilling.
    /// </summary>
    private readonly List<ActionCommand> commands = new List<ActionCommand>();

    public int PreviousIndex = -1;

    private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

    /// <summary>
    /// Row index to reselect after a requery; -1 means none, and RefreshChild turns -1 into 0 and
    /// clamps values past the last row.
    /// </summary>
    private int restoreIndex = -1;

    /// <summary>
    /// Order text from the definition; SortClause, when set, takes its place in ApplyFilters and
    /// BuildChildQuery.
    /// </summary>
    public string OrderByClause = string.Empty;

    private string fullQuery = string.Empty;

    /// <summary>
    /// Condition placed first by BuildChildQuery and ApplyFilters; when it is non-empty,
    /// BuildChildQuery also opens the link conditions with a connector piece.
    /// </summary>
    private string linkFilter = string.Empty;

    private string fromClause = string.Empty;

    /// <summary>
    /// Static condition from the definition; BuildChildQuery uses it as scratch space while
    /// building the link condition and restores it before returning.
    /// </summary>
    private string whereClause = string.Empty;

    /// <summary>
    /// Link condition built by the last BuildChildQuery run, with parameter markers in place of the
    /// placeholders; ApplyFilters appends it again so filtering a child keeps its link to the
    /// parent row.
    /// </summary>
    private string linkClause = string.Empty;

    private string groupClause = string.Empty;

    /// <summary>
    /// Condition template with placeholders in angle brackets naming parent columns;
    /// BuildChildQuery replaces each one with a parameter taken from the parent's selected row.
    /// </summary>
    private string linkTemplate = string.Empty;

    /// <summary>
    /// Filter conditions joined by AddFilterCondition, each prefixed with its caller-supplied
    /// connector; AppendCondition and BuildChildQuery wrap the whole text as one condition.
    /// </summary>
    public string ExtraClause = string.Empty;

    /// <summary>
    /// Order text built by BuildSortClause; when non-empty it is used instead of OrderByClause.
    /// </summary>
    public string SortClause = string.Empty;

    /// <summary>
    /// The full constructors store the owner window and pass everything else to Initialize; this
    /// overload and the next pass no extra filter.
    /// </summary>
    public QueryView(BaseWindow owner, MyConnect connection, string name, string code, string configPath, RecordNavigatorControl navigator, bool useAutoFilter, List<ShortcutBinding> actions)
    {
        OwnerWindow = owner;
        Initialize(Connection, name, code, configPath, navigator, useAutoFilter, actions, string.Empty);
    }

    public QueryView(Window owner, MyConnect connection, string name, string code, string configPath, RecordNavigatorControl navigator, bool useAutoFilter, List<ShortcutBinding> actions)
    {
        OwnerWindow = owner;
        Initialize(Connection, name, code, configPath, navigator, useAutoFilter, actions, string.Empty);
    }

    public QueryView(Window owner, MyConnect connection, string name, string code, string configPath, RecordNavigatorControl navigator, bool useAutoFilter, List<ShortcutBinding> actions, string filter)
    {
        OwnerWindow = owner;
        Initialize(Connection, name, code, configPath, navigator, useAutoFilter, actions, filter);
    }

    /// <summary>
    /// Sets only the owner and title; no grid, navigator or query is attached, so members that
    /// touch Grid or Query would meet null.
    /// </summary>
    public QueryView(Window owner, string viewTitle)
    {
        OwnerWindow = owner;
        title = viewTitle;
    }

    /// <summary>
    /// Captures the navigator's grid, status text and icons before LoadDefinition runs, because
    /// LoadDefinition writes the status text and adds columns to that grid.
    /// </summary>
    private void Initialize(MyConnect connection, string name, string code, string configPath, RecordNavigatorControl navigator, bool useAutoFilter, List<ShortcutBinding> actions, string filter)
    {
        initialFilter = filter;
        Template = navigator;
        ConfigPath = configPath;
        queryName = name;
        QueryCode = code;
        Grid = navigator.RecordGrid;
        autoFilter = useAutoFilter;
        Actions = actions;
        statusText = navigator.StatusText;
        applyIcon = navigator.ApplyButton;
        refreshIcon = navigator.RefreshIcon;
        Images = ImageRegistry.GetImages();
        // Both icons start hidden; ApplyFilters shows the apply icon while user filters exist, and
        // BuildSortClause shows the refresh icon.
        applyIcon.Visibility = Visibility.Hidden;
        refreshIcon.Visibility = Visibility.Hidden;
        BlueBrush.Color = Color.FromRgb(0, 0, 255);
        IndigoBrush.Color = Color.FromRgb(63, 72, 204);
        BlackBrush.Color = Color.FromRgb(0, 0, 0);
        // Must run last, after the controls and the action list are in place, because it binds
        // actions to Actions and fills the grid.
        LoadDefinition();
    }

    /// <summary>
    /// A current item that is missing from Items (index -1) leaves the previous cached value in
    /// place; only a null current item resets it to -1.
    /// </summary>
    public int GetSelectedIndex()
    {
        if (Grid.CurrentItem != null)
        {
            int index = Grid.Items.IndexOf(Grid.CurrentItem);
            if (index != -1)
            {
                SelectedRowIndex = index;
            }
        }
        else
        {
            SelectedRowIndex = -1;
        }
        return SelectedRowIndex;
    }

    public int GetRowCount()
    {
        return Grid.Items.Count;
    }

    /// <summary>
    /// Reads only the first selected cell; content that is not a TextBlock, such as an image
    /// template cell, gives an empty string.
    /// </summary>
    public string GetSelectedCellText()
    {
        string text = string.Empty;
        IList<DataGridCellInfo> cells = Grid.SelectedCells;
        if (cells.Count > 0)
        {
            TextBlock block = cells[0].Column.GetCellContent(cells[0].Item) as TextBlock;
            if (block != null)
            {
                text = block.Text;
            }
        }
        return text;
    }

    internal void OnRowLoaded(DataGridRowEventArgs e)
    {
        colorFunc?.Invoke(this, e);
    }

    /// <summary>
    /// A key that GetKeyLabel maps to a non-empty label is handled first: the label goes to
    /// KeyCommand, a fixed predefined function runs, and the bindings are not scanned.
    /// </summary>
    internal void OnKeyDown(KeyEventArgs e)
    {
        string label = helpers.GetKeyLabel(e.Key);
        if (label != string.Empty)
        {
            KeyCommand = label;
            FunctionRegistry.FindPreDefinedFunc(StringTable.Get(-598018774))?.Invoke(this);
            e.Handled = true;
            return;
        }
        ScanIndex = 0;
        // Scans bindings in list order and acts on the first one bound to the pressed key; each
        // binding is tested first as a button binding, then as a command binding.
        foreach (ShortcutBinding binding in Actions)
        {
            // Button bindings run the PreDefinedFunc that BindAction or BindFunction stored in the
            // button's Tag.
            if (binding.TriggerKey == e.Key && binding.TriggerButton != null)
            {
                if (e.Key == Key.Insert)
                {
                    PendingAction = EditMode.Insert;
                }
                else if (e.Key == Key.Return)
                {
                    PendingAction = EditMode.Edit;
                }
                else if (e.Key == Key.Delete)
                {
                    PendingAction = EditMode.Delete;
                }
                else if (e.Key == Key.F3)
                {
                    // When read-only, F3 does not set Search, and the check below then stops the
                    // scan.
                    if (!IsReadOnly)
                    {
                        PendingAction = EditMode.Search;
                    }
                }
                else if (e.Key == Key.F9)
                {
                    PendingAction = EditMode.Print;
                }
                else if (e.Key == Key.Escape)
                {
                    PendingAction = EditMode.Close;
                }
                else
                {
                    PendingAction = EditMode.Custom;
                }
                IList<DataGridCellInfo> selectedCells = Grid.SelectedCells;
                if (selectedCells.Count > 0)
                {
                    restoreIndex = Grid.Items.IndexOf(Grid.CurrentItem);
                }
                // Edit and Delete need a selected row. Worked cases: Delete with no selection
                // gives runs false and isCustom false, so the scan stops; F3 while read-only also
                // stops; an unlisted bound key such as F5 is custom and runs the binding's Command
                // instead of the button Tag.
                bool needsRow = e.Key == Key.Return || e.Key == Key.Delete;
                bool runs = (needsRow && selectedCells.Count > 0)
                    || e.Key == Key.Insert
                    || (e.Key == Key.F3 && !IsReadOnly)
                    || e.Key == Key.F9
                    || e.Key == Key.Escape;
                bool isCustom = !runs && !needsRow && e.Key != Key.F3;
                if (!runs && !isCustom)
                {
                    // Leaves the loop, so later bindings for the same key are never tried and
                    // nothing runs.
                    break;
                }
                NeedsRefresh = false;
                if (isCustom)
                {
                    ActiveWindow = OwnerWindow;
                    // Custom keys run the binding's Command, which BindAction fills only for rows
                    // whose code matches the binding label; a binding without one does nothing
                    // here.
                    binding.Command?.Execute?.Invoke(this);
                }
                else
                {
                    ((PreDefinedFunc)binding.TriggerButton.Tag)?.Invoke(this);
                }
                RefreshGrid();
                return;
            }
            // Bindings with no button but a command run whenever their key matches, with no check
            // for a selected row.
            if (binding.TriggerKey == e.Key && binding.Command != null && binding.Command.Execute != null)
            {
                NeedsRefresh = false;
                if (e.Key == Key.Insert)
                {
                    PendingAction = EditMode.Insert;
                }
                else if (e.Key == Key.Return)
                {
                    PendingAction = EditMode.Edit;
                }
                else if (e.Key == Key.Delete)
                {
                    PendingAction = EditMode.Delete;
                }
                else if (e.Key == Key.F3)
                {
                    if (!IsReadOnly)
                    {
                        PendingAction = EditMode.Search;
                    }
                }
                else if (e.Key == Key.F9)
                {
                    PendingAction = EditMode.Print;
                }
                else if (e.Key == Key.Escape)
                {
                    PendingAction = EditMode.Close;
                }
                ActiveWindow = OwnerWindow;
                binding.Command.Execute.Invoke(this);
                RefreshGrid();
                return;
            }
            // F11 copies the selected row's value in the selected column as text; the check sits
            // inside the scan, so it is reached only when Actions holds a binding that did not
            // match earlier.
            if (e.Key == Key.F11)
            {
                Clipboard.SetText(GetSelectedValue(GetSelectedColumnName()), TextDataFormat.Text);
            }
            ScanIndex++;
        }
    }

    /// <summary>
    /// A mouse press acts like Return: the first binding bound to Return runs its button function
    /// or command, and only when a cell is selected.
    /// </summary>
    internal void OnMouseDown(MouseButtonEventArgs e)
    {
        ScanIndex = 0;
        foreach (ShortcutBinding binding in Actions)
        {
            if (binding.TriggerKey == Key.Return && binding.TriggerButton != null)
            {
                if (Grid.SelectedCells.Count <= 0)
                {
                    break;
                }
                restoreIndex = Grid.Items.IndexOf(Grid.CurrentItem);
                PendingAction = EditMode.Edit;
                NeedsRefresh = false;
                ((PreDefinedFunc)binding.TriggerButton.Tag)?.Invoke(this);
                RefreshGrid();
                return;
            }
            if (binding.TriggerKey == Key.Return && binding.Command != null && binding.Command.Execute != null)
            {
                if (Grid.SelectedCells.Count <= 0)
                {
                    break;
                }
                restoreIndex = Grid.Items.IndexOf(Grid.CurrentItem);
                PendingAction = EditMode.Edit;
                NeedsRefresh = false;
                ActiveWindow = OwnerWindow;
                binding.Command.Execute.Invoke(this);
                RefreshGrid();
                return;
            }
            ScanIndex++;
        }
    }

    /// <summary>
    /// Maps the first selected cell's display position into ColumnDefinitions; with no selection it
    /// returns an empty string.
    /// </summary>
    public string GetSelectedColumnName()
    {
        string name = string.Empty;
        IList<DataGridCellInfo> cells = Grid.SelectedCells;
        if (cells.Count > 0)
        {
            name = ColumnDefinitions[cells[0].Column.DisplayIndex].ColumnName;
        }
        return name;
    }

    public string GetSelectedColumnCaption()
    {
        string caption = string.Empty;
        IList<DataGridCellInfo> cells = Grid.SelectedCells;
        if (cells.Count > 0)
        {
            caption = ColumnDefinitions[cells[0].Column.DisplayIndex].Caption;
        }
        return caption;
    }

    public string GetTitle()
    {
        return title;
    }

    /// <summary>
    /// Also records the current row in restoreIndex; the grid items are the records produced by the
    /// query reader, so they are cast to IDataRecord.
    /// </summary>
    public IDataRecord GetSelectedRecord()
    {
        IDataRecord record = null;
        IList<DataGridCellInfo> cells = Grid.SelectedCells;
        if (cells.Count > 0)
        {
            restoreIndex = Grid.Items.IndexOf(Grid.CurrentItem);
            record = (IDataRecord)cells[0].Item;
        }
        return record;
    }

    /// <summary>
    /// Any exception while looking up or reading the column gives an empty string, so an unknown
    /// column name looks the same as a null value.
    /// </summary>
    public string GetSelectedValue(string column)
    {
        string value = string.Empty;
        try
        {
            IList<DataGridCellInfo> cells = Grid.SelectedCells;
            if (cells.Count > 0)
            {
                IDataRecord record = (IDataRecord)cells[0].Item;
                int ordinal = record.GetOrdinal(column);
                value = ReadColumnValue(record, ordinal);
            }
        }
        catch (Exception)
        {
        }
        return value;
    }

    /// <summary>
    /// Row numbers follow Grid.Items order; a row outside the range gives an empty string.
    /// </summary>
    public string GetValueAt(int row, string column)
    {
        string value = string.Empty;
        try
        {
            if (Grid.Items.Count > 0 && row >= 0 && row < Grid.Items.Count)
            {
                IDataRecord record = (IDataRecord)Grid.Items[row];
                int ordinal = record.GetOrdinal(column);
                value = ReadColumnValue(record, ordinal);
            }
        }
        catch (Exception)
        {
        }
        return value;
    }

    public string GetRecordValue(IDataRecord record, string column)
    {
        string value = string.Empty;
        try
        {
            if (record != null)
            {
                int ordinal = record.GetOrdinal(column);
                value = ReadColumnValue(record, ordinal);
            }
        }
        catch (Exception)
        {
        }
        return value;
    }

    /// <summary>
    /// Chooses a reader by the provider's type name, checked against groups of table entries: text
    /// types are read as strings, two numeric groups read as decimal or double and print with the
    /// invariant culture, three integer sizes print with the current culture, booleans print in
    /// lower case, and dates go through helpers.FormatDate. Null, an unmatched type or a read error
    /// gives an empty string. Example: a decimal 1234.5 becomes "1234.5" whatever the user's
    /// culture, and true becomes "true".
    /// </summary>
    public string ReadColumnValue(IDataRecord record, int ordinal)
    {
        try
        {
            if (record.IsDBNull(ordinal))
            {
                return string.Empty;
            }
            string typeName = record.GetDataTypeName(ordinal);
            if (typeName == StringTable.Get(-598019164) || typeName == StringTable.Get(-598080394) || typeName == StringTable.Get(-598080484) || typeName == StringTable.Get(-598080479) || typeName == StringTable.Get(-598080461) || typeName == StringTable.Get(-598080318) || typeName == StringTable.Get(-598019509) || typeName == StringTable.Get(-598019499))
            {
                return record.GetString(ordinal);
            }
            if (typeName == StringTable.Get(-598080300) || typeName == StringTable.Get(-598080261) || typeName == StringTable.Get(-598080373))
            {
                return record.GetDecimal(ordinal).ToString(CultureInfo.InvariantCulture);
            }
            if (typeName == StringTable.Get(-598080690) || typeName == StringTable.Get(-598080674) || typeName == StringTable.Get(-598080671) || typeName == StringTable.Get(-598080656) || typeName == StringTable.Get(-598080765) || typeName == StringTable.Get(-598080750))
            {
                return record.GetDouble(ordinal).ToString(CultureInfo.InvariantCulture);
            }
            if (typeName == StringTable.Get(-598080354))
            {
                return record.GetInt16(ordinal).ToString();
            }
            if (typeName == StringTable.Get(-598080338))
            {
                return record.GetInt32(ordinal).ToString();
            }
            if (typeName == StringTable.Get(-598080322))
            {
                return record.GetInt64(ordinal).ToString();
            }
            if (typeName == StringTable.Get(-598080734))
            {
                return record.GetBoolean(ordinal).ToString().ToLower();
            }
            if (typeName == StringTable.Get(-598080575) || typeName == StringTable.Get(-598080553) || typeName == StringTable.Get(-598080514) || typeName == StringTable.Get(-598080638) || typeName == StringTable.Get(-598080618))
            {
                return helpers.FormatDate(record.GetDateTime(ordinal));
            }
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns the type of the first matching definition, or an empty string for an unknown column.
    /// </summary>
    public string GetColumnType(string column)
    {
        string dataType = string.Empty;
        foreach (ChoiceEntry entry in ColumnDefinitions)
        {
            if (entry.ColumnName == column)
            {
                dataType = entry.DataType;
                break;
            }
        }
        return dataType;
    }

    /// <summary>
    /// A name that is not found also yields 0, the same result as a match on the first entry.
    /// </summary>
    public int FindColumnIndex(string column)
    {
        int found = 0;
        int index = 0;
        foreach (ChoiceEntry entry in ColumnDefinitions)
        {
            if (entry.ColumnName == column)
            {
                found = index;
                break;
            }
            index++;
        }
        return found;
    }

    public void SetParent(QueryView parent)
    {
        ParentView = parent;
    }

    /// <summary>
    /// Replaces the whole child list and selects the first row when the grid has any items.
    /// </summary>
    public void SetChildViews(List<QueryView> children)
    {
        ChildViews = children;
        if (Grid.Items.Count > 0)
        {
            Grid.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Returns the first match; entries added without a Name, as the fallback-icon rows in
    /// BuildContextMenu are, are never found by name.
    /// </summary>
    public PreDefinedFunc FindActionByName(string name)
    {
        foreach (ActionCommand command in commands)
        {
            if (command.Name == name)
            {
                return command.Execute;
            }
        }
        return null;
    }

    public PreDefinedFunc FindActionByCaption(string caption)
    {
        foreach (ActionCommand command in commands)
        {
            if (command.Caption == caption)
            {
                return command.Execute;
            }
        }
        return null;
    }

    public PreDefinedFunc FindSecondaryAction(string caption)
    {
        foreach (ActionCommand command in commands)
        {
            if (command.Caption == caption)
            {
                return command.SecondaryExecute;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the grid's context menu and the command list from the action rows stored for
    /// ConfigPath, then appends the fixed menu entries. A row's numeric code also decides its menu
    /// level and whether it is shown; matching rows are bound to Actions through BindAction.
    /// </summary>
    private void BuildContextMenu(MyQuery definition)
    {
        MyQuery actionsQuery;
        MenuItem item;
        string imagePath = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598064550));
        int level;
        Image icon = null;
        List<QueryParameter> parameters = new List<QueryParameter>();
        QueryParameter pathParameter = new QueryParameter();
        pathParameter.Name = StringTable.Get(-598059493);
        pathParameter.Value = ConfigPath;
        parameters.Add(pathParameter);
        string iconFile;
        Grid.ContextMenu = new ContextMenu();
        // The query's Status is tested before each read and Skip advances it, so the loop runs
        // once per returned row.
        actionsQuery = Connection.AddQuery(StringTable.Get(-598019460), parameters, true);
        if (actionsQuery.Status)
        {
            commands.Clear();
            while (actionsQuery.Status)
            {
                // The level is parsed from the same field that later supplies the action code;
                // text that does not parse gives level 0, which no branch below allows.
                int.TryParse(actionsQuery.FieldGet(StringTable.Get(-598059498)), out level);
                // Levels 1 to 3 and 4 test characters 0, 1, 2 and 4 of QueryCode against 'I' and
                // need at least five characters; levels 5 and 6 always pass; level 7 and up need
                // an 'I' in the first character. Example: with QueryCode "IXIXI", levels 1, 3 and
                // 4 pass and level 2 does not.
                bool allowed = (QueryCode.Length >= 5 && level == 1 && QueryCode[0] == 'I')
                    || (QueryCode.Length >= 5 && level == 2 && QueryCode[1] == 'I')
                    || (QueryCode.Length >= 5 && level == 3 && QueryCode[2] == 'I')
                    || (QueryCode.Length >= 5 && level == 4 && QueryCode[4] == 'I')
                    || level == 5
                    || level == 6
                    || (level >= 7 && QueryCode[0] == 'I');
                if (allowed)
                {
                    string code = actionsQuery.FieldGet(StringTable.Get(-598059498));
                    string function = actionsQuery.FieldGet(StringTable.Get(-598059483));
                    string caption = actionsQuery.FieldGet(StringTable.Get(-598059472));
                    if (code == StringTable.Get(-598196612))
                    {
                        BindAction(actionsQuery, StringTable.Get(-598196612), OnInsertClick, EditMode.Insert);
                    }
                    if (code == StringTable.Get(-598083527))
                    {
                        BindAction(actionsQuery, StringTable.Get(-598083527), OnEditClick, EditMode.Edit);
                    }
                    if (code == StringTable.Get(-598083697))
                    {
                        BindAction(actionsQuery, StringTable.Get(-598083697), OnDeleteClick, EditMode.Delete);
                    }
                    if (code == StringTable.Get(-598083687))
                    {
                        BindAction(actionsQuery, StringTable.Get(-598083687), OnPrintClick, EditMode.Print);
                    }
                    // Custom actions use the level padded to three digits as the expected code,
                    // and BindAction compares it with the raw field text. Example: field text
                    // "012" gives level 12 and expected code "012", so it binds; field text "12"
                    // also gives "012" and does not bind.
                    if (level >= 7 && level <= 999)
                    {
                        BindAction(actionsQuery, level.ToString().PadLeft(3, '0'), null, EditMode.Custom);
                    }
                    // When the icon file exists, the command keeps the code as its Name and the
                    // loaded image; otherwise the image comes from a formatted absolute URI, and
                    // the command is stored without Name or icon and with localized text.
                    iconFile = imagePath + actionsQuery.FieldGet(StringTable.Get(-598059313));
                    if (File.Exists(iconFile))
                    {
                        icon = new Image { Source = new BitmapImage(new Uri(iconFile)) };
                        commands.Add(new ActionCommand { Name = code, Caption = function, Text = function, Icon = icon, Execute = FunctionRegistry.FindPreDefinedFunc(function), Mode = GetModeForCode(code) });
                    }
                    else
                    {
                        icon = new Image { Source = new BitmapImage(new Uri(string.Format(StringTable.Get(-598019521), actionsQuery.FieldGet(StringTable.Get(-598059313)).Trim()), UriKind.Absolute)) };
                        commands.Add(new ActionCommand { Caption = function, Text = strings.Localize(function), Icon = null, Execute = FunctionRegistry.FindPreDefinedFunc(function), Mode = GetModeForCode(code) });
                    }
                    // The menu item carries its own ActionCommand copy, with Mode taken from
                    // GetModeForCode, and OnMenuItemClick runs it from the Tag.
                    item = new MenuItem
                    {
                        Header = strings.Localize(caption),
                        Icon = icon,
                        Tag = new ActionCommand { Name = code, Caption = function, Text = function, Icon = icon, Execute = FunctionRegistry.FindPreDefinedFunc(function), Mode = GetModeForCode(code) }
                    };
                    item.Click += OnMenuItemClick;
                    Grid.ContextMenu.Items.Add(item);
                }
                actionsQuery.Skip();
            }
        }
        // The colour callback is looked up only when the definition's field is non-empty, so
        // colorFunc otherwise stays as it was.
        if (definition.FieldGet(StringTable.Get(-598059005)) != string.Empty)
        {
            colorFunc = FunctionRegistry.FindColorFunc(definition.FieldGet(StringTable.Get(-598059005)));
        }
        // The definition's two flag fields are compared in lower case with the same table entry; a
        // match binds the search or close handler to the action labelled for it.
        if (definition.FieldGet(StringTable.Get(-598058939)).ToLower() == StringTable.Get(-598080716))
        {
            BindFunction(StringTable.Get(-598018774), StringTable.Get(-598083533), OnSearchClick, EditMode.Search);
        }
        if (definition.FieldGet(StringTable.Get(-598058928)).ToLower() == StringTable.Get(-598080716))
        {
            BindFunction(StringTable.Get(-598018621), StringTable.Get(-598083379), OnCloseClick, EditMode.Close);
        }
        // The fixed entries follow the configured ones: one item, then a command with no caption
        // or function, then a submenu of six items, then a final item.
        Grid.ContextMenu.Items.Add(CreateMenuItem(StringTable.Get(-598083533), StringTable.Get(-598018774), strings.Localize(StringTable.Get(-598019372)), imagePath, StringTable.Get(-598019359)));
        commands.Add(new ActionCommand { Name = StringTable.Get(-598093409), Caption = string.Empty, Text = string.Empty, Icon = null, Execute = null });
        item = new MenuItem { Header = strings.Localize(StringTable.Get(-598019341)) };
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103440), StringTable.Get(-598018728), strings.Localize(StringTable.Get(-598019455)), imagePath, StringTable.Get(-598019428)));
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103495), StringTable.Get(-598018709), strings.Localize(StringTable.Get(-598019424)), imagePath, StringTable.Get(-598019395)));
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103396), StringTable.Get(-598018696), strings.Localize(StringTable.Get(-598086726)), imagePath, StringTable.Get(-598019761)));
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103702), StringTable.Get(-598018805), strings.Localize(StringTable.Get(-598019757)), imagePath, StringTable.Get(-598019743)));
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103944), StringTable.Get(-598018787), strings.Localize(StringTable.Get(-598019229)), imagePath, StringTable.Get(-598019723)));
        item.Items.Add(CreateMenuItem(StringTable.Get(-598103862), StringTable.Get(-598018757), strings.Localize(StringTable.Get(-598019833)), imagePath, StringTable.Get(-598019824)));
        Grid.ContextMenu.Items.Add(item);
        Grid.ContextMenu.Items.Add(CreateMenuItem(StringTable.Get(-598083379), StringTable.Get(-598018621), strings.Localize(StringTable.Get(-598019779)), imagePath, StringTable.Get(-598019786)));
        // Freed after the fixed items are added, whether or not any action rows were returned.
        actionsQuery.FreeQuery();
    }

    /// <summary>
    /// Maps the four bound codes and the search code to their modes; any other code, including the
    /// numeric custom codes, yields Close.
    /// </summary>
    private EditMode GetModeForCode(string code)
    {
        if (code == StringTable.Get(-598196612))
        {
            return EditMode.Insert;
        }
        if (code == StringTable.Get(-598083527))
        {
            return EditMode.Edit;
        }
        if (code == StringTable.Get(-598083697))
        {
            return EditMode.Delete;
        }
        if (code == StringTable.Get(-598083687))
        {
            return EditMode.Print;
        }
        if (code == StringTable.Get(-598083533))
        {
            return EditMode.Search;
        }
        return EditMode.Close;
    }

    /// <summary>
    /// Finds the binding whose Label equals the row's code and gives it a Command built from the
    /// row's function and caption. For a non-custom mode with a button, the function also goes into
    /// the button's Tag and the supplied click handler is attached; custom bindings with a button
    /// get OnCustomButtonClick. Nothing changes when the code differs from expectedCode or no label
    /// matches.
    /// </summary>
    private void BindAction(MyQuery row, string expectedCode, RoutedEventHandler handler, EditMode mode)
    {
        string code = row.FieldGet(StringTable.Get(-598059498));
        int index = FindActionByLabel(code);
        if (mode != EditMode.Custom)
        {
            if (code == expectedCode && index >= 0 && Actions[index].TriggerButton != null)
            {
                Actions[index].TriggerButton.Click += handler;
                Actions[index].Command = new ActionCommand();
                Actions[index].Command.Execute = FunctionRegistry.FindPreDefinedFunc(row.FieldGet(StringTable.Get(-598059483)));
                Actions[index].Command.Mode = mode;
                Actions[index].Command.Caption = strings.Localize(row.FieldGet(StringTable.Get(-598059472)));
                Actions[index].TriggerButton.Tag = FunctionRegistry.FindPreDefinedFunc(row.FieldGet(StringTable.Get(-598059483)));
                return;
            }
            if (code == expectedCode && index >= 0)
            {
                Actions[index].Command = new ActionCommand();
                Actions[index].Command.Execute = FunctionRegistry.FindPreDefinedFunc(row.FieldGet(StringTable.Get(-598059483)));
                Actions[index].Command.Mode = mode;
                Actions[index].Command.Caption = strings.Localize(row.FieldGet(StringTable.Get(-598059472)));
            }
        }
        else if (code == expectedCode && index >= 0)
        {
            if (Actions[index].TriggerButton != null)
            {
                Actions[index].TriggerButton.Click += OnCustomButtonClick;
            }
            Actions[index].Command = new ActionCommand();
            Actions[index].Command.Execute = FunctionRegistry.FindPreDefinedFunc(row.FieldGet(StringTable.Get(-598059483)));
            Actions[index].Command.Mode = mode;
            Actions[index].Command.Caption = strings.Localize(row.FieldGet(StringTable.Get(-598059472)));
        }
    }

    /// <summary>
    /// Runs the Command of every binding tied to the clicked button; unlike the other handlers, it
    /// neither sets PendingAction nor calls RefreshGrid.
    /// </summary>
    private void OnCustomButtonClick(object sender, RoutedEventArgs e)
    {
        Button button = (Button)sender;
        foreach (ShortcutBinding binding in Actions)
        {
            if (binding.TriggerButton == button)
            {
                binding.Command.Execute?.Invoke(this);
            }
        }
    }

    /// <summary>
    /// Binds a fixed function to the binding with the given label; the caption stays the raw
    /// function name, not localized text.
    /// </summary>
    private void BindFunction(string function, string label, RoutedEventHandler handler, EditMode mode)
    {
        int index = FindActionByLabel(label);
        if (index >= 0)
        {
            if (Actions[index].TriggerButton != null)
            {
                Actions[index].TriggerButton.Click += handler;
                Actions[index].TriggerButton.Tag = FunctionRegistry.FindPreDefinedFunc(function);
            }
            Actions[index].Command = new ActionCommand();
            Actions[index].Command.Execute = FunctionRegistry.FindPreDefinedFunc(function);
            Actions[index].Command.Mode = mode;
            Actions[index].Command.Caption = function;
        }
    }

    /// <summary>
    /// Finds the first binding whose Command has this mode. If that binding is keyed to Return or
    /// Delete, the function runs only with a selected row; otherwise it runs at once. The function
    /// invoked is always the clicked button's Tag. When no binding has the mode, ScanIndex is -1
    /// and nothing runs.
    /// </summary>
    private void RunButtonAction(object sender, RoutedEventArgs e, EditMode mode)
    {
        Button button = (Button)sender;
        ScanIndex = FindIndexByMode(mode);
        if (ScanIndex >= 0 && ScanIndex < Actions.Count)
        {
            if (Actions[ScanIndex].TriggerKey == Key.Return || Actions[ScanIndex].TriggerKey == Key.Delete)
            {
                if (Grid.SelectedCells.Count > 0)
                {
                    restoreIndex = Grid.Items.IndexOf(Grid.CurrentItem);
                    NeedsRefresh = false;
                    ((PreDefinedFunc)button.Tag)?.Invoke(this);
                    RefreshGrid();
                }
            }
            else
            {
                NeedsRefresh = false;
                ActiveWindow = OwnerWindow;
                ((PreDefinedFunc)button.Tag)?.Invoke(this);
                RefreshGrid();
            }
        }
    }

    private void OnInsertClick(object sender, RoutedEventArgs e)
    {
        PendingAction = EditMode.Insert;
        RunButtonAction(sender, e, PendingAction);
    }

    private void OnEditClick(object sender, RoutedEventArgs e)
    {
        PendingAction = EditMode.Edit;
        RunButtonAction(sender, e, PendingAction);
    }

    private void OnDeleteClick(object sender, RoutedEventArgs e)
    {
        PendingAction = EditMode.Delete;
        RunButtonAction(sender, e, PendingAction);
    }

    private void OnPrintClick(object sender, RoutedEventArgs e)
    {
        PendingAction = EditMode.Print;
        RunButtonAction(sender, e, PendingAction);
    }

    /// <summary>
    /// Runs the fixed function directly, without setting PendingAction or refreshing the grid.
    /// </summary>
    private void OnSearchClick(object sender, RoutedEventArgs e)
    {
        FunctionRegistry.FindPreDefinedFunc(StringTable.Get(-598018774))?.Invoke(this);
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        OwnerWindow.Close();
    }

    /// <summary>
    /// Requeries only when the last action set NeedsRefresh. It restores the cached row when that
    /// row is still in range, otherwise selects row 0. Example: SelectedRowIndex 7 with 5 rows
    /// after the requery selects row 0. Children are refreshed only when the grid has rows.
    /// </summary>
    public void RefreshGrid()
    {
        try
        {
            if (NeedsRefresh)
            {
                Query.Refresh(false);
                Grid.ItemsSource = (IEnumerable)Query.OleReader;
                if (Grid.Items != null && Grid.Items.Count > 0)
                {
                    // The cast throws when the first item is not an IDataRecord, which skips the
                    // rest of the block through the catch.
                    _ = (IDataRecord)Grid.Items[0];
                    if (Grid.Items.Count > 0)
                    {
                        if (SelectedRowIndex < Grid.Items.Count && SelectedRowIndex >= 0)
                        {
                            Grid.SelectedIndex = SelectedRowIndex;
                            Grid.ScrollIntoView((IDataRecord)Grid.Items[SelectedRowIndex]);
                        }
                        else
                        {
                            Grid.SelectedIndex = 0;
                            Grid.ScrollIntoView((IDataRecord)Grid.Items[0]);
                        }
                    }
                    if (ChildViews.Count > 0)
                    {
                        foreach (QueryView child in ChildViews)
                        {
                            RefreshChild(this, child);
                        }
                    }
                }
                // Cleared only after a full pass; an exception leaves it set, and the empty catch
                // hides the failure.
                NeedsRefresh = false;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns the first binding whose Label matches, or -1.
    /// </summary>
    private int FindActionByLabel(string label)
    {
        int index = 0;
        foreach (ShortcutBinding binding in Actions)
        {
            if (binding.Label == label)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Bindings without a Command are skipped; returns -1 when no Command has the mode.
    /// </summary>
    public int FindIndexByMode(EditMode mode)
    {
        int index = 0;
        foreach (ShortcutBinding binding in Actions)
        {
            if (binding.Command != null && binding.Command.Mode == mode)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Uses the icon file from the image folder when it exists, else a formatted absolute URI built
    /// from the file name. The command list gets one copy with the icon and the menu Tag gets
    /// another without it; neither sets Mode, so it keeps EditMode's default value, which
    /// OnMenuItemClick copies into PendingAction.
    /// </summary>
    private MenuItem CreateMenuItem(string name, string function, string header, string imagePath, string iconFile)
    {
        MenuItem item = new MenuItem();
        string path = imagePath + iconFile;
        Uri source = File.Exists(path)
            ? new Uri(path)
            : new Uri(string.Format(StringTable.Get(-598019521), iconFile), UriKind.Absolute);
        Image image = new Image { Source = new BitmapImage(source) };
        commands.Add(new ActionCommand { Name = name, Caption = function, Text = function, Icon = image, Execute = FunctionRegistry.FindPreDefinedFunc(function) });
        item.Icon = image;
        item.Header = header;
        item.Tag = new ActionCommand { Name = name, Caption = function, Text = function, Icon = null, Execute = FunctionRegistry.FindPreDefinedFunc(function) };
        item.Click += OnMenuItemClick;
        return item;
    }

    /// <summary>
    /// Runs the Tag's function with the same steps as a key action: set the mode, clear
    /// NeedsRefresh, set the active window, invoke, then refresh; a null command or function is
    /// ignored.
    /// </summary>
    private void OnMenuItemClick(object sender, RoutedEventArgs e)
    {
        ActionCommand command = (ActionCommand)((MenuItem)sender).Tag;
        if (command != null && command.Execute != null)
        {
            PendingAction = command.Mode;
            NeedsRefresh = false;
            ActiveWindow = OwnerWindow;
            command.Execute.Invoke(this);
            RefreshGrid();
        }
    }

    /// <summary>
    /// Builds the first select text from the column rows and the definition, stores it in fullQuery
    /// and returns the number of column rows read, skipped ones included. The column cursor is left
    /// at its end, so callers must requery before reading the rows again.
    /// </summary>
    private int BuildSelectQuery(MyConnect connection, MyQuery definition, MyQuery columns, out string query, bool addKeyFilter, string filter)
    {
        int count = 0;
        string keyFilter = string.Empty;
        query = StringTable.Get(-598019624);
        // With paging, the Start value goes between two table pieces right after the select head.
        if (PagingInfo != null && PagingInfo.Start > 0)
        {
            query = query + StringTable.Get(-598019626) + PagingInfo.Start.ToString() + StringTable.Get(-598193052);
        }
        while (columns.Status)
        {
            // Rows whose expression starts with '*' are left out of the list but still counted; an
            // empty expression or data-type field would make the [0] index throw.
            if (columns.FieldGet(StringTable.Get(-598059194))[0] != '*')
            {
                string field = columns.FieldGet(StringTable.Get(-598059194)).Trim();
                if (field != StringTable.Get(-598019613))
                {
                    char first = field.Substring(0, 1)[0];
                    // Expressions starting with an uppercase ASCII letter are wrapped through a
                    // format that uses the connection's separator for its current database
                    // setting.
                    if (first >= 'A' && first <= 'Z')
                    {
                        field = string.Format(StringTable.Get(-598019600), connection.Separator[connection.DATABASE], field);
                    }
                }
                query = query + field;
                if (field == StringTable.Get(-598019613))
                {
                    query = query + StringTable.Get(-598193052);
                }
                else
                {
                    query = query + StringTable.Get(-598178689);
                }
                // With addKeyFilter set, only the first column whose data type starts with 'C'
                // becomes the key condition, because keyFilter is filled only while empty.
                if (columns.FieldGet(StringTable.Get(-598058820))[0] == 'C' && addKeyFilter && keyFilter == string.Empty)
                {
                    keyFilter = keyFilter + field + StringTable.Get(-598019712);
                }
            }
            count++;
            columns.Skip();
        }
        // Dropping one character removes the separator after the last field, then the text that
        // LoadDefinition keeps in fromClause follows a joining piece.
        query = query.Substring(0, query.Length - 1) + StringTable.Get(-598019682) + definition.FieldGet(StringTable.Get(-598058676)).Trim();
        // The static condition, the caller's filter and the key condition share one lead-in; the
        // filter is joined with the connector piece only when the static condition is non-empty.
        if (definition.FieldGet(StringTable.Get(-598058665)).Length > 0 || filter != string.Empty)
        {
            query = query + StringTable.Get(-598115099) + definition.FieldGet(StringTable.Get(-598058665)).Trim();
            if (filter != string.Empty)
            {
                if (definition.FieldGet(StringTable.Get(-598058665)).Trim().Length > 0)
                {
                    query = query + StringTable.Get(-598019667);
                }
                else
                {
                    query = query + StringTable.Get(-598193052);
                }
                query = query + filter.Trim();
            }
            if (addKeyFilter)
            {
                query = query + StringTable.Get(-598019667) + keyFilter;
            }
        }
        else if (addKeyFilter)
        {
            query = query + StringTable.Get(-598115099) + keyFilter;
        }
        // Group's result is appended only while paging is active and a Group callback is set.
        if (PagingInfo != null && PagingInfo.Group != null && PagingInfo.Start > 0)
        {
            query = query + PagingInfo.Group.Invoke(this);
        }
        if (definition.FieldGet(StringTable.Get(-598058952)).Trim().Length > 0)
        {
            query = query + StringTable.Get(-598019655) + definition.FieldGet(StringTable.Get(-598058952)).Trim();
        }
        if (definition.FieldGet(StringTable.Get(-598058331)).Trim().Length > 0)
        {
            query = query + StringTable.Get(-598020024) + definition.FieldGet(StringTable.Get(-598058331));
        }
        fullQuery = query;
        return count;
    }

    /// <summary>
    /// Looks for the name plus a fixed suffix in the shared image folder; a missing file or any
    /// error gives null.
    /// </summary>
    public Image LoadImage(string name)
    {
        Image image;
        try
        {
            string path = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598064550)) + name + StringTable.Get(-598020005);
            if (File.Exists(path))
            {
                image = new Image { Source = new BitmapImage(new Uri(path)) };
            }
            else
            {
                image = null;
            }
        }
        catch
        {
            image = null;
        }
        return image;
    }

    /// <summary>
    /// Loads the definition and column rows for ConfigPath, builds the menu, the grid columns and
    /// the first query, then binds the grid. Any exception is logged with its message only, and
    /// whatever was set up before it remains.
    /// </summary>
    private void LoadDefinition()
    {
        try
        {
            string foundCode;
            if (reportBuilder.TryFindField(Connection, ConfigPath, queryName, out foundCode))
            {
                QueryCode = foundCode;
            }
            // The fifth character of QueryCode must match a table entry or nothing is loaded and
            // Query stays null; a QueryCode shorter than five characters makes Substring throw,
            // and that is logged.
            if (QueryCode.Substring(4, 1) != StringTable.Get(-598180542))
            {
                return;
            }
            int fontSize;
            // A shared font-size value that does not parse leaves fontSize at 0.
            int.TryParse((string)CommonHelpers.GetSharedValue(StringTable.Get(-598084320)), out fontSize);
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter pathParameter = new QueryParameter();
            pathParameter.Name = StringTable.Get(-598058242);
            pathParameter.Value = ConfigPath;
            parameters.Add(pathParameter);
            MyQuery definition = Connection.AddQuery(StringTable.Get(-598020012), parameters, true);
            if (definition.Status)
            {
                parameters.Clear();
                QueryParameter columnParameter = new QueryParameter();
                columnParameter.Name = StringTable.Get(-598058872);
                columnParameter.Value = ConfigPath;
                parameters.Add(columnParameter);
                string columnSql = StringTable.Get(-598020091);
                MyQuery columns = Connection.AddQuery(columnSql, parameters, true);
                if (columns.Status)
                {
                    BuildContextMenu(definition);
                    if (helpers.ParseIntOrZero(definition.FieldGet(StringTable.Get(-598058551))) > 0)
                    {
                        PagingInfo = new FileRecord();
                        PagingInfo.Start = helpers.ParseIntOrZero(definition.FieldGet(StringTable.Get(-598058551)));
                    }
                    title = definition.FieldGet(StringTable.Get(-598058341));
                    Subtitle = definition.FieldGet(StringTable.Get(-598058346));
                    statusText.Text = title;
                    string selectSql;
                    BuildSelectQuery(Connection, definition, columns, out selectSql, autoFilter, initialFilter);
                    columns.FreeQuery();
                    // Runs the column query again because BuildSelectQuery advanced the first
                    // cursor to its end.
                    columns = Connection.AddQuery(columnSql, parameters, true);
                    while (columns.Status)
                    {
                        string expression = columns.FieldGet(StringTable.Get(-598059194));
                        // The same excluded expression skipped by BuildSelectQuery gets no
                        // definition and no grid column; it is compared here in upper case.
                        if (expression.ToUpper() != StringTable.Get(-598019613))
                        {
                            int width;
                            int.TryParse(columns.FieldGet(StringTable.Get(-598059068)), out width);
                            int defaultWidth;
                            int.TryParse(columns.FieldGet(StringTable.Get(-598059189)), out defaultWidth);
                            int totalFlag;
                            int.TryParse(columns.FieldGet(StringTable.Get(-598059260)), out totalFlag);
                            int filterFlag;
                            int.TryParse(columns.FieldGet(StringTable.Get(-598059179)), out filterFlag);
                            // A configured width of zero or less falls back to the default width.
                            // Example: width "0" and default "120" give 120, and two unparsable
                            // fields give 0.
                            width = width > 0 ? width : defaultWidth;
                            string dataType = columns.FieldGet(StringTable.Get(-598058820));
                            Style cellStyle;
                            if (dataType == StringTable.Get(-598181677))
                            {
                                cellStyle = Application.Current.Resources[StringTable.Get(-598019900)] as Style;
                            }
                            else if (dataType == StringTable.Get(-598201720))
                            {
                                cellStyle = Application.Current.Resources[StringTable.Get(-598019886)] as Style;
                            }
                            else
                            {
                                cellStyle = Application.Current.Resources[StringTable.Get(-598019870)] as Style;
                            }
                            string columnName;
                            // Expressions starting with a particular character are upper-cased and
                            // named by the text from three characters past the alias marker
                            // onward, with quotes, backticks and spaces trimmed; others are named
                            // by the expression with quotes and backticks trimmed. The name is the
                            // record field the column binds to.
                            if (expression.Substring(0, 1) == StringTable.Get(-598184837))
                            {
                                columnName = expression.ToUpper();
                                int aliasIndex = columnName.IndexOf(StringTable.Get(-598019854));
                                columnName = columnName.Substring(aliasIndex + 3).Trim(new char[] { '`', '"', ' ' });
                            }
                            else
                            {
                                columnName = expression.Trim(new char[] { '`', '"' });
                            }
                            string format = columns.FieldGet(StringTable.Get(-598058847));
                            ColumnDefinitions.Add(new ChoiceEntry
                            {
                                Caption = columns.FieldGet(StringTable.Get(-598058862)).Trim(),
                                Description = columns.FieldGet(StringTable.Get(-598062161)).Trim(),
                                ColumnName = columnName,
                                Expression = expression.Trim(),
                                Width = width,
                                Format = format.Trim(),
                                DataType = dataType.Trim(),
                                HasTotal = totalFlag > 0,
                                IsFilterable = filterFlag > 0
                            });
                            // Expressions starting with a particular character become image
                            // template columns; all others become text columns bound by name.
                            if (expression.Substring(0, 1) != StringTable.Get(-598186282))
                            {
                                DataGridTextColumn textColumn = new DataGridTextColumn
                                {
                                    Header = columns.FieldGet(StringTable.Get(-598058862)).Trim(),
                                    Width = new DataGridLength(width),
                                    Visibility = Visibility.Visible,
                                    FontSize = fontSize,
                                    Binding = new Binding(columnName),
                                    CellStyle = cellStyle
                                };
                                if (dataType == StringTable.Get(-598181677))
                                {
                                    textColumn.Binding.StringFormat = StringTable.Get(-598019955);
                                }
                                else if (dataType == StringTable.Get(-598201720))
                                {
                                    // Numeric columns use the same table entry that identified
                                    // their type, followed by the digit count after the '.' in
                                    // Format. Example: Format "0.00" has the dot at 1 and length
                                    // 4, so the count is 4 - 1 - 1 = 2; a format without a dot
                                    // gets a fixed piece.
                                    int dot = format.IndexOf('.');
                                    if (dot >= 0)
                                    {
                                        textColumn.Binding.StringFormat = StringTable.Get(-598201720) + (format.Length - dot - 1).ToString();
                                    }
                                    else
                                    {
                                        textColumn.Binding.StringFormat = StringTable.Get(-598192888);
                                    }
                                }
                                Grid.Columns.Add(textColumn);
                                // Every column gets a width listener, but OnColumnWidthChanged
                                // records a width only while TrackColumnWidths is true.
                                DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridTextColumn)).AddValueChanged(textColumn, OnColumnWidthChanged);
                            }
                            else
                            {
                                cellStyle = Application.Current.Resources[StringTable.Get(-598019952)] as Style;
                                DataGridTemplateColumn templateColumn = new DataGridTemplateColumn
                                {
                                    Header = columns.FieldGet(StringTable.Get(-598058862)).Trim(),
                                    CellStyle = cellStyle
                                };
                                DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridTemplateColumn)).AddValueChanged(templateColumn, OnColumnWidthChanged);
                                templateColumn.Width = width;
                                ImageColumnInfo info = new ImageColumnInfo();
                                info.Expression = expression;
                                info.View = this;
                                // The image converter receives the expression and this view
                                // through ImageColumnInfo; the binding has no path, so each cell
                                // converts its whole row item.
                                Binding imageBinding = new Binding
                                {
                                    Converter = new CellImageConverter(),
                                    ConverterParameter = info,
                                    Mode = BindingMode.OneWay
                                };
                                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Image));
                                factory.SetBinding(Image.SourceProperty, imageBinding);
                                templateColumn.CellTemplate = new DataTemplate { VisualTree = factory };
                                Grid.Columns.Add(templateColumn);
                            }
                        }
                        columns.Skip();
                    }
                    // These clause fields are kept for ApplyFilters and BuildChildQuery, which
                    // rebuild queries without rereading the definition.
                    OrderByClause = definition.FieldGet(StringTable.Get(-598058331)).Trim();
                    whereClause = definition.FieldGet(StringTable.Get(-598058665)).Trim();
                    fromClause = definition.FieldGet(StringTable.Get(-598058676)).Trim();
                    groupClause = definition.FieldGet(StringTable.Get(-598058952)).Trim();
                    linkTemplate = definition.FieldGet(StringTable.Get(-598058978)).Trim();
                    if (definition.FieldGet(StringTable.Get(-598058897)).Trim() == string.Empty)
                    {
                        selectionChanged = FunctionRegistry.FindSelectionChanged(StringTable.Get(-598021292));
                    }
                    else
                    {
                        selectionChanged = FunctionRegistry.FindSelectionChanged(definition.FieldGet(StringTable.Get(-598058897)).Trim());
                    }
                    parameters.Clear();
                    // The first query runs with no parameters; child views get their link
                    // parameters later through RefreshChild.
                    Query = Connection.AddQuery(selectSql, parameters, false);
                    Grid.ItemsSource = (IEnumerable)Query.OleReader;
                    // The grid carries a reference back to this view in its Tag.
                    Grid.Tag = this;
                }
                columns.FreeQuery();
            }
            definition.FreeQuery();
        }
        catch (Exception ex)
        {
            FileWriter.Log(ex.Message);
        }
    }

    /// <summary>
    /// Copies a text column's new display width into the definition at its DisplayIndex; the cast
    /// throws for template columns, and the empty catch leaves their widths unrecorded.
    /// </summary>
    private void OnColumnWidthChanged(object sender, EventArgs e)
    {
        if (TrackColumnWidths)
        {
            try
            {
                DataGridTextColumn column = (DataGridTextColumn)sender;
                DataGridLength width = column.Width;
                ColumnDefinitions[column.DisplayIndex].Width = (long)width.DisplayValue;
                ColumnWidthsChanged = true;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Builds the child's select from its own column expressions and its fromClause, then adds the
    /// link condition filled from the parent's selected row, the child's static condition, its
    /// filter text, and group and order pieces. It returns one parameter per placeholder. On any
    /// exception the query is empty and the parameters gathered so far are returned.
    /// </summary>
    public List<QueryParameter> BuildChildQuery(QueryView parent, QueryView child, out string query)
    {
        int open, close, quoteStart, quoteEnd, start;
        string savedWhere = child.whereClause, value;
        List<QueryParameter> parameters = new List<QueryParameter>();
        try
        {
            savedWhere = child.whereClause;
            query = StringTable.Get(-598019624);
            string parameterName;
            foreach (ChoiceEntry column in child.ColumnDefinitions)
            {
                if (column.Expression[0] != '*')
                {
                    query = query + column.Expression + StringTable.Get(-598178689);
                }
            }
            query = query.Substring(0, query.Length - 1) + StringTable.Get(-598019682) + child.fromClause;
            if (child.linkTemplate.Length > 0)
            {
                // whereClause is reused as the buffer for the link condition; savedWhere holds the
                // static condition and is put back before leaving.
                child.whereClause = string.Empty;
                start = 0;
                open = 0;
                quoteStart = 0;
                quoteEnd = 0;
                query = query + StringTable.Get(-598115099) + child.linkFilter;
                open = child.linkTemplate.IndexOf('<', open);
                if (open >= 0)
                {
                    close = child.linkTemplate.IndexOf('>', open);
                    if (close >= 0 && child.linkFilter.Length > 0)
                    {
                        child.whereClause = StringTable.Get(-598019667);
                    }
                    // Each pass handles one placeholder whose brackets hold at least one
                    // character. The parameter name is the text between the next pair of backticks
                    // or double quotes, the text before '<' is copied, and a quote just before the
                    // placeholder is dropped. The placeholder becomes a parameter marker whose
                    // value is the parent's selected value for the bracketed column, upper-cased.
                    // Example: with `ID` = '<ID>', the name is ID and the parent's selected ID
                    // value becomes that parameter.
                    while (open >= 0 && close >= 0 && close - open > 1)
                    {
                        quoteStart = child.linkTemplate.IndexOf('`', quoteStart);
                        if (quoteStart == -1)
                        {
                            quoteStart = child.linkTemplate.IndexOf('"', 0);
                            if (quoteStart >= 0)
                            {
                                quoteEnd = child.linkTemplate.IndexOf('`', quoteStart + 1);
                                if (quoteEnd == -1)
                                {
                                    quoteEnd = child.linkTemplate.IndexOf('"', quoteStart + 1);
                                }
                            }
                        }
                        else
                        {
                            quoteEnd = child.linkTemplate.IndexOf('`', quoteStart + 1);
                            if (quoteEnd == -1)
                            {
                                quoteEnd = child.linkTemplate.IndexOf('"', quoteStart + 1);
                            }
                        }
                        if (quoteStart >= 0 && quoteEnd >= 0)
                        {
                            parameterName = child.linkTemplate.Substring(quoteStart + 1, quoteEnd - quoteStart - 1);
                        }
                        else
                        {
                            parameterName = string.Empty;
                        }
                        quoteStart = quoteEnd + 1;
                        if (child.linkTemplate.Substring(start, 1) == StringTable.Get(-598185155))
                        {
                            child.whereClause += child.linkTemplate.Substring(start + 1, open - start - 1);
                        }
                        else
                        {
                            child.whereClause += child.linkTemplate.Substring(start, open - start);
                        }
                        if (child.whereClause[child.whereClause.Length - 1] == '\'')
                        {
                            child.whereClause = child.whereClause.Substring(0, child.whereClause.Length - 1);
                        }
                        string columnName = child.linkTemplate.Substring(open + 1, close - open - 1).ToUpper();
                        value = parent.GetSelectedValue(columnName);
                        // Date columns are rebuilt from the first ten characters of the parent
                        // value into the slashed form, so a shorter value throws and yields an
                        // empty query.
                        if (parent.GetColumnType(columnName) == StringTable.Get(-598181677))
                        {
                            value = helpers.FormatDateSlashed(helpers.ParseDateString(value.Substring(0, 10)));
                        }
                        child.whereClause += StringTable.Get(-598180746);
                        QueryParameter parameter = new QueryParameter();
                        parameter.Name = parameterName;
                        parameter.Value = value;
                        parameters.Add(parameter);
                        open++;
                        close++;
                        start = close;
                        open = child.linkTemplate.IndexOf('<', open);
                        // A '<' or '>' preceded by a space is skipped in favour of the next one,
                        // so it is not taken as a placeholder bracket.
                        if (open >= 0 && child.linkTemplate.Substring(open - 1, 1)[0] == ' ')
                        {
                            open++;
                            open = child.linkTemplate.IndexOf('<', open);
                        }
                        close = child.linkTemplate.IndexOf('>', close);
                        if (close >= 0 && child.linkTemplate.Substring(close - 1, 1)[0] == ' ')
                        {
                            close++;
                            close = child.linkTemplate.IndexOf('>', close);
                        }
                    }
                    // The remaining template text after the last '>' is appended, and a trailing
                    // quote is dropped so quoted placeholders lose both quotes.
                    child.whereClause += child.linkTemplate.Substring(start);
                    if (child.whereClause[child.whereClause.Length - 1] == '\'')
                    {
                        child.whereClause = child.whereClause.Substring(0, child.whereClause.Length - 1);
                    }
                    child.linkClause = child.whereClause;
                }
            }
            if (child.whereClause.Length > 0)
            {
                if (query.IndexOf(StringTable.Get(-598115099)) < 0)
                {
                    query = query + StringTable.Get(-598115099);
                }
                query = query + StringTable.Get(-598193052) + child.whereClause;
            }
            // The static condition is joined with the connector piece when a lead-in is already
            // present, otherwise it starts one.
            if (savedWhere.Length > 0)
            {
                if (query.IndexOf(StringTable.Get(-598115099)) < 0)
                {
                    query = query + StringTable.Get(-598115099);
                }
                else
                {
                    query = query + StringTable.Get(-598019667);
                }
                query = query + StringTable.Get(-598193052) + savedWhere;
            }
            // The filter text is opened with one piece and closed with another when other
            // conditions exist, so the two appends stay paired.
            if (child.ExtraClause != string.Empty)
            {
                if (child.linkFilter.Length > 0 || child.whereClause.Length > 0)
                {
                    query = query + StringTable.Get(-598019935);
                }
                else
                {
                    query = query + StringTable.Get(-598115099);
                }
                query = query + child.ExtraClause;
                if (child.linkFilter.Length > 0 || child.whereClause.Length > 0)
                {
                    query = query + StringTable.Get(-598184845);
                }
            }
            // With a group clause, OrderByClause follows it; without one, SortClause takes
            // precedence over OrderByClause.
            if (child.groupClause.Length > 0)
            {
                query = query + StringTable.Get(-598019655) + child.groupClause;
                if (child.OrderByClause.Length > 0)
                {
                    query = query + StringTable.Get(-598020024) + child.OrderByClause;
                }
            }
            if (child.OrderByClause.Length > 0 && child.groupClause.Length == 0)
            {
                query = query + StringTable.Get(-598020024);
                if (child.SortClause.Length > 0)
                {
                    query = query + child.SortClause;
                }
                else
                {
                    query = query + child.OrderByClause;
                }
            }
            else if (child.SortClause.Length > 0)
            {
                query = query + child.SortClause;
            }
            child.whereClause = savedWhere;
        }
        catch
        {
            child.whereClause = savedWhere;
            query = string.Empty;
        }
        return parameters;
    }

    /// <summary>
    /// Children are requeried only when the current item's index differs from the grid's
    /// SelectedIndex or there is no current item. Each child's own selected row is saved first so
    /// RefreshChild can restore it.
    /// </summary>
    public void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
    {
        if (GetSelectedIndex() != Grid.SelectedIndex || Grid.CurrentItem == null)
        {
            if (ChildViews.Count > 0)
            {
                foreach (QueryView child in ChildViews)
                {
                    child.restoreIndex = child.GetSelectedIndex();
                    RefreshChild(this, child);
                }
            }
            selectionChanged?.Invoke(this);
        }
    }

    /// <summary>
    /// Returns the text built at load time; later filter, sort or child rebuilds do not update it.
    /// </summary>
    public string GetFullQuery()
    {
        return fullQuery;
    }

    /// <summary>
    /// The pair is applied as a plain text replacement to queries rebuilt by ApplyFilters and
    /// RefreshChild; an empty replacement text turns it off.
    /// </summary>
    public void SetReplacement(string from, string to)
    {
        ReplaceFrom = from;
        ReplaceTo = to;
    }

    /// <summary>
    /// Rebuilds this view's query as a child of ParentView and applies the replacement; an empty
    /// result, including any build failure, leaves the current query untouched.
    /// </summary>
    public void ApplyReplacement(string from, string to)
    {
        ReplaceFrom = from;
        ReplaceTo = to;
        string query;
        List<QueryParameter> parameters = BuildChildQuery(ParentView, this, out query);
        if (query == string.Empty)
        {
            return;
        }
        if (to != string.Empty)
        {
            query = query.Replace(from, to);
        }
        Query.SetRowChangeParameter(parameters);
        Query.SetQueryStringTbl(query, false);
        Grid.ItemsSource = (IEnumerable)Query.OleReader;
    }

    /// <summary>
    /// Rebuilds the child's query from this view's selected row, applying this view's replacement
    /// pair, not the child's. Grandchildren are refreshed only when the child has children of its
    /// own. Failures are swallowed per call.
    /// </summary>
    public void RefreshChild(QueryView parent, QueryView child)
    {
        try
        {
            if (child != null && child.Query != null)
            {
                string query;
                List<QueryParameter> parameters = BuildChildQuery(parent, child, out query);
                if (ReplaceTo != string.Empty)
                {
                    query = query.Replace(ReplaceFrom, ReplaceTo);
                }
                child.Query.SetRowChangeParameter(parameters);
                child.Query.SetQueryStringTbl(query, false);
                child.Grid.ItemsSource = (IEnumerable)child.Query.OleReader;
                if (child.ChildViews.Count > 0)
                {
                    if (child.Grid.Items.Count > 0)
                    {
                        // Clamps the saved row: -1 becomes 0, and a value past the end becomes the
                        // last row. Example: restoreIndex 9 with 4 rows gives 3.
                        if (child.restoreIndex == -1)
                        {
                            child.restoreIndex = 0;
                        }
                        else if (child.restoreIndex > child.Grid.Items.Count - 1)
                        {
                            child.restoreIndex = child.Grid.Items.Count - 1;
                        }
                        child.SelectedRowIndex = child.Grid.SelectedIndex = child.restoreIndex;
                        child.Grid.ScrollIntoView((IDataRecord)child.Grid.Items[0]);
                    }
                    foreach (QueryView grandChild in child.ChildViews)
                    {
                        RefreshChild(child, grandChild);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clears the filter slots, the filter text and the user parameters, then requeries; SortClause
    /// and the sort columns stay in effect.
    /// </summary>
    public void ClearFilters()
    {
        for (int i = 0; i < FilterValues.Length; i++)
        {
            FilterValues[i] = string.Empty;
            FilterOperators[i] = string.Empty;
            FilterTexts[i] = string.Empty;
        }
        ExtraClause = string.Empty;
        UserFilters.Clear();
        ApplyFilters();
    }

    public string GetSelectClause()
    {
        return fromClause;
    }

    public void ShowFilterDialog()
    {
        new GridReportBuilder(this);
    }

    /// <summary>
    /// Appends one condition to ExtraClause and returns an empty string. Operators 6 and 7 are kept
    /// only for two data types, which also wrap the value through a format; for the numeric type
    /// and every other type they fall back to operator 0. Operators 8 and 9 use a format without a
    /// value and add no parameter; the others add a parameter named after the column. operatorIndex
    /// must lie in 0 to 10.
    /// </summary>
    public string AddFilterCondition(string column, string dataType, string value, int operatorIndex, string connector)
    {
        string[] operators = new string[] { StringTable.Get(-598188336), StringTable.Get(-598091753), StringTable.Get(-598091643), StringTable.Get(-598019908), StringTable.Get(-598019913), StringTable.Get(-598196081), StringTable.Get(-598028466), StringTable.Get(-598028453), StringTable.Get(-598028440), StringTable.Get(-598028442), string.Empty };
        string[] formats = new string[] { StringTable.Get(-598028536), StringTable.Get(-598028518) };
        if (dataType == StringTable.Get(-598201720))
        {
            if (operatorIndex == 6 || operatorIndex == 7)
            {
                operatorIndex = 0;
            }
        }
        else if (dataType == StringTable.Get(-598187740) || dataType == StringTable.Get(-598200993))
        {
            if (operatorIndex == 6 || operatorIndex == 7)
            {
                value = string.Format(StringTable.Get(-598028502), value);
            }
        }
        else if (operatorIndex == 6 || operatorIndex == 7)
        {
            operatorIndex = 0;
        }
        if (operatorIndex == 8 || operatorIndex == 9)
        {
            ExtraClause = ExtraClause + connector + string.Format(formats[1], column, operators[operatorIndex]);
        }
        else
        {
            ExtraClause = ExtraClause + connector + string.Format(formats[0], column, operators[operatorIndex], value);
            QueryParameter parameter = new QueryParameter();
            parameter.Name = column;
            parameter.Value = value;
            UserFilters.Add(parameter);
        }
        return string.Empty;
    }

    /// <summary>
    /// Joins the three sort slots, each as column and direction; the second and third are added
    /// only when their name does not already occur in the text. The last two characters are then
    /// dropped, the query is rebuilt, and the refresh icon is shown.
    /// </summary>
    public void BuildSortClause()
    {
        SortClause = StringTable.Get(-598057568) + FilterColumns[0] + StringTable.Get(-598057568) + (FilterAscending[0] ? StringTable.Get(-598028492) : StringTable.Get(-598028506));
        if (!SortClause.Contains(FilterColumns[1]))
        {
            SortClause = SortClause + StringTable.Get(-598057568) + FilterColumns[1] + StringTable.Get(-598057568) + (FilterAscending[1] ? StringTable.Get(-598028492) : StringTable.Get(-598028506));
        }
        if (!SortClause.Contains(FilterColumns[2]))
        {
            SortClause = SortClause + StringTable.Get(-598057568) + FilterColumns[2] + StringTable.Get(-598057568) + (FilterAscending[2] ? StringTable.Get(-598028492) : StringTable.Get(-598028506));
        }
        SortClause = SortClause.Substring(0, SortClause.Length - 2);
        ApplyFilters();
        refreshIcon.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Cuts the current query at the first of three table markers that is found, with the markers
    /// tried in order against an upper-cased copy and the cut made on the original text. It then
    /// re-adds each condition source, group and order, the replacement pair and the user
    /// parameters, and reruns the query. Errors are swallowed and the grid keeps its previous
    /// source.
    /// </summary>
    public void ApplyFilters()
    {
        try
        {
            string query = Query.GetQueryString().ToUpper();
            int cut = query.IndexOf(StringTable.Get(-598028349));
            if (cut < 0)
            {
                cut = query.IndexOf(StringTable.Get(-598028335));
                if (cut < 0)
                {
                    cut = query.IndexOf(StringTable.Get(-598028320));
                }
            }
            query = Query.GetQueryString();
            if (cut >= 0)
            {
                query = query.Substring(0, cut);
            }
            AppendCondition(ref query, linkFilter);
            AppendCondition(ref query, whereClause);
            AppendCondition(ref query, linkClause);
            AppendCondition(ref query, initialFilter);
            AppendCondition(ref query, ExtraClause);
            // With a group clause and no order or sort text, the group text is reused as the
            // order.
            if (groupClause.Length > 0)
            {
                query = query + StringTable.Get(-598019655) + groupClause.Trim();
                if (OrderByClause.Length == 0 && SortClause.Length == 0)
                {
                    query = query + StringTable.Get(-598020024) + groupClause.Trim();
                }
            }
            if (OrderByClause.Length > 0 || SortClause.Length > 0)
            {
                query += StringTable.Get(-598020024);
                if (SortClause.Length > 0)
                {
                    query += SortClause.Trim();
                }
                else
                {
                    query += OrderByClause.Trim();
                }
            }
            if (ReplaceTo != string.Empty)
            {
                query = query.Replace(ReplaceFrom, ReplaceTo);
            }
            Query.SetUserFilterParameter(UserFilters);
            Query.SetQueryStringTbl(query, false);
            Grid.ItemsSource = (IEnumerable)Query.OleReader;
            if (UserFilters.Count > 0)
            {
                applyIcon.Visibility = Visibility.Visible;
            }
            else
            {
                applyIcon.Visibility = Visibility.Hidden;
            }
            // Filtering always moves the selection to the first row rather than restoring the
            // previous one.
            if (Grid.Items.Count > 0)
            {
                Grid.SelectedIndex = 0;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The first non-empty condition opens with the lead-in piece and an opening piece; later ones
    /// join with a connector piece. Each ends with the same closing piece, and empty conditions add
    /// nothing.
    /// </summary>
    private void AppendCondition(ref string query, string condition)
    {
        if (!query.Contains(StringTable.Get(-598115099)) && condition.Length > 0)
        {
            query = query + StringTable.Get(-598115099);
            query = query + StringTable.Get(-598184837) + condition + StringTable.Get(-598184845);
            return;
        }
        if (condition.Length > 0)
        {
            query = query + StringTable.Get(-598019935) + condition + StringTable.Get(-598184845);
        }
    }

    public void OpenDetailView(string caption, string value)
    {
        new FileExporter(this, caption, value);
    }
}
