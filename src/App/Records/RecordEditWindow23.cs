/*
 * Three WPF windows and one user control share a database connection and localized strings, both
 * fetched from shared values when each instance's fields initialize. The two edit windows fill a
 * FormController from a QueryView's selected row, or with empty values when inserting. On save
 * they stage the inputs on a query inside one transaction, run an insert, update or delete
 * according to the form mode, and then commit or roll back. SelectionPanel offers two two-item
 * lists, writes each choice through ReportBuilder.SaveEntry and restores it when loaded.
 * ReportWindow10 collects three dates and a format, then prints one page per record of a query
 * built from the checked ids, and opens a preview if any page was produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using Shared;
using Path = System.IO.Path;

namespace App.Records
{
    public sealed partial class RecordEditWindow23 : BaseWindow
    {
        /// <summary>
        /// Either the caller's view or one this window creates for itself; Save writes NeedsRefresh
        /// to it and may call RefreshGrid on it.
        /// </summary>
        private readonly QueryView view;
        private FormController form;
        /// <summary>
        /// True only when the constructor received a non-null view; Save uses it to choose between
        /// filling the session and refreshing the grid.
        /// </summary>
        private readonly bool hasParentView;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Filled by Save only after a committed insert in a window opened without a parent view;
        /// GetSession hands it to the caller so it can read the new key and tag.
        /// </summary>
        private readonly IdentityHolder session = new IdentityHolder();

        public RecordEditWindow23(QueryView parentView)
        {
            this.InitializeComponent();
            // A null parent produces a private view whose PendingAction is forced to Insert, so a
            // window opened standalone can only add a record.
            if (parentView != null)
            {
                this.view = parentView;
                this.hasParentView = true;
            }
            else
            {
                this.view = new QueryView(this, this.strings.Localize(StringTable.Get(-598092342)))
                {
                    PendingAction = EditMode.Insert
                };
                this.hasParentView = false;
            }
            // Setup uses the named controls (codeBox, buttonBar and so on), and
            // InitializeComponent creates those, so Setup must run after it.
            this.Setup(this.view);
        }

        private void Setup(QueryView source)
        {
            string code;
            // The title below indexes this array with (int)PendingAction, so the mode must convert
            // to 0, 1 or 2; any other value goes past the three entries.
            string[] modeTitles = new string[]
            {
                this.strings.Localize(StringTable.Get(-598084967)), this.strings.Localize(StringTable.Get(-598084972)), this.strings.Localize(StringTable.Get(-598084957))
            };
            // Insert starts with an empty key; every other mode takes the key from the row
            // currently selected in the source view.
            if (source.PendingAction == EditMode.Insert)
            {
                code = string.Empty;
            }
            else
            {
                code = source.GetSelectedValue(StringTable.Get(-598094904));
            }
            base.Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            // The controller receives this window's OnFormLoaded and Save as its load and save
            // callbacks. Mode copies PendingAction, and both callbacks branch on it later.
            this.form = new FormController
            {
                TableName = StringTable.Get(-598094906),
                Window = this,
                OnLoad = new LoadHandler(this.OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(this.Save),
                ButtonBar = this.buttonBar,
                SaveButton = this.saveButton
            };
            // The key field is checked by ValidateCode and binds F1 to ShowLookup, so the user can
            // pick an existing key instead of typing it.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094904), code, new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowLookup)
                }
            }, null));
            // Each of the remaining fields starts empty on insert and otherwise takes the selected
            // row's value for its own column; the name is validated as required and the other four
            // as optional.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598131886), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598131886)), new ValidationHandler(this.form.ValidateRequired), this.nameLabel, this.nameBox, null, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598092345), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598092345)), new ValidationHandler(this.form.ValidateOptional), this.phoneLabel, this.phoneBox, null, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598092331), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598092331)), new ValidationHandler(this.form.ValidateOptional), this.emailLabel, this.emailBox, null, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598092317), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598092317)), new ValidationHandler(this.form.ValidateOptional), this.addressLabel, this.addressBox, null, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598163089), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598163089)), new ValidationHandler(this.form.ValidateOptional), this.noteLabel, this.noteBox, null, null));
            // Start is called only after all six fields have been added to form.Fields.
            this.form.Start();
        }

        /// <summary>
        /// Opens a modal LookupDialog keyed on the code column that writes into codeBox. It returns
        /// true whatever the user chose in the dialog.
        /// </summary>
        private bool ShowLookup()
        {
            System.Collections.Generic.List<string> keyFields = new System.Collections.Generic.List<string>();
            keyFields.Add(StringTable.Get(-598094904));
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598094893), keyFields, this.codeBox, DialogMode.simples)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// The outcome of the key check is whatever lookup.ExecuteUpdate returns. It receives the
        /// form, the key column, the key currently typed, the number 2, ValidationMode.igual, the
        /// table name and one parameter whose value is empty.
        /// </summary>
        private bool ValidateCode()
        {
            var parameters = new System.Collections.Generic.List<QueryParameter>();
            parameters.Add((new QueryParameter()
            {
                Name = StringTable.Get(-598094904),
                Value = string.Empty
            }));
            return this.lookup.ExecuteUpdate(this.form, StringTable.Get(-598094904), this.form.GetFieldValue(StringTable.Get(-598094904)), 2, ValidationMode.igual, this.form.TableName, parameters);
        }

        /// <summary>
        /// Saves the record in one transaction. The key from codeBox feeds the WHERE-style
        /// condition through keyParameters, the field values are staged on the query, and the
        /// operation runs according to form.Mode. A negative count means failure and leads to a
        /// rollback, and the method returns true only when a non-negative count was committed.
        /// </summary>
        private bool Save()
        {
            string condition = StringTable.Get(-598092303);
            var keyParameters = new System.Collections.Generic.List<QueryParameter>();
            keyParameters.Add((new QueryParameter()
            {
                Name = StringTable.Get(-598094904),
                Value = this.codeBox.Text
            }));
            Shared.MyQuery query = this.connection.AddQuery(StringTable.Get(-598092411) + condition, keyParameters, true);
            DbTransaction transaction = this.connection.BeginTransaction();
            // Staged field information is cleared before the FieldPut calls, so the insert or
            // update below is built from the values put here.
            query.ClearFieldsInfo();
            // The key column is written only on insert. In edit and delete the key reaches the
            // statement solely through keyParameters.
            if (this.form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598094904), this.codeBox.Text);
            }
            query.FieldPut(StringTable.Get(-598131886), this.nameBox.Text);
            query.FieldPut(StringTable.Get(-598092345), this.phoneBox.Text);
            query.FieldPut(StringTable.Get(-598092331), this.emailBox.Text);
            query.FieldPut(StringTable.Get(-598092317), this.addressBox.Text);
            query.FieldPut(StringTable.Get(-598163089), this.noteBox.Text);
            int num;
            if (this.form.Mode == EditMode.Insert)
            {
                num = query.Insert(this.form.TableName, transaction);
            }
            else if (this.form.Mode == EditMode.Edit)
            {
                num = query.Update(this.form.TableName, condition, keyParameters, transaction);
            }
            else
            {
                // Any mode other than Insert and Edit deletes. A usage query first runs inside the
                // same transaction, with the code as its parameter.
                var usageParameters = new System.Collections.Generic.List<QueryParameter>();
                usageParameters.Add((new QueryParameter()
                {
                    Name = StringTable.Get(-598209589),
                    Value = this.codeBox.Text
                }));
                Shared.MyQuery usageQuery = this.connection.AddQuery(transaction, StringTable.Get(-598092379), usageParameters, true);
                // The delete runs only when the usage query's Status is false. Otherwise num
                // becomes -1, which sends the code to the rollback branch and makes Save return
                // false.
                if (!usageQuery.Status)
                {
                    num = query.Delete(this.form.TableName, condition, keyParameters, transaction);
                }
                else
                {
                    num = -1;
                }
                // The usage query is freed in both branches before the transaction is committed or
                // rolled back.
                usageQuery.FreeQuery();
            }
            if (num >= 0)
            {
                // NeedsRefresh holds the commit result. A failed commit sets num to -1, so Save
                // reports failure even though the statement itself succeeded.
                this.view.NeedsRefresh = this.connection.Commit(transaction);
                if (!this.view.NeedsRefresh)
                {
                    num = -1;
                }
                else if (!this.hasParentView && this.view.PendingAction == EditMode.Insert)
                {
                    this.session.Id = this.codeBox.Text;
                    this.session.SetTag(this.nameBox.Text);
                    this.view.NeedsRefresh = this.hasParentView;
                }
                else
                {
                    // With a parent view, or in any mode other than insert, the parent's grid is
                    // reloaded after a successful commit.
                    this.view.RefreshGrid();
                }
            }
            else
            {
                // Reached for a negative count, including a delete blocked by the usage check.
                this.connection.Rollback(transaction);
            }
            // The main query is freed on every path before the result is returned.
            query.FreeQuery();
            return num >= 0;
        }

        /// <summary>
        /// Edit and Delete lock the key editor so the record being changed keeps its key. Delete
        /// also disables every field, leaving the form read-only while the user confirms. Insert
        /// leaves all editors enabled. The method always returns true.
        /// </summary>
        private bool OnFormLoaded()
        {
            if (this.form.Mode == EditMode.Edit || this.form.Mode == EditMode.Delete)
            {
                this.form.Fields[this.form.IndexOfField(StringTable.Get(-598094904))].Editor.IsEnabled = false;
                if (this.form.Mode == EditMode.Delete)
                {
                    foreach (InputField field in this.form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the same IdentityHolder instance that Save fills; its values are set only after
        /// a standalone insert succeeds.
        /// </summary>
        public IdentityHolder GetSession()
        {
            return this.session;
        }
    }

    public sealed partial class NoteEditWindow : BaseWindow
    {
        /// <summary>
        /// Either the caller's view or a private one created in insert mode; Save sets NeedsRefresh
        /// on it.
        /// </summary>
        private readonly QueryView view;
        private FormController form;
        private readonly bool hasParentView;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Set by Save only after a committed insert in a window with no parent view, and read by
        /// callers through GetSession.
        /// </summary>
        private readonly IdentityHolder session = new IdentityHolder();

        public NoteEditWindow(QueryView parentView)
        {
            this.InitializeComponent();
            // As in the record window, a null parent makes this window create its own view forced
            // to Insert.
            if (parentView != null)
            {
                this.view = parentView;
                this.hasParentView = true;
            }
            else
            {
                this.view = new QueryView(this, this.strings.Localize(StringTable.Get(-598054071)))
                {
                    PendingAction = EditMode.Insert
                };
                this.hasParentView = false;
            }
            this.Setup(this.view);
        }

        private void Setup(QueryView source)
        {
            string code;
            // Indexed with (int)PendingAction below, so the mode must convert to 0, 1 or 2.
            string[] modeTitles = new string[]
            {
                this.strings.Localize(StringTable.Get(-598084967)), this.strings.Localize(StringTable.Get(-598084972)), this.strings.Localize(StringTable.Get(-598084957))
            };
            if (source.PendingAction == EditMode.Insert)
            {
                code = string.Empty;
            }
            else
            {
                code = source.GetSelectedValue(StringTable.Get(-598084836));
            }
            base.Title = source.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int)source.PendingAction];
            // Wires the same kind of controller as the record window, with this window's table
            // name and callbacks.
            this.form = new FormController
            {
                TableName = StringTable.Get(-598084808),
                Window = this,
                OnLoad = new LoadHandler(this.OnFormLoaded),
                Mode = source.PendingAction,
                OnSave = new SaveHandler(this.Save),
                ButtonBar = this.buttonBar,
                SaveButton = this.saveButton
            };
            // The key field validates through ValidateCode and binds F1 to ShowLookup. The single
            // note field below is required.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598084836), code, new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.ShowLookup)
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598084822), (source.PendingAction == EditMode.Insert) ? string.Empty : source.GetSelectedValue(StringTable.Get(-598084822)), new ValidationHandler(this.form.ValidateRequired), this.noteLabel, this.noteBox, null, null));
            this.form.Start();
        }

        /// <summary>
        /// Opens a modal LookupDialog keyed on this window's code column that writes into codeBox.
        /// It always returns true.
        /// </summary>
        private bool ShowLookup()
        {
            var keyFields = new System.Collections.Generic.List<string>();
            keyFields.Add(StringTable.Get(-598084836));
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598084862), keyFields, this.codeBox, DialogMode.simples)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same pattern as the record window's key check, but it passes 1 and
        /// ValidationMode.decimalx to ExecuteUpdate.
        /// </summary>
        private bool ValidateCode()
        {
            System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
            parameters.Add((new QueryParameter()
            {
                Name = StringTable.Get(-598084836),
                Value = string.Empty
            }));
            return this.lookup.ExecuteUpdate(this.form, StringTable.Get(-598084836), this.form.GetFieldValue(StringTable.Get(-598084836)), 1, ValidationMode.decimalx, this.form.TableName, parameters);
        }

        /// <summary>
        /// Stages the key (on insert only) and the note, then inserts, updates or deletes inside
        /// one transaction. Unlike the record window, the delete branch runs no usage query first.
        /// </summary>
        private bool Save()
        {
            string condition = StringTable.Get(-598054078);
            var keyParameters = new System.Collections.Generic.List<QueryParameter>();
            keyParameters.Add((new QueryParameter()
            {
                Name = StringTable.Get(-598084836),
                Value = this.codeBox.Text
            }));
            Shared.MyQuery query = this.connection.AddQuery(StringTable.Get(-598054058) + condition, keyParameters, true);
            DbTransaction transaction = this.connection.BeginTransaction();
            query.ClearFieldsInfo();
            if (this.form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598084836), this.codeBox.Text);
            }
            query.FieldPut(StringTable.Get(-598084822), this.noteBox.Text);
            int num;
            if (this.form.Mode == EditMode.Insert)
            {
                num = query.Insert(this.form.TableName, transaction);
            }
            else if (this.form.Mode == EditMode.Edit)
            {
                num = query.Update(this.form.TableName, condition, keyParameters, transaction);
            }
            else
            {
                num = query.Delete(this.form.TableName, condition, keyParameters, transaction);
            }
            // A non-negative count is committed, and a failed commit turns num into -1. In a
            // standalone insert the session receives the key and note text, and NeedsRefresh is
            // reset to false; otherwise the parent grid is refreshed.
            if (num >= 0)
            {
                this.view.NeedsRefresh = this.connection.Commit(transaction);
                if (!this.view.NeedsRefresh)
                {
                    num = -1;
                }
                else if (!this.hasParentView && this.view.PendingAction == EditMode.Insert)
                {
                    this.session.Id = this.codeBox.Text;
                    this.session.SetTag(this.noteBox.Text);
                    this.view.NeedsRefresh = this.hasParentView;
                }
                else
                {
                    this.view.RefreshGrid();
                }
            }
            else
            {
                // A negative count from the insert, update or delete rolls the transaction back.
                this.connection.Rollback(transaction);
            }
            query.FreeQuery();
            return num >= 0;
        }

        /// <summary>
        /// Edit and Delete disable the key editor, and Delete also disables every other field; the
        /// method always returns true.
        /// </summary>
        private bool OnFormLoaded()
        {
            if (this.form.Mode == EditMode.Edit || this.form.Mode == EditMode.Delete)
            {
                this.form.Fields[this.form.IndexOfField(StringTable.Get(-598084836))].Editor.IsEnabled = false;
                if (this.form.Mode == EditMode.Delete)
                {
                    foreach (InputField field in this.form.Fields)
                    {
                        field.Editor.IsEnabled = false;
                    }
                }
            }
            return true;
        }

        public IdentityHolder GetSession()
        {
            return this.session;
        }
    }

    public sealed partial class SelectionPanel : System.Windows.Controls.UserControl
    {
        private ReportBuilder builder = new ReportBuilder();

        /// <summary>
        /// Each combo box gets the Items collection of a freshly built ItemSource, so the two boxes
        /// never share a list.
        /// </summary>
        public SelectionPanel()
        {
            this.InitializeComponent();
            this.primaryBox.ItemsSource = this.LoadPrimaryItems().Items;
            this.secondaryBox.ItemsSource = this.LoadSecondaryItems().Items;
        }

        /// <summary>
        /// Stores the primary box's selected value under its own SaveEntry key. The same key read
        /// back in OnLoaded restores the choice.
        /// </summary>
        private void OnPrimaryChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.builder != null)
            {
                this.builder.SaveEntry(StringTable.Get(-598199988), StringTable.Get(-598195472), (string)this.primaryBox.SelectedValue, null);
            }
        }

        /// <summary>
        /// Same as OnPrimaryChanged, but for the secondary box and under a different SaveEntry key.
        /// </summary>
        private void OnSecondaryChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.builder != null)
            {
                this.builder.SaveEntry(StringTable.Get(-598026116), StringTable.Get(-598195472), (string)this.secondaryBox.SelectedValue, null);
            }
        }

        /// <summary>
        /// Calling SaveEntry with only a key returns the stored text. The stored text is compared
        /// with the second item's key: equal selects index 1, and anything else, including nothing
        /// stored, selects index 0. For example, a stored value equal to the primary list's second
        /// Item gives primaryBox.SelectedIndex 1.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.builder != null)
            {
                // The index choice relies on the item order in LoadPrimaryItems, where the item
                // compared here is added second.
                this.primaryBox.SelectedIndex = ((this.builder.SaveEntry(StringTable.Get(-598199988), null, null, null) != StringTable.Get(-598183685)) ? 0 : 1);
                this.secondaryBox.SelectedIndex = ((this.builder.SaveEntry(StringTable.Get(-598026116), null, null, null) != StringTable.Get(-598026228)) ? 0 : 1);
            }
        }

        /// <summary>
        /// Builds a new two-item list. Item holds the raw key that is saved and compared, and Desc
        /// holds the localized label shown to the user. The second item's key must match the
        /// comparison in OnLoaded.
        /// </summary>
        public SelectionPanel.ItemSource LoadPrimaryItems()
        {
            LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
            SelectionPanel.ItemSource source = new SelectionPanel.ItemSource
            {
                Items = new ObservableCollection<LookupItem>()
            };
            if (strings != null)
            {
                source.Items.Add(new LookupItem
                {
                    Item = StringTable.Get(-598130269),
                    Desc = strings.Localize(StringTable.Get(-598130243))
                });
                source.Items.Add(new LookupItem
                {
                    Item = StringTable.Get(-598183685),
                    Desc = strings.Localize(StringTable.Get(-598130624))
                });
            }
            return source;
        }

        /// <summary>
        /// Same shape as LoadPrimaryItems. Its second item's key is the one OnLoaded compares with
        /// secondaryBox's stored value.
        /// </summary>
        public SelectionPanel.ItemSource LoadSecondaryItems()
        {
            LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
            SelectionPanel.ItemSource source = new SelectionPanel.ItemSource
            {
                Items = new ObservableCollection<LookupItem>()
            };
            if (strings != null)
            {
                source.Items.Add(new LookupItem
                {
                    Item = StringTable.Get(-598181662),
                    Desc = strings.Localize(StringTable.Get(-598026215))
                });
                source.Items.Add(new LookupItem
                {
                    Item = StringTable.Get(-598026228),
                    Desc = strings.Localize(StringTable.Get(-598026195))
                });
            }
            return source;
        }

        /// <summary>
        /// Thin holder around an ObservableCollection; the constructor binds its Items to a combo
        /// box.
        /// </summary>
        public sealed class ItemSource
        {
            public ObservableCollection<LookupItem> Items
            {
                get
                {
                    return this.items;
                }
                set
                {
                    this.items = value;
                }
            }

            private ObservableCollection<LookupItem> items;
        }
    }

    public sealed partial class ReportWindow10 : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly DataLookup lookup = new DataLookup();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private string code = string.Empty;
        private string name = string.Empty;
        private string filter = string.Empty;
        private string extraFilter = string.Empty;
        private int option;
        private FormController form;
        /// <summary>
        /// Filled from builder.GetRegionOptions in OnFormLoaded and bound to formatBox; Print casts
        /// the selected entry back to LookupItem.
        /// </summary>
        private System.Collections.Generic.List<LookupItem> formatOptions;
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly ReportBuilder builder = new ReportBuilder();
        /// <summary>
        /// A new printer is created on each Print call in which both the checked-id list and the
        /// template are non-empty.
        /// </summary>
        private ReportPrinter printer;
        /// <summary>
        /// Read from the builder in Setup; ReportYear parses it to pick the default date range, and
        /// FillReportRows receives it unparsed.
        /// </summary>
        private string yearText;
        private string fileTag;
        private DateTime printedAt;
        private string template;
        /// <summary>
        /// Row 999 and the four margins are set in both constructors. Of these, only GetLeft is
        /// read here, and it is passed to ReportPrinter.
        /// </summary>
        private GridRow pageLayout;

        /// <summary>
        /// The fields are assigned before InitializeComponent and Setup. The window is owned by the
        /// application's main window and shown modelessly, so the constructor returns as soon as it
        /// is open.
        /// </summary>
        public ReportWindow10(string code, string name, string filter, string extraFilter, int option)
        {
            this.pageLayout = new GridRow
            {
                Row = 999
            };
            this.pageLayout.SetRight(4);
            this.pageLayout.SetLeft(195);
            this.pageLayout.SetTop(270);
            this.pageLayout.SetBottom(0);
            this.code = code;
            this.name = name;
            this.option = option;
            this.filter = filter;
            this.extraFilter = extraFilter;
            this.InitializeComponent();
            base.Owner = Application.Current.MainWindow;
            this.Setup();
            base.Show();
        }

        /// <summary>
        /// Leaves code, name and option at their defaults. The caller supplies the owner, which is
        /// set before InitializeComponent.
        /// </summary>
        public ReportWindow10(Window owner, string filter, string extraFilter)
        {
            this.pageLayout = new GridRow
            {
                Row = 999
            };
            this.pageLayout.SetRight(4);
            this.pageLayout.SetLeft(195);
            this.pageLayout.SetTop(270);
            this.pageLayout.SetBottom(0);
            base.Owner = owner;
            this.InitializeComponent();
            this.filter = filter;
            this.extraFilter = extraFilter;
            this.Setup();
            base.Show();
        }

        /// <summary>
        /// The constructor already calls Show, so no reference is kept. The caller always gets an
        /// empty string back.
        /// </summary>
        public static string OpenReport(QueryView view)
        {
            new ReportWindow10(view.ActiveWindow, string.Empty, string.Empty);
            return string.Empty;
        }

        /// <summary>
        /// yearText and fileTag are read before the fields are created because the start and end
        /// dates depend on ReportYear, and Print uses fileTag.
        /// </summary>
        private void Setup()
        {
            this.yearText = this.builder.SaveEntry(StringTable.Get(-598187662), null, null, null);
            this.fileTag = this.builder.SaveEntry(StringTable.Get(-598180885), null, null, null);
            // View mode with an empty table name. Print serves as the save callback, and the
            // options panel's close button is the form's save button.
            this.form = new FormController
            {
                TableName = string.Empty,
                Window = this,
                OnLoad = new LoadHandler(this.OnFormLoaded),
                Mode = EditMode.View,
                OnSave = new SaveHandler(this.Print),
                ButtonBar = null,
                SaveButton = this.options.closeButton
            };
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598193154), DateTime.Now, this.strings.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.form.ValidateDate), this.rangeLabel, this.rangeBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.form.PickDate)
                }
            }, null));
            // The start date defaults to 1 January and the end date to 31 December of ReportYear,
            // so a stored year of 0 or less gives the current calendar year.
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598193270), new DateTime(this.ReportYear(), 1, 1), this.strings.Localize(StringTable.Get(-598193253)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.form.ValidateDate), this.startLabel, this.startBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.form.PickDate)
                }
            }, null));
            this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598193235), new DateTime(this.ReportYear(), 12, 31), this.strings.Localize(StringTable.Get(-598193253)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.form.ValidateDate), this.startLabel, this.endBox, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(this.form.PickDate)
                }
            }, null));
            this.form.Start();
        }

        /// <summary>
        /// A parsed value greater than zero is used as the year; a result of 0 or less, for example
        /// from an empty setting, falls back to DateTime.Now.Year.
        /// </summary>
        private int ReportYear()
        {
            int year = this.helpers.ParseIntOrZero(this.yearText);
            return year > 0 ? year : DateTime.Now.Year;
        }

        /// <summary>
        /// Selecting index 0 gives Print a non-null SelectedItem whenever GetRegionOptions returns
        /// at least one option. The options panel's extra button is hidden for this report.
        /// </summary>
        private bool OnFormLoaded()
        {
            this.formatOptions = this.builder.GetRegionOptions();
            this.formatBox.ItemsSource = this.formatOptions;
            this.formatBox.SelectedIndex = 0;
            this.options.extraButton.Visibility = Visibility.Hidden;
            return true;
        }

        /// <summary>
        /// Builds and previews the report. It returns false on every path, whether pages were
        /// printed, nothing was selected or an exception occurred.
        /// </summary>
        private bool Print()
        {
            try
            {
                string text = this.builder.JoinCheckedIds(this.options.GetItems());
                // An empty id list skips printing entirely, with no message.
                if (text != string.Empty)
                {
                    // The output file sits in the folder of the running executable. Its name comes
                    // from a format string with the converted title appended, formatted with the
                    // converted fileTag.
                    string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598193224) + this.helpers.ConvertSymbols(base.Title), this.helpers.ConvertSymbols(this.fileTag)));
                    this.printedAt = DateTime.Now;
                    LookupItem selected = (LookupItem)this.formatBox.SelectedItem;
                    string item = selected.Item;
                    string setting = string.Empty;
                    // The selected format's Item looks up a template, and the out setting is not
                    // used afterwards. An empty template skips printing.
                    this.template = this.builder.ReadSettingValue(item, out setting);
                    if (this.template != string.Empty)
                    {
                        // The source box's value picks both the page orientation and the file-name
                        // suffix. The same StringTable key that SelectionPanel lists as its second
                        // primary item gives landscape, and any other value gives portrait.
                        this.printer = new ReportPrinter(this, base.Title, PageOrientation3.A4, PageOrientation2.Left, null, global::Alignment.Portrait, (string)this.options.sourceBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Landscape : Orientation2.Portrait, this.pageLayout.GetLeft(), path, this.helpers.ConvertSymbols(base.Title) + ((string)this.options.sourceBox.SelectedValue == StringTable.Get(-598183685) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                        this.printer.Start(true);
                        string queryFormat = StringTable.Get(-598193590);
                        // The row layout is built once from the three dates and reused for every
                        // record; each pass clears and refills it.
                        List<ReportRow2> rows = this.builder.BuildReportRows(this.form.GetDateValue(StringTable.Get(-598193154)), this.form.GetDateValue(StringTable.Get(-598193270)), this.form.GetDateValue(StringTable.Get(-598193235)));
                        Shared.MyConnect myConnect = this.connection;
                        // The checked ids are inserted straight into the SQL text through
                        // string.Format. The year is passed as a parameter read again from the
                        // builder, not taken from yearText.
                        string sql = string.Format(queryFormat, text);
                        var parameters = new System.Collections.Generic.List<QueryParameter>();
                        parameters.Add((new QueryParameter()
                        {
                            Name = StringTable.Get(-598192930),
                            Value = this.builder.SaveEntry(StringTable.Get(-598187662), null, null, null)
                        }));
                        Shared.MyQuery myQuery = myConnect.AddQuery(sql, parameters, true);
                        // Each record yields one page: rows are filled from the current record,
                        // added from index 0 for all rows.Count entries, printed with header and
                        // footer, and then a new page is started. Skip advances the query until
                        // Status turns false.
                        while (myQuery.Status)
                        {
                            this.builder.ClearRowValues(rows);
                            this.builder.FillReportRows(rows, myQuery, this.yearText, this.form.GetDateValue(StringTable.Get(-598193270)), this.form.GetDateValue(StringTable.Get(-598193235)));
                            this.printer.AddRows(this.template, rows, 0, rows.Count);
                            this.printer.PrintHeader();
                            this.printer.PrintRows();
                            this.printer.PrintFooter();
                            this.printer.NewPage();
                            myQuery.Skip();
                        }
                        // The printer is finished and closed before its page count is read. The
                        // preview opens only when at least one page was produced, so a query with
                        // no records shows nothing.
                        myQuery.FreeQuery();
                        this.printer.Finish();
                        this.printer.Close();
                        if (this.printer.PageCount() > 0)
                        {
                            this.printer.Preview();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                DialogService.ShowMessage(this, this.strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.ok);
            }
            return false;
        }
    }
}
