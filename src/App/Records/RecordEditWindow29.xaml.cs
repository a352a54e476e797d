/*
 * Inserts, edits or deletes one record through a FormController that holds three text fields (key,
 * name, description) and a combo box filled from a lookup source. The constructor picks the
 * QueryView: the caller's, or a new one set to insert mode. InitializeForm then builds the form
 * from that view. The form calls LoadLookupItems on load, ValidateKey to check the key and
 * SaveRecord on confirm. SaveRecord writes all values in one transaction, then commits or rolls
 * back, and either keeps the new key and name for GetRecord or refreshes the caller's grid.
 */
using System.Windows; // Application
using System.Collections.Generic;
using System.Windows.Controls; // TextBox
using System.Windows.Input; // Key
using Shared; // MyConnect, MyQuery

namespace App.Records
{
  /// <summary>
  /// Interaction logic for RecordEditWindow29.xaml
  /// </summary>
  public sealed partial class RecordEditWindow29 : BaseWindow
  {
    /// <summary>
    /// Supplies the mode, the window title and the selected row's values.
    /// </summary>
    private readonly QueryView view;
    private FormController form;
    /// <summary>
    /// True only when a view was passed in. SaveRecord uses it to choose between keeping the new
    /// record and refreshing the grid.
    /// </summary>
    private readonly bool fromCaller;
    private readonly MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("2Bhyl0JfUYtHsbV7l7D2");
    private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("2BhyyJgUFBtrHoeB"));
    private readonly DataLookup lookup = new DataLookup();
    /// <summary>
    /// Set only after a successful insert in a window opened on its own, and read through
    /// GetRecord.
    /// </summary>
    private readonly IdentityHolder result = new IdentityHolder();
    private readonly ReportBuilder reportBuilder = new ReportBuilder();
    private CommonHelpers helpers = new CommonHelpers();
    private System.Collections.Generic.List<LookupItem> lookupItems = new System.Collections.Generic.List<LookupItem>();

    /// <summary>
    /// A null argument means the window was opened on its own, so it works in insert mode.
    /// </summary>
    public RecordEditWindow29(QueryView b)
    {
      InitializeComponent();

      if (b != null)
      {
        this.view = b;
        this.fromCaller = true;
      } // opened from a grid

      else // opened on its own
      {
        this.view = new QueryView(this, strings.Localize("2BlckJfUYtHs7lmV7Jt")) { PendingAction = EditMode.Insert };
        this.fromCaller = false;
      }

      this.InitializeForm(this.view);
    }

    private void InitializeForm(QueryView b)
    {
      // Indexed by the mode cast to int, so the mode's integer value must be 0, 1 or 2 and follow
      // this order.
      string[] modeTitles = { strings.Localize("2BlckJfTPUFito"), strings.Localize("2BlckJfTPUFxmrr"), strings.Localize("2BlckJfTPUFIcpB") };
      string keyValue;
      // Insert mode has no selected row to read, so the key starts empty.
      if (b.PendingAction == EditMode.Insert)
        keyValue = string.Empty;
      else
        keyValue = b.GetSelectedValue("2BlckJfUYtHsbV7l");
      this.Title = b.GetTitle() + "2BlckJfUYsx" + modeTitles[(int)b.PendingAction];

      // The form invokes these callbacks: OnLoad fills the combo box and OnSave writes the record.
      this.form = new FormController
      {
        TableName = "2BlckJfUYtHsbV",
        OwnerWindow = this,
        OnLoad = this.LoadLookupItems,
        Mode = b.PendingAction,
        OnSave = this.SaveRecord,
        ExtraHost = this.ExtraFieldHost,
        ConfirmButton = this.ConfirmButton
      };

      // In the key field, F1 opens the search dialog and ValidateKey checks the value.
      this.form.Fields.Add
      (
        this.form.CreateField
        (
          "2BlckJfUYtHsbV7l", // field name
          b.PendingAction == EditMode.Insert ? string.Empty : keyValue, // text
          this.ValidateKey, // checker
          this.KeyLabel, // label
          this.KeyTextBox, // textBox
          new System.Collections.Generic.List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = this.ShowKeyLookup } },
          null
        )
      );

      this.form.Fields.Add
      (
        this.form.CreateField
        (
          "2BlckJfUYsss42", // field name
          b.PendingAction == EditMode.Insert ? string.Empty : b.GetSelectedValue("2BlckJfUYsss42"), // text
          this.form.CheckRequired, // checker
          this.NameLabel, // label
          this.NameTextBox, // textBox
          null,
          null
        )
      );

      this.form.Fields.Add
      (
        this.form.CreateField
        (
          "2BlckJfUYsyBjBpR", // field name
          b.PendingAction == EditMode.Insert ? string.Empty : b.GetSelectedValue("2BlckJfUYsyBjBpR"), // text
          this.form.CheckOptional, // checker
          this.DescriptionLabel, // label
          this.DescriptionTextBox, // textBox
          null,
          null
        )
      );

      this.form.Initialize();
    }

    /// <summary>
    /// Shows a modal search whose choice goes into KeyTextBox, and always returns true.
    /// </summary>
    private bool ShowKeyLookup()
    {
      (new LookupDialog("MoneyBoxSelectorSearchT4ble", new System.Collections.Generic.List<string>() { "2BlckJfUYtHsbV7l" }, this.KeyTextBox, DialogMode.Search) { Owner = this }).ShowDialog();
      return true;
    }

    /// <summary>
    /// Checks the typed key in ValidationMode.Unique against the form's table, passing one
    /// parameter with an empty value. ExecuteUpdate's result decides validity.
    /// </summary>
    private bool ValidateKey()
    {
      System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
      QueryParameter keyParameter = new QueryParameter();

      keyParameter.Name = "2BlckJfUYtHsbV7l";
      keyParameter.Value = string.Empty;
      parameters.Add(keyParameter);
      return this.lookup.ExecuteUpdate(this.form, "2BlckJfUYtHsbV7l", this.form.GetFieldText("2BlckJfUYtHsbV7l"), 3, ValidationMode.Unique, this.form.TableName, parameters);
    }


    private bool SaveRecord()
    {
      string keyField = "2BlckJfUYtHsbV7l"; // search field
      System.Collections.Generic.List<QueryParameter> keyParameters = new System.Collections.Generic.List<QueryParameter>();
      QueryParameter keyParameter = new QueryParameter();

      keyParameter.Name = "2BlckJfUYtHsbV7l";
      keyParameter.Value = this.KeyTextBox.Text;
      keyParameters.Add(keyParameter);
      MyQuery tempQuery = this.connection.AddQuery("2BlckJfUYtHs7lmV7Jt '" + keyField, keyParameters, true);
      // All later writes share this transaction, so they are committed or rolled back together.
      DbTransaction transaction = this.connection.BeginTransaction();
      tempQuery.ClearFieldsInfo();
      // The key is written only on insert; on edit it serves as the match value for the update.
      if (this.form.Mode == EditMode.Insert)
        tempQuery.FieldPut("2BlckJfUYtHsbV7l", this.KeyTextBox.Text);
      tempQuery.FieldPut("2BlckJfTPUFF6J", (string)this.LookupComboBox.SelectedValue);
      tempQuery.FieldPut("2BlckJfUYsss42", this.NameTextBox.Text);
      tempQuery.FieldPut("2BlckJfUYsyBjBpR", this.DescriptionTextBox.Text, true);
      int affected;
      // Any mode other than Insert or Edit is handled as a delete.
      if (this.form.Mode == EditMode.Insert)
      {
        affected = tempQuery.Insert(this.form.TableName, transaction);
      }
      else if (this.form.Mode == EditMode.Edit)
      {
        affected = tempQuery.Update(this.form.TableName, keyField, keyParameters, transaction);
      }
      else
      {
        // Delete runs ExecuteDelete first. The record itself is deleted only if that call returns
        // true; otherwise affected stays at -1.
        System.Collections.Generic.List<QueryParameter> deleteParameters = new System.Collections.Generic.List<QueryParameter>();
        QueryParameter deleteParameter = new QueryParameter();

        deleteParameter.Name = "2BlckJfUYsss42";
        deleteParameter.Value = this.KeyTextBox.Text;
        deleteParameters.Add(deleteParameter);
        if (this.lookup.ExecuteDelete(transaction, this.form, this.form.GetFieldText("2BlckJfUYtHsbV7l"), "2BlckJfUYsscO6H", deleteParameters))
          affected = +1;
        else
          affected = -1;
        if (affected >= 0)
        {
          affected = tempQuery.Delete(this.form.TableName, keyField, keyParameters, transaction);
        }

      }
      // A negative count means failure, and zero or more commits. For example, if ExecuteDelete
      // returns false, affected is -1, the transaction is rolled back and SaveRecord returns
      // false.
      if (affected >= 0)
      {
        this.view.NeedsRefresh = (this.connection.Commit(transaction));
        // After an insert in a window opened on its own, the key and name are kept for GetRecord.
        // The refresh flag is then reset to false, because fromCaller is false in this branch.
        if (this.fromCaller == false && this.view.PendingAction == EditMode.Insert)
        {
          this.result.Id = this.KeyTextBox.Text;
          this.result.SetTag(this.NameTextBox.Text);
          this.view.NeedsRefresh = fromCaller;
        } // opened on its own
        else
        {
          this.view.RefreshGrid();
        }
      }
      else
        this.connection.Rollback(transaction);
      // The query is freed after both commit and rollback.
      tempQuery.FreeQuery();
      return (affected >= 0);
    }


    private bool LoadLookupItems()
    {
      // Reloaded on every form load, replacing the previous list.
      this.lookupItems = this.reportBuilder.LoadFilteredItems("BBBС_FunctionsByRulesT4bl3", "2BlckJfUYt67", string.Empty, new System.Collections.Generic.List<QueryParameter>(), new string[] { "2BlckJfUYt67", "ItemTitleField" }, false);

      this.LookupComboBox.ItemsSource = this.lookupItems;
      if (this.form.Mode == EditMode.Edit || this.form.Mode == EditMode.Delete)
      {
        // Edit and delete preselect the row's current lookup value and lock the key field, because
        // the key picks the row to change.
        this.LookupComboBox.SelectedIndex = this.helpers.FindItemIndex(this.view.GetSelectedValue("2BlckJfTPUFF6J"), this.lookupItems, MatchMode.Exact);
        this.form.Fields[this.form.IndexOfField("2BlckJfUYtHsbV7l")].Editor.IsEnabled = false;
        // Delete also disables the combo box and every field, so the values can only be confirmed.
        if (this.form.Mode == EditMode.Delete)
        {
          this.LookupComboBox.IsEnabled = false;
          foreach (InputField field in this.form.Fields)
            field.Editor.IsEnabled = false;
        }
      }
      else if (this.lookupItems.Count > 1)
        this.LookupComboBox.SelectedIndex = 1;
      return true;
    }

    /// <summary>
    /// Values in the holder are set only after a successful insert in a window opened on its own.
    /// </summary>
    public IdentityHolder GetRecord()
    {
      return this.result;
    }
  }
}
