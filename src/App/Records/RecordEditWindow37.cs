/*
 * Edit dialog for one record in insert, update or delete mode, built around a FormController that
 * owns five input fields bound to the window's labels and text boxes. The constructor picks the
 * parent QueryView, or creates one in Get mode when none is given, and InitializeForm registers
 * each field with its initial value, validator and optional F1 lookup. LoadForm and SaveRecord are
 * handed to the controller as its load and save callbacks. After a committed write, the parent
 * grid is refreshed only when its selected key still equals the key captured when the window
 * opened.
 */
using Shared;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records;

public sealed partial class RecordEditWindow37 : BaseWindow
{
    /// <summary>
    /// Both the connection and the localization source are read from shared application state when
    /// the window is created, not passed in.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    private readonly LocalizedStrings strings = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
    private FormController? form;
    private readonly QueryView parentView;
    /// <summary>
    /// Key of the parent's selected record at open time, or empty in Get mode; SaveRecord compares
    /// it with the parent's current selection to decide on a refresh.
    /// </summary>
    private string originalId;
    private readonly CommonHelpers helpers = new();
    private readonly ReportBuilder reports = new();
    private readonly DataLookup lookup = new();
    public RecordEditWindow37(QueryView? pParent)
    {
        InitializeComponent();
        // Without a parent, a fresh QueryView in Get mode is created, so the rest of the code can
        // always read PendingAction and selected values from a non-null view.
        if (pParent != null)
        {
            parentView = pParent;
        }
        else
        {
            parentView = new QueryView(this, this.strings.Localize(StringTable.Get(-598052366)))
            {
                PendingAction = EditMode.Get
            };
        }
        this.InitializeForm(parentView);
    }
    private void InitializeForm(QueryView reportFILTERS)
    {
        // The three captions are indexed by the numeric value of PendingAction, so EditMode values
        // must map to 0, 1 and 2 in this order or the title lookup leaves the array.
        string[] MODALITY = [this.strings.Localize(StringTable.Get(-598084967)), this.strings.Localize(StringTable.Get(-598084972)), this.strings.Localize(StringTable.Get(-598084957))];
        // In Get mode there is no existing record, so the captured key and most field values start
        // empty instead of being read from the parent's selection.
        this.originalId = reportFILTERS.PendingAction == EditMode.Get ? string.Empty : reportFILTERS.GetSelectedValue(StringTable.Get(-598084076));
        this.Title = reportFILTERS.GetTitle() + StringTable.Get(-598194988) + MODALITY[(int)reportFILTERS.PendingAction];
        this.form = new FormController
        {
            TableName = StringTable.Get(-598083062),
            OwnerWindow = this,
            OnLoad = this.LoadForm,
            Mode = reportFILTERS.PendingAction,
            OnSave = this.SaveRecord,
            InfoPanel = this.ItemsGrid,
            SaveButton = this.SaveButton
        };
        // LoadForm finds fields again by these names through IndexOfField, so a name changed here
        // must change there too; F1 on this field opens ShowIdLookup.
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598084076), reportFILTERS.PendingAction == EditMode.Get ? string.Empty : reportFILTERS.GetSelectedValue(StringTable.Get(-598084076)), this.ValidateId, this.IdLabel, this.IdBox,
            [
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = this.ShowIdLookup,
                    trigger = this.IdLookupButton
                }
            ]));
        // In Get mode this field is not left empty; its starting value is whatever
        // reports.SaveEntry returns.
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598052465), reportFILTERS.PendingAction == EditMode.Get ? this.reports.SaveEntry(StringTable.Get(-598187662), null, null, null) : reportFILTERS.GetSelectedValue(StringTable.Get(-598052465)), this.form.ValidateYear, this.NameLabel, this.NameBox));
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598052451), reportFILTERS.PendingAction == EditMode.Get ? string.Empty : reportFILTERS.GetSelectedValue(StringTable.Get(-598052451)), this.ValidateCode, this.CodeLabel, this.CodeBox,
            [
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = this.ShowCodeLookup,
                    trigger = this.CodeLookupButton
                }
            ]));
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598052437), reportFILTERS.PendingAction == EditMode.Get ? string.Empty : reportFILTERS.GetSelectedValue(StringTable.Get(-598052437)), this.form.ValidateDate, this.DateFromLabel, this.DateFromBox));
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598052423), reportFILTERS.PendingAction == EditMode.Get ? string.Empty : reportFILTERS.GetSelectedValue(StringTable.Get(-598052423)), this.form.ValidateDate, this.DateToLabel, this.DateToBox));
        // Initialize is called only after every field and callback is set on the controller.
        this.form.Initialize();
    }
    /// <summary>
    /// The modal lookup fills IdBox and IdDescriptionBox from the chosen row; true is returned
    /// whether or not a row was picked.
    /// </summary>
    private bool ShowIdLookup()
    {
        LookupDialog db = new(StringTable.Get(-598052425), [new()
        { FieldName = StringTable.Get(-598084090), Target = IdBox }, new()
        { FieldName = StringTable.Get(-598052214), Target = IdDescriptionBox }], DialogMode.Select)
        {
            Owner = this
        };
        _ = db.ShowDialog();
        return true;
    }
    private bool ValidateId()
    {
        List<QueryParameter> b = [new()
            {
                Name = StringTable.Get(-598084090),
                Value = string.Empty
            }
        ];
        // The result of the equality lookup on the current key becomes the field's validity, and
        // the description from the lookup is written to IdDescriptionBox on success and failure
        // alike.
        bool b1 = lookup.ExecuteLookupValue(form!, StringTable.Get(-598084076), form!.GetValue(StringTable.Get(-598084076)), 5, ValidationMode.Eq, StringTable.Get(-598086680), b, StringTable.Get(-598052214), out var ou);
        IdDescriptionBox.Text = ou;
        return b1;
    }
    private bool ShowCodeLookup()
    {
        LookupDialog db = new(StringTable.Get(-598187538), [new()
        { FieldName = StringTable.Get(-598187528), Target = CodeBox }, new()
        { FieldName = StringTable.Get(-598187530), Target = CodeDescriptionBox }], DialogMode.Select)
        {
            Owner = this
        };
        _ = db.ShowDialog();
        return true;
    }
    private bool ValidateCode()
    {
        List<QueryParameter> b = [new()
            {
                Name = StringTable.Get(-598187528),
                Value = string.Empty
            }
        ];
        // Same pattern as ValidateId for the code field, with the description going to
        // CodeDescriptionBox.
        bool b1 = lookup.ExecuteLookupValue(form!, StringTable.Get(-598052451), form!.GetValue(StringTable.Get(-598052451)), 2, ValidationMode.Eq, StringTable.Get(-598187644), b, StringTable.Get(-598187530), out var ou);
        CodeDescriptionBox.Text = ou;
        return b1;
    }
    /// <summary>
    /// Opens a query keyed by the current IdBox text, starts a transaction, copies the form's field
    /// values into the query, then inserts, updates or deletes by mode; any mode other than Get or
    /// Upd falls through to delete.
    /// </summary>
    private bool SaveRecord()
    {
        string reportTABLE = StringTable.Get(-598052799);
        MyQuery? filtersQUERY = connection.AddQuery(StringTable.Get(-598052779) + reportTABLE,
            [
                new()
                {
                    Name = StringTable.Get(-598084076),
                    Value = this.IdBox.Text
                }

            ],
            true);
        DbTransaction? groupTRANSACTION = connection.BeginTransaction();
        filtersQUERY.ClearFieldsInfo();
        // The key is put as a value only when inserting; for update and delete it serves as the
        // match parameter instead.
        if (this.form.Mode == EditMode.Get)
        {
            filtersQUERY.FieldPut(StringTable.Get(-598084076), this.IdBox.Text);
        }
        this.reports.CopyRecordFields(form, filtersQUERY);
        int n;
        if (form.Mode == EditMode.Get)
        {
            n = filtersQUERY.Insert(form.TableName, groupTRANSACTION);
        }
        else if (form.Mode == EditMode.Upd)
        {
            n = filtersQUERY.Update(form.TableName, reportTABLE,
                [
                    new()
                    {
                        Name = StringTable.Get(-598084076),
                        Value = this.IdBox.Text
                    }
                ],
                groupTRANSACTION);
        }
        else
        {
            n = filtersQUERY.Delete(form.TableName, reportTABLE,
                [
                    new()
                    {
                        Name = StringTable.Get(-598084076),
                        Value = this.IdBox.Text
                    }

                ],
                groupTRANSACTION);
        }
        // Only a negative count is treated as failure and rolled back; a count of 0 still commits
        // and returns true.
        if (n >= 0)
        {
            // NeedsRefresh holds the commit result, and the grid reloads only if the parent still
            // has the originally opened record selected; in Get mode originalId is empty, so a
            // refresh needs an empty selected key.
            parentView.NeedsRefresh = connection.Commit(groupTRANSACTION);
            if (this.parentView.NeedsRefresh && this.parentView.GetSelectedValue(StringTable.Get(-598084076)) == this.originalId)
            {
                this.parentView.RefreshGrid();
            }
        }
        else
        {
            connection.Rollback(groupTRANSACTION);
        }
        // The query is freed on both the commit and rollback paths before the success flag goes
        // back to the controller.
        filtersQUERY.FreeQuery();
        return n >= 0;
    }
    /// <summary>
    /// For Upd and Del the description boxes are filled from the stored keys, and the first three
    /// fields and both lookup buttons are disabled so keys cannot change; Del disables every field.
    /// Get mode is left untouched, and true is always returned.
    /// </summary>
    private bool LoadForm()
    {
        if (form!.Mode == EditMode.Upd || form!.Mode == EditMode.Del)
        {
            IdDescriptionBox.Text = reports.ReadQueryValue(StringTable.Get(-598086680), StringTable.Get(-598084090), IdBox.Text, StringTable.Get(-598052214), null);
            CodeDescriptionBox.Text = reports.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), CodeBox.Text, StringTable.Get(-598187530), null);
            form.Fields[form.IndexOfField(StringTable.Get(-598084076))].Editor.IsEnabled = false;
            form.Fields[form.IndexOfField(StringTable.Get(-598052465))].Editor.IsEnabled = false;
            form.Fields[form.IndexOfField(StringTable.Get(-598052451))].Editor.IsEnabled = false;
            IdLookupButton.IsEnabled = false;
            CodeLookupButton.IsEnabled = false;
            if (form.Mode == EditMode.Del)
            {
                foreach (InputField field in form.Fields)
                {
                    field.Editor.IsEnabled = false;
                }
            }
        }
        return true;
    }
}
