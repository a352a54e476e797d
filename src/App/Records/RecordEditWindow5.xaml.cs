/*
 * A WPF window that adds, edits or deletes one database record through a RecordForm. The
 * constructor either takes a caller's RecordContext or builds its own in Add mode, and SetupForm
 * then registers each text box with a validator, plus an F1 lookup dialog on five of them. The
 * form is given LoadRecord and SaveRecord as callbacks: LoadRecord fills the lookup result boxes
 * and locks editors for the current mode, and SaveRecord writes every field inside one transaction
 * on the shared connection. A window opened without a context hands the new key and name back
 * through GetRecordData instead of refreshing a grid.
 */
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordEditWindow5 : BaseWindow
    {
        #region Переменные
        /// <summary>
        /// Used in SaveRecord to normalise decimal separators and to turn the check box into a
        /// stored flag.
        /// </summary>
        private readonly DataHelper helper = new DataHelper();
        /// <summary>
        /// Shared connection taken from a process-wide value; SaveRecord creates its query and
        /// opens, commits and rolls back its transaction through it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Localizer built from a shared string value; it localizes the window title text in the
        /// constructor and SetupForm.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Used only by LoadRecord to read the lookup result text for each lookup field when an
        /// existing record is opened.
        /// </summary>
        private QueryService queryService = new QueryService();
        /// <summary>
        /// Runs the database checks behind the validators and the confirmation step before a
        /// delete.
        /// </summary>
        private readonly LookupService lookupService = new LookupService();
        /// <summary>
        /// Filled only after a successful save in a window opened without a context; otherwise
        /// GetRecordData returns it untouched.
        /// </summary>
        private readonly EditResult result = new EditResult();
        /// <summary>
        /// Either the caller's context or one the constructor creates; it supplies the mode, the
        /// selected row's values and the grid refresh.
        /// </summary>
        private readonly RecordContext context;
        private RecordForm form;
        /// <summary>
        /// True only when the caller passed a context; SaveRecord uses it to choose between
        /// refreshing the caller's grid and filling result.
        /// </summary>
        private readonly bool hasContext;
        #endregion
        /// <summary>
        /// A null context means the window runs on its own: it builds a context owned by itself
        /// with a localized title and forces Add mode, so the caller reads the new record through
        /// GetRecordData.
        /// </summary>
        public RecordEditWindow5(RecordContext context)
        {
            this.InitializeComponent();
            if (context != null)
            {
                this.context = context;
                this.hasContext = true;
            }
            else
            {
                this.context = new RecordContext((Window)this, this.localizer.Localize(StringTable.Get(-598049738)))
                {
                    PendingAction = EditMode.Add
                };
                this.hasContext = false;
            }
            // SetupForm reads PendingAction, so it must run after the context field is assigned in
            // either branch.
            this.SetupForm(this.context);
        }

        #region Управление

        /// <summary>
        /// Builds the title and the RecordForm, then registers the fields in tab order. In Add mode
        /// every field starts empty; in Edit or Delete each starts with the matching column of the
        /// selected row.
        /// </summary>
        private void SetupForm(RecordContext recordContext)
        {
            // Three localized mode names indexed by the numeric value of PendingAction; a value
            // outside 0 to 2 would throw IndexOutOfRangeException when the title is built.
            string[] modeTitles = new string[3] { this.localizer.Localize(StringTable.Get(-598084967)), this.localizer.Localize(StringTable.Get(-598084972)), this.localizer.Localize(StringTable.Get(-598084957)) };
            if (recordContext.PendingAction != EditMode.Add)
            {
                recordContext.GetSelectedValue(StringTable.Get(-598171944));
            }
            this.Title = recordContext.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)recordContext.PendingAction];
            // LoadRecord and SaveRecord go to the form as callbacks, and its Mode copies the
            // context's PendingAction; SaveRecord and LoadRecord branch on this Mode.
            this.form = new RecordForm
            {
                TableName = StringTable.Get(-598091378),
                Owner = this,
                Loader = new RefreshHandler(this.LoadRecord),
                Mode = recordContext.PendingAction,
                Saver = new SaveHandler(this.SaveRecord),
                InfoPanel = this.PickerList,
                ConfirmButton = this.ConfirmButton
            };
            // The key field uses ValidateKey, which checks the key against the form's own table
            // rather than against a lookup source.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598171944), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598171944)), new ActionHandler(this.ValidateKey), this.KeyLabel, this.KeyTextBox));
            // The name field only has to be non-empty; it has no lookup binding.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598091529), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598091529)), new ActionHandler(this.form.ValidateNotEmpty), this.NameLabel, this.NameTextBox));
            // Date, amount, code, rate and reference each get a lookup validator and an F1 binding
            // that opens the matching lookup dialog through its button.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175395), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175395)), new ActionHandler(this.ValidateDate), this.DateLabel, this.DateTextBox, new List<KeyBinding>{new KeyBinding
            {
                key = Key.F1,
                handler = new KeyHandler(this.LookupDate),
                trigger = this.DateLookupButton
            }}));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175055), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175055)), new ActionHandler(this.ValidateAmount), this.AmountLabel, this.AmountTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.LookupAmount),
                    trigger = this.AmountLookupButton
                }
            }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175381), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175381)), new ActionHandler(this.ValidateCode), this.CodeLabel, this.CodeTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.LookupCode),
                    trigger = this.CodeLookupButton
                }
            }));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175409), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175409)), new ActionHandler(this.ValidateRate), this.RateLabel, this.RateTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.LookupRate),
                    trigger = this.RateLookupButton
                }
            }));
            // Total and tax accept any text; SaveRecord still passes both through
            // LocalizeDecimalSeparator before writing them.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175069), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175069)), new ActionHandler(this.form.AcceptAny), this.TotalLabel, this.TotalTextBox));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598171946), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598171946)), new ActionHandler(this.form.AcceptAny), this.TaxLabel, this.TaxTextBox));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175469), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175469)), new ActionHandler(this.ValidateReference), this.ReferenceLabel, this.ReferenceTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.LookupReference),
                    trigger = this.ReferenceLookupButton
                }
            }));
            // The comment field accepts any text and is also passed through
            // LocalizeDecimalSeparator in SaveRecord.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598175483), recordContext.PendingAction == EditMode.Add ? string.Empty : recordContext.GetSelectedValue(StringTable.Get(-598175483)), new ActionHandler(this.form.AcceptAny), this.CommentLabel, this.CommentTextBox));
            // Runs after every field is added, so the form sees the complete list.
            this.form.Initialize();
        }

        /// <summary>
        /// Asks the lookup service to check the typed key in Check mode against the form's table,
        /// with the key label used for messages; the result decides whether the key field passes.
        /// </summary>
        private bool ValidateKey()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598171944),
                Value = string.Empty
            });
            return this.lookupService.ExecuteUpdate(this.form, StringTable.Get(-598171944), this.form.GetLabel(StringTable.Get(-598171944)), 4, ValidationMode.Check, this.form.TableName, parameters);
        }
        /// <summary>
        /// Opens a modal selection dialog that fills the date box and its result box from the
        /// chosen row. It returns true whether or not the user picks a row.
        /// </summary>
        private bool LookupDate()
        {
            new ParameterDialog(StringTable.Get(-598203763),
                new List<DialogField>
                {
                    new DialogField
                    {
                        Column = StringTable.Get(-598203769),
                        Target = this.DateTextBox
                    },
                    new DialogField
                    {
                        Column = StringTable.Get(-598180097),
                        Target = this.DateResultTextBox
                    }
                },
                DialogMode.Select)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }

        /// <summary>
        /// Looks up the typed date value and always copies the returned display value into
        /// DateResultTextBox, even when nothing is found, so a failed check overwrites any earlier
        /// result text.
        /// </summary>
        private bool ValidateDate()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598203769),
                Value = string.Empty
            });
            // The same lookup source, key column and result column serve all five lookup
            // validators; only the checked field and its label differ.
            bool found = this.lookupService.ExecuteLookupValue(this.form, StringTable.Get(-598175395), this.form.GetLabel(StringTable.Get(-598175395)), 4, ValidationMode.Check, StringTable.Get(-598199333), parameters, StringTable.Get(-598180097), out string value);
            this.DateResultTextBox.Text = value;
            return found;
        }
        /// <summary>
        /// Same dialog as LookupDate, aimed at the amount box and its result box; always returns
        /// true.
        /// </summary>
        private bool LookupAmount()
        {
            new ParameterDialog(StringTable.Get(-598203763),
                new List<DialogField>
                {
                    new DialogField
                    {
                        Column = StringTable.Get(-598203769),
                        Target = this.AmountTextBox
                    },
                    new DialogField
                    {
                        Column = StringTable.Get(-598180097),
                        Target = this.AmountResultTextBox
                    }
                },
                DialogMode.Select)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }
        /// <summary>
        /// Same lookup as ValidateDate for the amount field; its result goes to AmountResultTextBox
        /// whether or not a match is found.
        /// </summary>
        private bool ValidateAmount()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598203769),
                Value = string.Empty
            });
            bool found = this.lookupService.ExecuteLookupValue(this.form, StringTable.Get(-598175055), this.form.GetLabel(StringTable.Get(-598175055)), 4, ValidationMode.Check, StringTable.Get(-598199333), parameters, StringTable.Get(-598180097), out string value);
            this.AmountResultTextBox.Text = value;
            return found;
        }

        /// <summary>
        /// Same dialog as LookupDate for the code box and its result box; always returns true.
        /// </summary>
        private bool LookupCode()
        {
            new ParameterDialog(StringTable.Get(-598203763),
                new List<DialogField>
                {
                    new DialogField
                    {
                        Column = StringTable.Get(-598203769),
                        Target = this.CodeTextBox
                    },
                    new DialogField
                    {
                        Column = StringTable.Get(-598180097),
                        Target = this.CodeResultTextBox
                    }
                },
                DialogMode.Select)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }
        /// <summary>
        /// Same lookup as ValidateDate for the code field, writing into CodeResultTextBox.
        /// </summary>
        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598203769),
                Value = string.Empty
            });
            bool found = this.lookupService.ExecuteLookupValue(this.form, StringTable.Get(-598175381), this.form.GetLabel(StringTable.Get(-598175381)), 4, ValidationMode.Check, StringTable.Get(-598199333), parameters, StringTable.Get(-598180097), out string value);
            this.CodeResultTextBox.Text = value;
            return found;
        }

        /// <summary>
        /// Same dialog as LookupDate for the rate box and its result box; always returns true.
        /// </summary>
        private bool LookupRate()
        {
            new ParameterDialog(StringTable.Get(-598203763),
                new List<DialogField>
                {
                    new DialogField
                    {
                        Column = StringTable.Get(-598203769),
                        Target = this.RateTextBox
                    },
                    new DialogField
                    {
                        Column = StringTable.Get(-598180097),
                        Target = this.RateResultTextBox
                    }
                },
                DialogMode.Select)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }
        /// <summary>
        /// Same lookup as ValidateDate for the rate field, writing into RateResultTextBox.
        /// </summary>
        private bool ValidateRate()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598203769),
                Value = string.Empty
            });
            bool found = this.lookupService.ExecuteLookupValue(this.form, StringTable.Get(-598175409), this.form.GetLabel(StringTable.Get(-598175409)), 4, ValidationMode.Check, StringTable.Get(-598199333), parameters, StringTable.Get(-598180097), out string value);
            this.RateResultTextBox.Text = value;
            return found;
        }

        /// <summary>
        /// Same dialog as LookupDate for the reference box and its result box; always returns true.
        /// </summary>
        private bool LookupReference()
        {
            new ParameterDialog(StringTable.Get(-598203763),
                new List<DialogField>
                {
                    new DialogField
                    {
                        Column = StringTable.Get(-598203769),
                        Target = this.ReferenceTextBox
                    },
                    new DialogField
                    {
                        Column = StringTable.Get(-598180097),
                        Target = this.ReferenceResultTextBox
                    }
                },
                DialogMode.Select)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }
        /// <summary>
        /// Same lookup as ValidateDate for the reference field, writing into
        /// ReferenceResultTextBox.
        /// </summary>
        private bool ValidateReference()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter
            {
                Name = StringTable.Get(-598203769),
                Value = string.Empty
            });
            bool found = this.lookupService.ExecuteLookupValue(this.form, StringTable.Get(-598175469), this.form.GetLabel(StringTable.Get(-598175469)), 4, ValidationMode.Check, StringTable.Get(-598199333), parameters, StringTable.Get(-598180097), out string value);
            this.ReferenceResultTextBox.Text = value;
            return found;
        }

        /// <summary>
        /// Writes the form in one transaction and returns true when the statement affected zero or
        /// more rows and the commit succeeded. A refused delete confirmation or a failed commit
        /// gives -1, so the method returns false.
        /// </summary>
        private bool SaveRecord()
        {
            // The key condition and its one parameter, taken from KeyTextBox, are shared by the
            // query, Update and Delete, so all three address the same row.
            string keyCondition = StringTable.Get(-598049597);
            List<QueryParameter> keyParameters = new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-598171944),
                    Value = this.KeyTextBox.Text
                }
            };
            MyQuery query = this.connection.AddQuery(StringTable.Get(-598049577) + keyCondition, keyParameters, true);
            // The transaction opens before any write and is committed or rolled back below,
            // depending on the affected count.
            DbTransaction transaction = this.connection.BeginTransaction();
            // Clears field info on the query so that only the FieldPut calls below are written.
            query.ClearFieldsInfo();
            // The key is written only when adding; in Edit and Delete LoadRecord disables the key
            // editor, and the key serves only in the condition.
            if (this.form.Mode == EditMode.Add)
            {
                query.FieldPut(StringTable.Get(-598171944), this.KeyTextBox.Text);
            }
            query.FieldPut(StringTable.Get(-598091529), this.NameTextBox.Text);
            query.FieldPut(StringTable.Get(-598175395), this.DateTextBox.Text);
            query.FieldPut(StringTable.Get(-598175055), this.AmountTextBox.Text);
            query.FieldPut(StringTable.Get(-598175381), this.CodeTextBox.Text);
            query.FieldPut(StringTable.Get(-598175409), this.RateTextBox.Text);
            query.FieldPut(StringTable.Get(-598175069), this.helper.LocalizeDecimalSeparator(this.TotalTextBox.Text));
            query.FieldPut(StringTable.Get(-598171946), this.helper.LocalizeDecimalSeparator(this.TaxTextBox.Text));
            query.FieldPut(StringTable.Get(-598175469), this.ReferenceTextBox.Text);
            query.FieldPut(StringTable.Get(-598175483), this.helper.LocalizeDecimalSeparator(this.CommentTextBox.Text));
            // The active flag comes from the check box, not from a registered field, so it has its
            // own FieldPut.
            query.FieldPut(StringTable.Get(-598116858), this.helper.CheckBoxToFlag(this.ActiveCheckBox));
            int affected;
            // Add inserts and Edit updates by key; any other mode takes the delete path.
            if (this.form.Mode == EditMode.Add)
            {
                affected = query.Insert(this.form.TableName, transaction);
            }
            else if (this.form.Mode == EditMode.Edit)
            {
                affected = query.Update(this.form.TableName, keyCondition, keyParameters, transaction);
            }
            else
            {
                // Before deleting, the lookup service is asked to allow it, given a message made
                // of the key label, a separator and the key text, plus a parameter holding the
                // key. If it refuses, affected becomes -1 and the transaction is rolled back
                // below.
                if (this.lookupService.ExecuteDelete(transaction, this.form,
                    this.form.GetLabel(StringTable.Get(-598171944)) + StringTable.Get(-598181267) + this.KeyTextBox.Text,
                    StringTable.Get(-598086877),
                    new List<QueryParameter>
                    {
                        new QueryParameter
                        {
                            Name = StringTable.Get(-598116742),
                            Value = this.KeyTextBox.Text
                        }
                    }))
                {
                    affected = query.Delete(this.form.TableName, keyCondition, keyParameters, transaction);
                }
                else
                {
                    affected = -1;
                }
            }
            // Zero counts as success here, so an update or delete that matched no rows still
            // commits.
            if (affected >= 0)
            {
                // The commit result doubles as the refresh flag; a failed commit also turns the
                // return value false.
                this.context.NeedsRefresh = this.connection.Commit(transaction);
                if (!this.context.NeedsRefresh)
                {
                    affected = -1;
                }
                else if (!this.hasContext && this.context.PendingAction == EditMode.Add)
                {
                    this.result.Id = this.KeyTextBox.Text;
                    this.result.SetTag(this.NameTextBox.Text);
                    this.context.NeedsRefresh = this.hasContext;
                }
                else
                {
                    // A window opened with a context refreshes the caller's grid after each
                    // successful commit, whatever the mode.
                    this.context.RefreshGrid();
                }
            }
            else
            {
                this.connection.Rollback(transaction);
            }
            // Runs after both the commit and the rollback path.
            query.FreeQuery();
            return affected >= 0;
        }

        /// <summary>
        /// Prepares the editors for the current mode and always returns true. The active check box
        /// is ticked only when the selected row's flag equals one fixed string.
        /// </summary>
        private bool LoadRecord()
        {
            this.ActiveCheckBox.IsChecked = this.context.GetSelectedValue(StringTable.Get(-598116858)) == StringTable.Get(-598180542);
            if (this.form.Mode == EditMode.Edit || this.form.Mode == EditMode.Delete)
            {
                // The key cannot change once a record exists, because SaveRecord uses the key text
                // as the condition for Update and Delete.
                this.form.Fields[this.form.IndexOfField(StringTable.Get(-598171944))].Editor.IsEnabled = false;
                // Each result box is read from the same lookup source and columns that the
                // validators use, keyed by the selected row's value, so an opened record shows the
                // same text a validation would give.
                this.DateResultTextBox.Text = this.queryService.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), this.context.GetSelectedValue(StringTable.Get(-598175395)), StringTable.Get(-598180097), null);
                this.AmountResultTextBox.Text = this.queryService.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), this.context.GetSelectedValue(StringTable.Get(-598175055)), StringTable.Get(-598180097), null);
                this.CodeResultTextBox.Text = this.queryService.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), this.context.GetSelectedValue(StringTable.Get(-598175381)), StringTable.Get(-598180097), null);
                this.RateResultTextBox.Text = this.queryService.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), this.context.GetSelectedValue(StringTable.Get(-598175409)), StringTable.Get(-598180097), null);
                this.ReferenceResultTextBox.Text = this.queryService.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), this.context.GetSelectedValue(StringTable.Get(-598175469)), StringTable.Get(-598180097), null);
                // In Delete mode every lookup button, the check box and each field editor are
                // disabled, so the values shown are the ones that were loaded.
                if (this.form.Mode == EditMode.Delete)
                {
                    this.DateLookupButton.IsEnabled = false;
                    this.AmountLookupButton.IsEnabled = false;
                    this.CodeLookupButton.IsEnabled = false;
                    this.RateLookupButton.IsEnabled = false;
                    this.ReferenceLookupButton.IsEnabled = false;
                    this.ActiveCheckBox.IsEnabled = false;
                    foreach (FieldBinding field in this.form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Holds the new key and name only after a successful save in a window opened without a
        /// context; otherwise result keeps its initial values.
        /// </summary>
        public EditResult GetRecordData() => this.result;
    }
}
