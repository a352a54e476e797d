/*
 * Adds, edits or deletes a row of langn_str_base, identified by the four key columns ANS, LNG,
 * A0110 and IDN. For edit and delete, Initialize reloads the selected row through QueryService. It
 * then either builds a RecordForm with nine fields or, if the row cannot be used, sets isOpen to
 * false and closes the window. The region id read at open is kept in regionId, so Save refreshes
 * the parent grid only while that region is still selected there. Save chooses a full or partial
 * key condition depending on whether the code box is empty, and runs the write in a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Shared;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace App.Records;

public sealed partial class RecordEditWindow25 : BaseWindow
{
    private readonly RecordContext context;
    private RecordForm form;
    /// <summary>
    /// Callers can read this after construction: it becomes false when Initialize closes the window
    /// because the row could not be used.
    /// </summary>
    public bool isOpen = true;
    private readonly DataHelper helper = new DataHelper();
    private readonly MyConnect connection = (MyConnect)DataHelper.GetSharedValue("sql");
    private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue("Language"));
    private readonly LookupService lookupService = new LookupService();
    private readonly EditResult editResult = new EditResult();
    private List<ChoiceItem> choiceItems = new List<ChoiceItem>();
    private readonly QueryService queryService = new QueryService();
    /// <summary>
    /// Region the record belonged to when the window opened: the LNG column of the reloaded row, or
    /// the parent view's selected region_id on insert.
    /// </summary>
    private string regionId;

    public RecordEditWindow25(RecordContext parentContext)
    {
        InitializeComponent();

        // The context is used without a null check, so a parent context is required.
        context = parentContext;
        
        Initialize(context);
    }
    
    private void Initialize(RecordContext record)
    {
        var caption = new[]
                 {
                     localizer.Localize("form_input_caption"), localizer.Localize("form_edit_caption"), localizer.Localize("form_delete_caption")
                 };

        Title = record.GetTitle() + " - " + caption[(int)record.PendingAction];

        // Stays null on insert; the condition below reads it only when the action is not insert.
        MyQuery query = null;

        if (record.PendingAction != EditMode.Insert)
        {
            query = queryService.BuildRangeQuery(record.GetSelectedValue("ANS"), record.GetSelectedValue("LNG"), record.GetSelectedValue("A0110"), record.GetSelectedValue("IDN"), null);

            // If the row is not found, the region is left empty and the form does not open below.
            regionId = query.Status ? query.FieldGet("LNG") : string.Empty;
        }
        else
        {
            regionId = record.ParentView.GetSelectedValue("region_id");
        }
        
        // && binds tighter than ||, so the form opens for any insert, for delete when the row was
        // found, and for edit only when the row was found and its A0110 is not empty; for example,
        // editing a row whose A0110 is blank closes the window.
        if (record.PendingAction == EditMode.Insert ||
            (record.PendingAction == EditMode.Delete && query.Status || record.PendingAction == EditMode.Edit && query.Status && query.FieldGet("A0110") != string.Empty))     
        {
            form = new RecordForm()
                  {
                      OwnerWindow = this,
                      
                      TableName = "langn_str_base",
                      
                      OnLoad = this.LoadForm,
                      
                      Mode = record.PendingAction, 
                      
                      OnSave = Save,
                      
                      StatusControl = lookupControl,
                      
                      SaveButton = okButton
                  };
            
            // On insert the ANS value comes from QueryService.SaveEntry for
            // administrative_districts rather than from the selected row.
            form.Fields.Add(form.CreateField("ANS", record.PendingAction == EditMode.Insert ? queryService.SaveEntry("administrative_districts", null, null, null) : query.FieldGet("ANS"), form.ValidateOptional, keyLabel, keyTextBox));
            
            // LNG is checked by ValidateName, and F1 or the lookup button opens the region lookup.
            form.Fields.Add(form.CreateField("LNG", record.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet("LNG"), this.ValidateName, nameLabel, nameTextBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    key = Key.F1, trigger = lookupButton, handler = this.OpenLookupDialog
                }
            }));
            
            form.Fields.Add(form.CreateField("A0110",
                                record.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet("A0110"),
                                form.ValidateRequired,
                                codeLabel,
                                codeTextBox));
            
            form.Fields.Add(form.CreateField("IDN", record.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet("IDN"),
                                form.ValidateRequired,
                                descriptionLabel,
                                descriptionTextBox));
            
            form.Fields.Add(form.CreateField("P0124", record.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet("P0124"),
                                     form.ValidateOptional,
                                     startDateLabel,
                                     startDateTextBox));
            
            form.Fields.Add(form.CreateField("NAZVA", record.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet("NAZVA"),
                                     form.ValidateOptional,
                                     endDateLabel,
                                     endDateTextBox));
            
            // The four numeric fields default to 0 on insert and are read as doubles otherwise.
            form.Fields.Add(form.CreateField("CX_XB", record.PendingAction == EditMode.Insert ? 0 : query.FieldGetDouble("CX_XB"),
                                     form.ValidateOptional,
                                     amountLabel,
                                     amountTextBox));
            
            form.Fields.Add(form.CreateField("CY_YB", record.PendingAction == EditMode.Insert ? 0 : query.FieldGetDouble("CY_YB"),
                                     form.ValidateOptional,
                                     rateLabel,
                                     rateTextBox));
            
            form.Fields.Add(form.CreateField("FREQ", record.PendingAction == EditMode.Insert ? 0 : query.FieldGetDouble("FREQ"),
                                     form.ValidateOptional,
                                     minimumLabel,
                                     minimumTextBox));
            
            form.Fields.Add(form.CreateField("CCTOTAL", record.PendingAction == EditMode.Insert ? 0 : query.FieldGetDouble("CCTOTAL"),
                                     form.ValidateOptional,
                                     maximumLabel,
                                     maximumTextBox));
            
            form.Start();
            
            // Only the reloaded query needs releasing; on insert none was created.
            if (record.PendingAction != EditMode.Insert)
            {
                query.FreeQuery();
            }
        }
        else
        {
            isOpen = false;

            Close();
        }
    }
    
    /// <summary>
    /// The lookup dialog fills nameTextBox from region_id and lookupResultTextBox from Region.ANS
    /// of the chosen row.
    /// </summary>
    private bool OpenLookupDialog()
    {
        var dialog = new ParameterDialog(
                                 "LanguageGroupSeekDialog",
                                 new List<DialogField>
                                 {
                                     new DialogField
                                     {
                                         FieldName = "region_id", TargetBox = nameTextBox
                                     },
                                     new DialogField
                                     {
                                         FieldName = "Region.ANS", TargetBox = lookupResultTextBox
                                     }
                                 }, DialogMode.Lookup);
        
        dialog.Owner = this;
        
        dialog.ShowDialog();
                
        return true;
    }

    /// <summary>
    /// Looks the LNG text up in administrative_districts and copies the linked Region.ANS value
    /// into lookupResultTextBox, so that display follows each validation; the returned flag is
    /// taken as the field's validity.
    /// </summary>
    private bool ValidateName()
    {
        var ds = new List<QueryParameter>();
        
        ds.Add(new QueryParameter() { Name = "region_id", Value = string.Empty });
        
        var ret = lookupService.ExecuteLookupValue(form, "LNG", form.GetFieldText("LNG"), 2, ValidationMode.Default,
                          "administrative_districts", ds, "Region.ANS", out var strLink);
        
        lookupResultTextBox.Text = strLink;

        return ret;
    }
    
    private bool Save()
    {
        // Placeholders in braces are replaced from the matching parameter list, so keyCondition
        // needs all four key values, while partialKeyCondition filters on A0110 and appends an
        // ordering.
        const string keyCondition = @"F.ANS = '{ANS}' AND F.LNG = '{LNG}' AND F.A0110 = '{A0110}' AND F.IDN = '{IDN}'";
        const string partialKeyCondition = @"F.A0110 = '{A0110}' ORDER BY Z.ANS, F.ANS, F.LNG, F.A0110, F.IDN";
        
        var item = new List<QueryParameter>()
                   {
                       new QueryParameter() { Name = "ANS",        Value = keyTextBox.Text },
                       new QueryParameter() { Name = "LNG",     Value = nameTextBox.Text },
                       new QueryParameter() { Name = "A0110",   Value = codeTextBox.Text },
                       new QueryParameter() { Name = "IDN",     Value = descriptionTextBox.Text }
                   };
        
        // Holds the same key values as item but without A0110; it is used when the code box is
        // empty.
        var global = new List<QueryParameter>()
                   {
                       new QueryParameter() { Name = "ANS",        Value = keyTextBox.Text },
                       new QueryParameter() { Name = "LNG",     Value = nameTextBox.Text },
                       new QueryParameter() { Name = "IDN",     Value = descriptionTextBox.Text }
                   };
        
        // With an empty code box the query uses the partial condition and the three-value list;
        // otherwise it uses the full condition and all four values.
        var query = connection.AddQuery("langn_str_base = '{'" + (codeTextBox.Text == string.Empty ? partialKeyCondition : keyCondition), codeTextBox.Text == string.Empty ? global : item, true);
        
        var con = connection.BeginTransaction();
        
        query.ClearFieldsInfo();
        
        // Key columns are written only on insert; on edit and delete the row is found through the
        // key condition.
        switch (form.Mode)
        {
            case EditMode.Insert:
            {
                query.FieldPut("ANS",        keyTextBox.Text);
                query.FieldPut("LNG",     nameTextBox.Text);
                query.FieldPut("A0110",   codeTextBox.Text);
                query.FieldPut("IDN",     descriptionTextBox.Text);

                break;
            }
        }
        
        query.FieldPut("P0124",   startDateTextBox.Text, true);
        query.FieldPut("NAZVA",   endDateTextBox.Text, true);
        query.FieldPut("CX_XB",   form.GetNumericValue("CX_XB"), 0, false);
        query.FieldPut("CY_YB",   form.GetNumericValue("CY_YB"), 0, false);
        query.FieldPut("FREQ",   form.GetNumericValue("FREQ"), 0, false);
        query.FieldPut("CCTOTAL",   form.GetNumericValue("CCTOTAL"), 0, false);
        query.FieldPut("RELIEF",   (string)typeComboBox.SelectedValue);
        
        int rec;
        
        // Update always uses the full key, while delete uses the partial condition when the code
        // box is empty, matching the query built above.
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
                rec = query.Delete(form.TableName, codeTextBox.Text == string.Empty ? partialKeyCondition : keyCondition, codeTextBox.Text == string.Empty ? global : item, con);

                break;
            }
        }

        // A negative count means failure and triggers rollback; otherwise the commit result
        // becomes NeedsRefresh.
        if (rec >= 0)
        {
            context.NeedsRefresh = connection.Commit(con);
            
            // The grid is refreshed only when the commit succeeded and the parent view still has
            // the region selected that it had when the window opened; for example, after the user
            // switches region there, no refresh happens.
            if (context.NeedsRefresh && regionId == context.ParentView.GetSelectedValue("region_id"))
            {
                context.RefreshGrid();
            }
        }
        else
        {
            connection.Rollback(con);
        }
        
        // The query is released on both success and failure.
        query.FreeQuery();
        
        return rec >= 0;
    }
    
    private bool LoadForm()
    {
        // The option list is replaced on each load rather than appended to.
        choiceItems = queryService.BuildFiveOptions();
        
        typeComboBox.ItemsSource = choiceItems;

        if (form.Mode == EditMode.Edit || form.Mode == EditMode.Delete)
        {
            // Edit and delete show the Region.ANS value linked to the stored LNG.
            lookupResultTextBox.Text = queryService.ReadQueryValue("administrative_districts", "region_id", nameTextBox.Text, "Region.ANS", null);

            typeComboBox.SelectedIndex = helper.FindItemIndex(context.GetSelectedValue("RELIEF"), choiceItems, MatchMode.Exact);
            
            // LNG, A0110 and IDN are locked because Save locates the row by them; ANS stays
            // editable on edit.
            lookupButton.IsEnabled = false;
            
            form.Fields[form.IndexOfField("LNG")].Editor.IsEnabled = false;
            form.Fields[form.IndexOfField("A0110")].Editor.IsEnabled = false;
            form.Fields[form.IndexOfField("IDN")].Editor.IsEnabled = false;

            // Delete locks every field and the combo box, so the form only confirms the removal.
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
            // New records preselect the option whose code is "0".
            typeComboBox.SelectedIndex = helper.FindItemIndex("0", choiceItems, MatchMode.Exact);
        }
                
        return true;
    }
}
