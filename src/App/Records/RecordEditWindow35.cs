/*
 * Adds, edits or deletes one MAP_SHEETS row chosen in a QueryView, using a FormController that
 * binds five fields to the window's boxes. Setup registers LoadRecord and SaveRecord with the
 * form, prefills the fields and starts the form. In mode 0 the list number comes from
 * ReportBuilder.SaveEntry; otherwise values come from the selected row. Series and sheet number
 * are validated through DataLookup, and each has an F1 picker. SaveRecord writes in one
 * transaction keyed on list number, series and number, then refreshes the source grid when the
 * commit reports true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditWindow35 : BaseWindow
    {
        /// <summary>
        /// Set in Setup. The validators, LoadRecord and SaveRecord read its fields and Mode, so
        /// they depend on Setup having run first.
        /// </summary>
        private FormController form;

        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// This is the list the editor was opened from; SaveRecord sets its refresh flag and
        /// refreshes its grid.
        /// </summary>
        private readonly QueryView view;

        public RecordEditWindow35(QueryView source)
        {
            InitializeComponent();
            view = source;

            this.Setup(view);
        }

        private void Setup(QueryView source)
        {
            string[] operationCaption = new string[3];
            operationCaption[0] =
                strings.Localize("ln_insert");
            operationCaption[1] =
                strings.Localize("ln_edit");
            operationCaption[2] =
                strings.Localize("ln_delete");

            // The pending action's numeric value indexes the captions: 0 gives insert, 1 edit and
            // 2 delete.
            this.Title =
                source.GetTitle() + "lili1I1IIi1i.Title.1" + operationCaption[(int)source.PendingAction];

            form =
                new FormController
                {
                    TableName = "MAP_SHEETS",
                    OwnerWindow = this,
                    OnLoad = new LoadHandler(this.LoadRecord),
                    Mode = source.PendingAction,
                    OnSave = new SaveHandler(this.SaveRecord),
                    InfoPanel = resultGrid,
                    ExitButton = this.CloseButton
                };

            // In mode 0 the list number is generated by SaveEntry and the other fields start
            // empty. Otherwise every field is copied from the selected grid row.
            form.Fields.Add(form.CreateField(
                "MSH_LIST_NUM",
                ((int)(source.PendingAction) == 0) ? reports.SaveEntry("MSH_LIST_NUM", null, null, null) : source.GetSelectedValue("MSH_LIST_NUM"),
                new ValidationHandler(form.ValidateCode),
                this.CodeLabel,
                this.CodeBox));

            // Validated by ValidateSeries; F1 or NameHelpButton opens ShowSeriesLookup.
            form.Fields.Add(form.CreateField(
                "MSH_SERIES",
                ((int)(source.PendingAction) == 0) ? string.Empty : source.GetSelectedValue("MSH_SERIES"),
                new ValidationHandler(this.ValidateSeries),
                this.NameLabel,
                this.NameBox,
                new List<ShortcutBinding2>
                    { new ShortcutBinding2
                        { key = Key.F1,
                          handler = new KeyHandler(this.ShowSeriesLookup),
                          trigger = this.NameHelpButton
                        }
                    }));

            form.Fields.Add(form.CreateField(
                "MSH_NUMBER",
                ((int)(source.PendingAction) == 0) ? string.Empty : source.GetSelectedValue("MSH_NUMBER"),
                new ValidationHandler(this.ValidateSheetNumber),
                this.AmountLabel,
                this.AmountBox,
                new List<ShortcutBinding2>
                    { new ShortcutBinding2
                        { key = Key.F1,
                          handler = new KeyHandler(this.ShowNumberLookup),
                          trigger = this.AmountHelpButton
                        }
                    }));

            // Longitude and latitude are bound to DateBox and NoteBox and use the form's number
            // check.
            form.Fields.Add(form.CreateField(
                "MSH_LONGITUDE",
                ((int)(source.PendingAction) == 0) ? string.Empty : source.GetSelectedValue("MSH_LONGITUDE"),
                new ValidationHandler(form.ValidateNumber),
                this.DateLabel,
                this.DateBox));

            form.Fields.Add(form.CreateField(
                "MSH_LATITUDE",
                ((int)(source.PendingAction) == 0) ? string.Empty : source.GetSelectedValue("MSH_LATITUDE"),
                new ValidationHandler(form.ValidateNumber),
                this.NoteLabel,
                this.NoteBox));

            form.Start();
        }

        /// <summary>
        /// Opens a modal picker over MSH_MAP_SHEETS. The chosen series goes into NameBox and its
        /// number into NameResultBox. It returns true whatever the user picks.
        /// </summary>
        private bool ShowSeriesLookup()
        {
            LookupDialog df =
                new LookupDialog(
                    "MSH_MAP_SHEETS",
                    new List<DialogField>
                        { new DialogField
                            { FieldName = "MSH_SERIES",
                              TargetBox = this.NameBox
                            }
                        , new DialogField
                            { FieldName = "MSH_NUMBER",
                              TargetBox = this.NameResultBox
                            }
                        },
                    DialogMode.Select);

            df.Owner = this;
            df.ShowDialog();
            return true;
        }

        private bool ValidateSeries()
        {
            // A single parameter, MSH_SERIES with an empty value, is passed as the lookup's field
            // list.
            List<QueryParameter> fields = new List<QueryParameter>();
            QueryParameter field = new QueryParameter();
            field.Name = "MSH_SERIES";
            field.Value = string.Empty;
            fields.Add(field);
            string forList;

            // The lookup receives the typed series, the MSH_MAP_SHEETS table, mode aBetween and
            // argument 2. Its out value, read from MSH_NUMBER, goes into NameResultBox whether or
            // not validation succeeds.
            bool result =
                lookup.ExecuteLookupValue(
                    form,
                    "MSH_SERIES",
                    form.GetFieldText("MSH_SERIES"),
                    2,
                    ValidationMode.aBetween,
                    "MSH_MAP_SHEETS",
                    fields,
                    "MSH_NUMBER",
                    out forList);

            this.NameResultBox.Text = forList;

            return result;
        }

        /// <summary>
        /// Uses the same picker pattern over MSH_DETAIL_SHEETS, filling AmountBox with the detail
        /// series and AmountResultBox with the detail number.
        /// </summary>
        private bool ShowNumberLookup()
        {
            LookupDialog df =
                new LookupDialog(
                    "MSH_DETAIL_SHEETS",
                    new List<DialogField>
                        { new DialogField
                            { FieldName = "MSH_DETAIL_SERIES",
                              TargetBox = this.AmountBox
                            }
                        , new DialogField
                            { FieldName = "MSH_DETAIL_NUMBER",
                              TargetBox = this.AmountResultBox
                            }
                        },
                    DialogMode.Select);

            df.Owner = this;
            df.ShowDialog();
            return true;
        }

        private bool ValidateSheetNumber()
        {
            List<QueryParameter> fields = new List<QueryParameter>();
            QueryParameter field = new QueryParameter();
            field.Name = "MSH_DETAIL_SERIES";
            field.Value = string.Empty;
            fields.Add(field);
            string forList;

            // Works like ValidateSeries, but checks MSH_NUMBER against MSH_DETAIL_SHEETS with mode
            // aLessOrEqual and argument 1.
            bool result =
                lookup.ExecuteLookupValue(
                    form,
                    "MSH_NUMBER",
                    form.GetFieldText("MSH_NUMBER"),
                    1,
                    ValidationMode.aLessOrEqual,
                    "MSH_DETAIL_SHEETS",
                    fields,
                    "MSH_DETAIL_NUMBER",
                    out forList);

            this.AmountResultBox.Text = forList;

            return result;
        }

        private bool SaveRecord()
        {
            string table;
            List<QueryParameter> cond;
            Shared.MyQuery q;
            DbTransaction tr;
            int result;

            table = "MAP_SHEETS";

            // The three key columns are taken from the boxes as they stand. They form the
            // condition for the query and for Update and Delete. LoadRecord locks these boxes in
            // edit and delete modes, which keeps the condition equal to the loaded row.
            cond = new List<QueryParameter>();

            QueryParameter listNum = new QueryParameter();
            listNum.Name = "MSH_LIST_NUM";
            listNum.Value = this.CodeBox.Text;
            cond.Add(listNum);
            QueryParameter series = new QueryParameter();
            series.Name = "MSH_SERIES";
            series.Value = this.NameBox.Text;
            cond.Add(series);
            QueryParameter number = new QueryParameter();
            number.Name = "MSH_NUMBER";
            number.Value = this.AmountBox.Text;
            cond.Add(number);

            q = this.connection.AddQuery("SELECT * FROM " + table, cond, true);

            tr = this.connection.BeginTransaction();

            // The key columns are put into the query explicitly only in Add mode; CopyRecordFields
            // then adds the form's values.
            q.ClearFieldsInfo();
            if (this.form.Mode == EditMode.Add)
            {
                q.FieldPut("MSH_LIST_NUM", this.CodeBox.Text);
                q.FieldPut("MSH_SERIES", this.NameBox.Text);
                q.FieldPut("MSH_NUMBER", this.AmountBox.Text);
            }

            this.reports.CopyRecordFields(this.form, q);

            // Add inserts, Edit updates, and any other mode deletes; the last two are limited by
            // cond.
            if (this.form.Mode == EditMode.Add)
            {
                result = q.Insert(this.form.TableName, tr);
            }
            else if (this.form.Mode == EditMode.Edit)
            {
                result = q.Update(this.form.TableName, table, cond, tr);
            }
            else
            {
                result = q.Delete(this.form.TableName, table, cond, tr);
            }

            // A negative result rolls back. Otherwise the commit's return value becomes the view's
            // refresh flag, and the grid refreshes only when it is true. Success is judged from
            // result alone, so a commit that returns false still yields true.
            if (result >= 0)
            {
                this.view.NeedsRefresh = this.connection.Commit(tr);
                if (this.view.NeedsRefresh)
                {
                    this.view.RefreshGrid();
                }
            }
            else
            {
                this.connection.Rollback(tr);
            }

            // The query is freed on both the commit path and the rollback path.
            q.FreeQuery();

            return result >= 0;
        }

        /// <summary>
        /// Called through the form's OnLoad. In Add mode it changes nothing, so every field stays
        /// editable.
        /// </summary>
        private bool LoadRecord()
        {
            if (
                this.form.Mode == EditMode.Edit
                || this.form.Mode == EditMode.Delete
                )
            {
                // The description boxes are filled from the lookup tables, keyed by the loaded
                // series and number.
                this.NameResultBox.Text = this.reports.ReadQueryValue("MSH_MAP_SHEETS", "MSH_SERIES", this.NameBox.Text, "MSH_NUMBER", null);
                this.AmountResultBox.Text = this.reports.ReadQueryValue("MSH_DETAIL_SHEETS", "MSH_DETAIL_SERIES", this.AmountBox.Text, "MSH_DETAIL_NUMBER", null);

                // Key editors and help buttons are locked so that the key SaveRecord uses as its
                // condition cannot change.
                this.form.Fields[this.form.FindField("MSH_LIST_NUM")].Editor.IsEnabled = false;
                this.form.Fields[this.form.FindField("MSH_SERIES")].Editor.IsEnabled = false;
                this.form.Fields[this.form.FindField("MSH_NUMBER")].Editor.IsEnabled = false;

                this.NameHelpButton.IsEnabled = false;
                this.AmountHelpButton.IsEnabled = false;

                // Delete also locks longitude and latitude, which leaves every field read-only.
                if (this.form.Mode == EditMode.Delete)
                {
                    foreach (InputField cm in this.form.Fields)
                    {
                        cm.Editor.IsEnabled = false;
                    }
                }
            }

            return true;
        }
    }
}
