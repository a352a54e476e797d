/*
 * Edits one key/value record in a dialog that can add, update or delete it through a
 * FormController. The constructor takes the caller's QueryView or, when none is given, makes its
 * own in Add mode. BuildForm then registers the key and value fields and hooks OnFormLoaded and
 * SaveRecord into the controller. OnFormLoaded locks editors to match the mode. SaveRecord writes
 * the change inside one transaction, commits it or rolls it back, and tells the QueryView whether
 * its grid needs a refresh.
 */
using System.Collections.Generic;
using System.Windows;
using Input = System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for KAccess.xaml
    /// </summary>
    public sealed partial class RecordEditWindow13 : BaseWindow
    {
        #region - Properties and Fields -

        // استفاده از ماژول های مورد نیاز
        private readonly MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Used by ValidateKey to check the typed key against the data source.
        /// </summary>
        private readonly DataLookup lookup = new DataLookup();

        // مدیریت فرم
        private readonly QueryView context;
        /// <summary>
        /// Created in BuildForm; its Mode is the view's PendingAction, and SaveRecord and
        /// OnFormLoaded branch on it.
        /// </summary>
        private FormController form;
        /// <summary>
        /// True only when a caller's view was passed in; SaveRecord uses it to decide whether that
        /// view must be refreshed.
        /// </summary>
        private bool isExisting = false;
        #endregion

        #region - Constructors -

        public RecordEditWindow13(QueryView mInfo)
        {
            this.InitializeComponent();

            // مسیریابی مقادیر
            if (mInfo != null)
            {
                this.context = mInfo;
                this.isExisting = true;
            }
            else
            {
                // Without a caller's view, the window makes its own, always in Add mode.
                this.context = new QueryView(
                    this,
                    this.strings.Localize(StringTable.Get(-598096928))
                );
                this.context.PendingAction = EditMode.Add;
                this.isExisting = false;
            }
            
            // ایجاد فرم
            this.BuildForm(this.context);
        }

        #endregion

        #region - Event Handling -

        /// <summary>
        /// Sets the window title to the view's title, a fixed string and one of three localized
        /// words picked by the numeric value of PendingAction, so that value must be 0, 1 or 2. It
        /// then configures the controller and its fields.
        /// </summary>
        private void BuildForm(QueryView mInfo)
        {
            // بارگذاری داده ها در فرم
            string[] words = new string[]
            {
                this.strings.Localize(StringTable.Get(-598084967)),
                this.strings.Localize(StringTable.Get(-598084972)), 
                this.strings.Localize(StringTable.Get(-598084957)) 
            };

            // ست کردن مقدار
            string cellName = mInfo.GetSelectedValue(StringTable.Get(-598204997));
            // In Add mode the key starts empty; in every other mode it is read from the view's
            // selected row.
            if (mInfo.PendingAction == EditMode.Add)
            {
                cellName = string.Empty;
            }
            else
            {
                cellName = mInfo.GetSelectedValue(StringTable.Get(-598204997));
            }

            // ست کردن عنوان نمایشی
            this.Title = mInfo.GetTitle() + StringTable.Get(-598194988) + words[(int)mInfo.PendingAction];

            
            // مقداردهی اولیه
            this.form = new FormController()
            {
                SourceName = StringTable.Get(-598205360),
                OwnerWindow = this,
                OnLoad = new LoadHandler(this.OnFormLoaded),
                Mode = mInfo.PendingAction,
                OnSave = new SaveHandler(this.SaveRecord),
                InfoPanel = this.browseControl,
                SaveButton = this.saveButton
            };

            // Key field: validated by ValidateKey, and pressing F1 in its editor opens the key
            // lookup.
            this.form.Fields.Add(
                this.form.CreateField(
                    StringTable.Get(-598204997),
                    cellName,
                    new ValidationHandler(this.ValidateKey),
                    this.nameLabel,
                    this.nameBox,
                    new List<ShortcutBinding2>()
                    {
                        new ShortcutBinding2() {
                            key = Input.Key.F1,
                            handler = new KeyHandler(this.ShowKeyLookup)
                        }
                    },
                    null
                )
            );

            // Value field: filled from the selected row except in Add mode, and validated by the
            // controller's own ValidateField.
            this.form.Fields.Add(
                this.form.CreateField(
                    StringTable.Get(-598205331),
                    mInfo.PendingAction == EditMode.Add ? string.Empty : mInfo.GetSelectedValue(StringTable.Get(-598205331)),
                    new ValidationHandler(this.form.ValidateField),
                    this.valueLabel,
                    this.valueBox,
                    null,
                    null
                )
            );
            // Build runs after both fields are added, so the controller works with the full field
            // list.
            this.form.Build();
        }

        // فراخوانی جدول مربوط به 
        private bool ShowKeyLookup()
        {
            // Opens a modal lookup on one column that pushes the chosen value into nameBox; the
            // method returns true whatever the user does.
            LookupDialog iInFo = new LookupDialog(
                StringTable.Get(-598205023),
                new List<string>() { 
                    StringTable.Get(-598204997)
                },
                this.nameBox,
                DialogMode.Push
            );
            iInFo.Owner = this;
            iInFo.ShowDialog();
            return true;
        }

        private bool ValidateKey()
        {
            List<QueryParameter> selArgs1 = new List<QueryParameter>()
            {
                new QueryParameter() {
                    Name = StringTable.Get(-598204997),
                    Value = string.Empty
                }
            };
            // Hands the check to DataLookup with the current key text, the source name and one key
            // parameter whose value is empty; its result is the validation result.
            return this.lookup.ExecuteUpdate(
                this.form,
                StringTable.Get(-598204997),
                this.form.GetFieldText(StringTable.Get(-598204997)),
                4,
                ValidationMode.Column,
                this.form.SourceName,
                selArgs1
            );
        }

        // پردازش موجودیت ایجاد شده در مدل
        private bool SaveRecord()
        {
            string tableName = StringTable.Get(-598096899);

            // ایجاد لیست مورد نظر
            List<QueryParameter> whereInfo = new List<QueryParameter>();
            // This is the same list as whereInfo, so the key condition added here is also the
            // filter for Update and Delete.
            List<QueryParameter> whereFields = whereInfo;
            whereFields.Add(new QueryParameter()
            {
                Name = StringTable.Get(-598204997),
                Value = this.nameBox.Text
            });

            // ایجاد شئ مورد نظر
            Shared.MyQuery dbquery = this.connection.AddQuery(
                    StringTable.Get(-598097023) + tableName,
                    whereInfo,
                    true
            );
            // Every write below, and the delete check, runs inside this transaction, which is
            // committed or rolled back at the end.
            DbTransaction mnConnect = this.connection.BeginTransaction();

            dbquery.ClearFieldsInfo();
            
            // The key is written only on Add. On Update it serves only as the filter, and
            // OnFormLoaded has already disabled its editor.
            if (this.form.Mode == EditMode.Add)
            {
                dbquery.FieldPut(
                    StringTable.Get(-598204997),
                    this.nameBox.Text
                );
            }
            dbquery.FieldPut(
                StringTable.Get(-598205331),
                this.valueBox.Text
            );

            int rst;
            // Add | Update | Delete
            if (this.form.Mode == EditMode.Add)
            {
                rst = dbquery.Insert(this.form.SourceName, mnConnect);
            }
            else if (this.form.Mode == EditMode.Update)
            {
                rst = dbquery.Update(
                    this.form.SourceName,
                    tableName,
                    whereInfo,
                    mnConnect
                );
            }
            else
            {
                // Delete path: a check query on another source first looks up the key under a
                // different column name. The row is deleted only when that query's Status is
                // false; otherwise rst becomes -1 and the transaction is rolled back.
                List<QueryParameter> checkWhere = new List<QueryParameter>();
                List<QueryParameter> checkFields = checkWhere;
                checkFields.Add(new QueryParameter()
                {
                    Name = StringTable.Get(-598192626),
                    Value = this.nameBox.Text
                });

                MyQuery mnCheck = this.connection.AddQuery(
                    mnConnect,
                    StringTable.Get(-598096991),
                    checkWhere,
                    true
                );
                if (!mnCheck.Status)
                {
                    rst = dbquery.Delete(
                        this.form.SourceName,
                        tableName,
                        whereInfo,
                        mnConnect
                    );
                }
                else
                {
                    rst = -1;
                }
                mnCheck.FreeQuery();
            }

            // Any rst of zero or more counts as success and goes on to commit; a negative rst
            // rolls the transaction back.
            if (rst >= 0)
            {
                // پردازش جدول
                this.context.NeedsRefresh = this.connection.Commit(mnConnect);
                // When Commit reports failure, rst becomes -1, so the method returns false.
                if (!this.context.NeedsRefresh)
                {
                    rst = -1;
                }
                else if (!this.isExisting && this.context.PendingAction == EditMode.Add)
                {
                    // A record added from a window that built its own view clears NeedsRefresh,
                    // because isExisting is false there. Every other successful save refreshes the
                    // caller's grid.
                    this.context.NeedsRefresh = this.isExisting;
                }
                else
                {
                    this.context.RefreshGrid();
                }
            }
            else
            {
                this.connection.Rollback(mnConnect);
            }

            // The query is freed on every path before the outcome is returned: true when rst is
            // zero or more.
            dbquery.FreeQuery();
            return rst >= 0;
        }

        private bool OnFormLoaded()
        {
            if (this.form.Mode == EditMode.Update ||
                this.form.Mode == EditMode.Delete)
            {
                // In Update and Delete the key cannot be edited, because it identifies the row
                // being changed.
                this.form.Fields[this.form.IndexOfField(StringTable.Get(-598204997))].Editor.IsEnabled = false;

                if (this.form.Mode == EditMode.Delete)
                {
                    // In Delete mode every field is shown read-only, the key included.
                    foreach (InputField item in this.form.Fields)
                    {
                        item.Editor.IsEnabled = false;
                    }
                }
            }
            // Always returns true, so loading is never stopped here.
            return true;
        }
        #endregion
    }
}
