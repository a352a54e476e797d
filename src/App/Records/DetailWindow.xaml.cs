using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для DetailWindow.xaml
    /// </summary>
    public sealed partial class DetailWindow : BaseWindow
    {
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671)); // Работаем с базой данных
        private readonly LocalizedStrings strings = new LocalizedStrings((System.String)CommonHelpers.GetSharedValue(StringTable.Get(-598187655))); // Словарь фраз
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        private readonly QueryView view;                                   // Окно просмотра, из которого вызвана форма
        private FormController form;
        private System.String originalId;
        private System.Boolean wasActive;

        /// <summary>
        ///                                           Открыть окно из окна просмотра
        /// </summary>
        /// <param name="owner">                    Окно просмотра или null для добавления новой записи</param>
        public DetailWindow(QueryView owner)
        {
            InitializeComponent();
            if (owner != null)
            {
                view = owner;
            }
            else
            {
                view = new QueryView(this, strings.Localize(StringTable.Get(-598052139)))
                {
                    PendingAction = EditMode.Insert
                };
            }

            InitializeForm(view);
        }

        /// <summary>
        ///                                           Определить состояние вызванной формы -
        ///                                            добавление, изменение или удаление.
        /// </summary>
        /// <param name="owner">                     открывающее окно просмотра</param>
        private void InitializeForm(QueryView owner)
        {
            System.String[] titles = new System.String[] { strings.Localize(StringTable.Get(-598084967)),  // "Добавление"
                                                           strings.Localize(StringTable.Get(-598084972)),  // "Изменение"
                                                           strings.Localize(StringTable.Get(-598084957))}; // "Удаление"

            if (owner.PendingAction == EditMode.Insert)
            {
                originalId = System.String.Empty;
                wasActive = false;
            }
            else
            {
                originalId = owner.GetSelectedValue(StringTable.Get(-598084090));
                wasActive = owner.GetSelectedValue(StringTable.Get(-598052114)) == StringTable.Get(-598180542);
            }

            Title = owner.GetTitle() + StringTable.Get(-598194988) + // " - "
                    titles[(System.Int32)owner.PendingAction];

            form = new FormController
            {
                TableName = StringTable.Get(-598086680),
                Window = this,
                OnLoad = new LoadHandler(LockFields),
                Mode = owner.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                Toolbar = toolbar,
                SaveButton = saveButton
            };

            form.Fields.Add(form.CreateField(StringTable.Get(-598084090),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598084090)),
                                             new ValidationHandler(form.CheckOptional),
                                             idLabel,
                                             idBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052100),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052100)),
                                             new ValidationHandler(form.CheckRequired),
                                             nameLabel,
                                             nameBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052214),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052214)),
                                             new ValidationHandler(form.CheckRequired),
                                             codeLabel,
                                             codeBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052200),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052200)),
                                             new ValidationHandler(form.CheckOptional),
                                             addressLabel,
                                             addressBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052202),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052202)),
                                             new ValidationHandler(form.CheckOptional),
                                             cityLabel,
                                             cityBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052188),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052188)),
                                             new ValidationHandler(form.CheckOptional),
                                             stateLabel,
                                             stateBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052174),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052174)),
                                             new ValidationHandler(form.CheckOptional),
                                             zipLabel,
                                             zipBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052544),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052544)),
                                             new ValidationHandler(form.CheckOptional),
                                             phoneLabel,
                                             phoneBox,
                                             null,
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598052514),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598052514)),
                                             new ValidationHandler(form.CheckOptional),
                                             faxLabel,
                                             faxBox,
                                             null,
                                             null));

            form.Start();
        }

        /// <summary>
        ///                                          Сохранение данных
        /// </summary>
        private System.Boolean SaveRecord()
        {
            System.String table = StringTable.Get(-598052500); // Таблица
            System.Int32 rows;

            List<QueryParameter> keys = new List<QueryParameter>();
            keys.Add(CreateParameter(StringTable.Get(-598084090), idBox.Text));

            MyQuery query = connection.AddQuery(StringTable.Get(-598052496) + table, keys, true);
            DbTransaction transaction = connection.BeginTransaction();

            query.ClearFieldsInfo();

            if (form.Mode == EditMode.Insert)
            {
                //! Следующий свободный код
                MyQuery last = connection.AddQuery(transaction, StringTable.Get(-598052592), new List<QueryParameter>(), true);

                if (last.Status)
                    idBox.Text = helpers.PadNumber(helpers.ParseIntOrZero(last.FieldGet(StringTable.Get(-598129495))) + 1, 5);
                else
                    idBox.Text = StringTable.Get(-598129501);

                last.FreeQuery();

                query.FieldPut(StringTable.Get(-598084090), idBox.Text);
            }

            reports.CopyRecordFields(form, query);

            query.FieldPut(StringTable.Get(-598052114), helpers.CheckBoxToFlag(activeCheckBox));

            if (form.Mode == EditMode.Insert)
                rows = query.Insert(form.TableName, transaction);
            else if (form.Mode == EditMode.Update)
                rows = query.Update(form.TableName, table, keys, transaction);
            else
            {
                List<QueryParameter> references = new List<QueryParameter>();
                references.Add(CreateParameter(StringTable.Get(-598084076), idBox.Text));

                if (lookup.ExecuteDelete(transaction,
                                         form,
                                         form.GetCaption(StringTable.Get(-598052214)) + StringTable.Get(-598181267) + codeBox.Text,
                                         StringTable.Get(-598083062),
                                         references))
                    rows = query.Delete(form.TableName, table, keys, transaction);
                else
                    rows = -1;
            }

            if (rows >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (view.NeedsRefresh && view.GetSelectedValue(StringTable.Get(-598084090)) == originalId)
                    view.RefreshGrid();
            }
            else
                connection.Rollback(transaction);

            query.FreeQuery();

            return rows >= 0;
        }

        /// <summary>
        ///                                          Заблокировать поля при изменении и удалении
        /// </summary>
        private System.Boolean LockFields()
        {
            if (form.Mode == EditMode.Update ||
                form.Mode == EditMode.Delete)
            {
                activeCheckBox.IsChecked = wasActive;

                form.Fields[form.IndexOf(StringTable.Get(-598084090))].Editor.IsEnabled = false;

                if (form.Mode == EditMode.Delete)
                {
                    activeCheckBox.IsEnabled = false;
                    foreach (InputField field in form.Fields)
                        field.Editor.IsEnabled = false;
                }
            }
            return true;
        }

        private static QueryParameter CreateParameter(System.String name, System.String value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = name;
            parameter.Value = value;
            return parameter;
        }

    } // DetailWindow
} // App.Records
