using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для RecordEditWindow.xaml
    /// </summary>
    public sealed partial class RecordEditWindow : BaseWindow
    {
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671)); // Работаем с базой данных
        private readonly LocalizedStrings strings = new LocalizedStrings((System.String)CommonHelpers.GetSharedValue(StringTable.Get(-598187655))); // Словарь фраз
        private readonly QueryView view;                                   // Окно просмотра, из которого вызвана форма
        private readonly System.Boolean hasOwner;
        private readonly DataLookup lookup = new DataLookup();
        private readonly IdentityHolder result = new IdentityHolder();     // Введенная запись
        private FormController form;

        /// <summary>
        ///                                          Открыть окно из окна просмотра
        /// </summary>
        /// <param name="owner">                   Окно просмотра или null для добавления новой записи</param>
        public RecordEditWindow(QueryView owner)
        {
            InitializeComponent();
            if (owner != null)
            {
                view = owner;
                hasOwner = true;
            }
            else
            {
                view = new QueryView(this, strings.Localize(StringTable.Get(-598053522)))
                {
                    PendingAction = EditMode.Insert
                };
                hasOwner = false;
            }
            InitializeForm(view);
        }

        /// <summary>
        ///                                          Определить состояние вызванной формы -
        ///                                            добавление, изменение или удаление.
        /// </summary>
        /// <param name="owner">                   открывающее окно просмотра</param>
        private void InitializeForm(QueryView owner)
        {
            System.String id;

            System.String[] titles = new System.String[] { strings.Localize(StringTable.Get(-598084967)),  // "Добавление"
                                                           strings.Localize(StringTable.Get(-598084972)),  // "Изменение"
                                                           strings.Localize(StringTable.Get(-598084957))}; // "Удаление"

            if (owner.PendingAction == EditMode.Insert)
                id = System.String.Empty;
            else
                id = owner.GetSelectedValue(StringTable.Get(-598095249));

            Title = owner.GetTitle() + StringTable.Get(-598194988) + // " - "
                    titles[(System.Int32)owner.PendingAction];

            form = new FormController
            {
                TableName = StringTable.Get(-598095235),
                Window = this,
                OnLoad = new LoadHandler(LockFields),
                Mode = owner.PendingAction,
                OnSave = new SaveHandler(SaveRecord),
                Toolbar = toolbar,
                SaveButton = saveButton
            };

            form.Fields.Add(form.CreateField(StringTable.Get(-598095249),
                                             id,
                                             new ValidationHandler(ValidateId),
                                             idLabel,
                                             idBox,
                                             new List<ShortcutBinding2>
                                             {
                                                 new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(OpenPicker) }
                                             },
                                             null));

            form.Fields.Add(form.CreateField(StringTable.Get(-598135411),
                                             owner.PendingAction == EditMode.Insert ? System.String.Empty : owner.GetSelectedValue(StringTable.Get(-598135411)),
                                             new ValidationHandler(form.CheckRequired),
                                             nameLabel,
                                             nameBox,
                                             null,
                                             null));

            form.Start();
        }

        /// <summary>
        ///                                          Выбор из существующего списка
        /// </summary>
        private System.Boolean OpenPicker()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598095275),
                                                   new List<System.String> { StringTable.Get(-598095249) },
                                                   idBox,
                                                   DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        ///                                          Проверка правильности заполнения кода
        /// </summary>
        private System.Boolean ValidateId()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(CreateParameter(StringTable.Get(-598095249), System.String.Empty));

            return lookup.ExecuteUpdate(form,
                                        StringTable.Get(-598095249),
                                        form.GetCaption(StringTable.Get(-598095249)),
                                        3,
                                        ValidationMode.Text,
                                        form.TableName,
                                        parameters);
        }

        /// <summary>
        ///                                          Сохранение данных
        /// </summary>
        private System.Boolean SaveRecord()
        {
            System.String table = StringTable.Get(-598053509);
            System.Int32 rows;

            List<QueryParameter> keys = new List<QueryParameter>();
            keys.Add(CreateParameter(StringTable.Get(-598095249), idBox.Text));

            MyQuery query = connection.AddQuery(StringTable.Get(-598053617) + table, keys, true);
            DbTransaction transaction = connection.BeginTransaction();

            query.ClearFieldsInfo();

            if (form.Mode == EditMode.Insert)
                query.FieldPut(StringTable.Get(-598095249), idBox.Text);

            query.FieldPut(StringTable.Get(-598135411), nameBox.Text);

            if (form.Mode == EditMode.Insert)
                rows = query.Insert(form.TableName, transaction);
            else if (form.Mode == EditMode.Update)
                rows = query.Update(form.TableName, table, keys, transaction);
            else
            {
                List<QueryParameter> references = new List<QueryParameter>();
                references.Add(CreateParameter(StringTable.Get(-598118918), idBox.Text));

                if (lookup.ExecuteDelete(transaction,
                                         form,
                                         form.GetCaption(StringTable.Get(-598095249)) + StringTable.Get(-598181267) + idBox.Text,
                                         StringTable.Get(-598204694),
                                         references))
                    rows = query.Delete(form.TableName, table, keys, transaction);
                else
                    rows = -1;
            }

            if (rows >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                if (!view.NeedsRefresh)
                    rows = -1;
                else if (!hasOwner && view.PendingAction == EditMode.Insert)
                {
                    result.Id = idBox.Text;
                    result.SetTag(nameBox.Text);
                    view.NeedsRefresh = hasOwner;
                }
                else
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
                form.Fields[form.IndexOf(StringTable.Get(-598095249))].Editor.IsEnabled = false;
                if (form.Mode == EditMode.Delete)
                {
                    foreach (InputField field in form.Fields)
                        field.Editor.IsEnabled = false;
                }
            }

            return true;
        }

        /// <summary>
        ///                                          Получить введенную запись
        /// </summary>
        public IdentityHolder GetRecord()
        {
            return result;
        }

        private static QueryParameter CreateParameter(System.String name, System.String value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = name;
            parameter.Value = value;
            return parameter;
        }

    } // RecordEditWindow
}
