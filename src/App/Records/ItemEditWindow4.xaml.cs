/*
 * Edits one row of the logs_str_base table, identified by its IDS key, with a description and a
 * type picked from three fixed choices. The constructor either adopts a parent's RecordContext or
 * creates its own in insert mode. Initialize then registers the two fields on a RecordForm and
 * hands it LoadForm as its load callback and Save as its save callback. Save writes all changes
 * inside one transaction. On success it either fills the EditResult that GetRecord returns or asks
 * the context to refresh its grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;
using System.ComponentModel;
using System.Linq;

namespace App.Records;

public sealed partial class ItemEditWindow4 : BaseWindow
{
    /// <summary>
    /// Shared with the caller when one was passed in; its PendingAction decides whether the window
    /// inserts, edits or deletes.
    /// </summary>
    private readonly RecordContext context;

    private RecordForm form;
    private readonly DataHelper helper;
    private readonly MyConnect connection;
    private readonly Localizer localizer;
    private readonly LookupService lookupService;
    private readonly EditResult result;
    /// <summary>
    /// True only when the constructor received a non-null parent context; Save uses it to choose
    /// between passing back an EditResult and refreshing a grid.
    /// </summary>
    private readonly bool hasContext;

    private readonly List<ChoiceItem> choiceItems;
    
    /// <summary>
    /// Returns the same EditResult instance for the whole life of the window; its Id and tag are
    /// filled only after a successful standalone insert in Save.
    /// </summary>
    public EditResult GetRecord()
    {
        return result;
    }

    public ItemEditWindow4(RecordContext parentContext)
    {
        InitializeComponent();
        
        helper = new DataHelper();
        connection = (MyConnect)DataHelper.GetSharedValue("sql"); 
        localizer = new Localizer((string)DataHelper.GetSharedValue("Language"));
        lookupService = new LookupService();
        result = new EditResult();
        choiceItems = new List<ChoiceItem>();

        if (parentContext != null)
        {
            context = parentContext;
            hasContext = true;
        }
        else
        {
            // Without a parent the window can only create a new record, so its own context starts
            // in insert mode.
            context = new RecordContext(this, localizer.Localize("title_new_string_value"));
            context.PendingAction = EditMode.Insert;
            hasContext = false;
        }
        
        Initialize(context);
    }
    
    private void Initialize(RecordContext record)
    {
        ///<summary>Initializing form</summary>
        
        var caption = new[]
                 {
                     localizer.Localize("form_input_caption"), localizer.Localize("form_edit_caption"), localizer.Localize("form_delete_caption")
                 };

        // Insert starts with an empty key; edit and delete prefill it from the IDS column of the
        // context's selected row.
        string value;
        
        if (record.PendingAction == EditMode.Insert) 
        {
            value = string.Empty;
        }
        else
        {
            value = record.GetSelectedValue("IDS");
        }
        
        // The caption array is indexed by the numeric value of PendingAction, so its three entries
        // must stay in the same order as the EditMode values.
        Title = record.GetTitle() + " - " + caption[(int)record.PendingAction];
        
        form = new RecordForm()
              {
                  OwnerWindow = this, 
                  
                  TableName = "logs_str_base",
                  
                  OnLoad = this.LoadForm,
                  
                  Mode = record.PendingAction,
                  
                  OnSave = Save, 
                  
                  StatusControl = lookupControl,
                  
                  SaveButton = actionButton
              };
        
        // The IDS field is checked by ValidateKey and binds F1 to the lookup dialog, which writes
        // its pick into keyTextBox.
        form.Fields.Add(form.CreateField("IDS", value, this.ValidateKey, keyLabel, keyTextBox, new List<KeyBinding>()
        {
            new KeyBinding()
            {
                key = Key.F1, handler = this.OpenLookupDialog
            }
        }));
        
        form.Fields.Add(form.CreateField("DESCRIPTION", record.PendingAction == EditMode.Insert ? 
                                                       string.Empty : 
                                                       record.GetSelectedValue("DESCRIPTION"), form.ValidateRequired, descriptionLabel, descriptionTextBox));
        
        form.Start();
    }
    
    private bool OpenLookupDialog()
    {
        ParameterDialog dialog = new ParameterDialog(
                                 "LogsSeekDialog",
                                 new List<string>()
                                 {
                                     "IDS"
                                 }, keyTextBox, DialogMode.Lookup);
        
        dialog.Owner = this;
        
        dialog.ShowDialog();
                
        return true;
    }
    
    /// <summary>
    /// Delegates the key check to LookupService against the form's table, passing the current IDS
    /// text and an empty IDS parameter; the boolean it returns is taken as the field's validity.
    /// </summary>
    private bool ValidateKey()
    {
        var ds = new List<QueryParameter>();
        
        ds.Add(new QueryParameter() {Name = "IDS", Value = string.Empty });
        
        var ret = lookupService.ExecuteUpdate(form, "IDS", form.GetFieldText("IDS"), 3, ValidationMode.Default, form.TableName, ds);

        return ret;
    }
    
    private bool Save()
    {
        // The {IDS} placeholder is filled from the item parameter list below, so update and delete
        // target only the row whose key equals the key box text.
        const string keyCondition = "F.IDS = '{IDS}'";
        
        var item = new List<QueryParameter>()
                   {
                       new QueryParameter() { Name = "IDS",        Value = keyTextBox.Text }
                   };
        
        var query = connection.AddQuery("logs_str_base = '{'" + keyCondition, item, true);
        
        var con = connection.BeginTransaction();

        query.ClearFieldsInfo();

        // The key column is written only on insert; on edit and delete the row is located through
        // keyCondition instead.
        switch (form.Mode)
        {
            case EditMode.Insert:
            {
                query.FieldPut("IDS",        keyTextBox.Text);

                break;
            }
        }
        
        query.FieldPut("DESCRIPTION",   descriptionTextBox.Text);
        // The type is stored as the Item code of the selected choice, for example "2" for the
        // critical entry.
        query.FieldPut("TYPE",   (string)typeComboBox.SelectedValue);

        int rec;
        
        switch (form.Mode)
        {
            case EditMode.Insert:
            {
                rec = query.Insert(form.TableName, con);
                
                break;
            }
            case EditMode.Edit:
            {
                rec = query.Update(form.TableName, keyCondition, item, con);
                
                break;
            }
            default:
            {
                rec = query.Delete(form.TableName, keyCondition, item, con);
                
                break;
            }
        }

        // A negative count from the query call means failure and leads to rollback; zero or more
        // commits.
        if (rec >= 0)
        {
            context.NeedsRefresh = connection.Commit(con);
            
            // A standalone insert has no grid to refresh, so the new key and description are
            // passed back through result; since hasContext is false here, NeedsRefresh is reset to
            // false.
            if (!hasContext && context.PendingAction == EditMode.Insert)
            {
                result.Id          = keyTextBox.Text;
                result.SetTag(descriptionTextBox.Text);
                context.NeedsRefresh = hasContext;
            }
            else
            {
                context.RefreshGrid();
            }
        }
        else
        {
            connection.Rollback(con);    
        }
        
        // The query is released on both the commit and the rollback path.
        query.FreeQuery();

        return rec >= 0;
    }
    
    private bool LoadForm()
    {
        choiceItems.Add(
                new ChoiceItem { Item = "0", Desc = localizer.Localize("type_info") });
        choiceItems.Add(
                new ChoiceItem { Item = "1", Desc = localizer.Localize("type_warning") });
        choiceItems.Add(
                new ChoiceItem { Item = "2", Desc = localizer.Localize("type_critical") });
        
        // Codes 0, 1 and 2 map to info, warning and critical; edit and delete select the entry
        // whose code matches the row's TYPE column.
        typeComboBox.ItemsSource = choiceItems;

        if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
        {
            // The key cannot change on edit or delete, because Save locates the row by it.
            keyTextBox.IsEnabled = false;

            typeComboBox.SelectedIndex = helper.FindItemIndex(context.GetSelectedValue("TYPE"), choiceItems, MatchMode.Exact);

            if (form.Mode == EditMode.Delete)
            {
                typeComboBox.IsEnabled = false;
                
                foreach (var field in form.Fields)
                {
                    field.Editor.IsEnabled = false;
                }
            }
        }
        else
        {
            // New records default to index 1, the entry with code "1" (warning).
            typeComboBox.SelectedIndex = 1;
        }
        
        return true;
    }
}
