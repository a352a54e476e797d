using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records {
    /// <summary>
    /// Логика взаимодействия для RecordEditorWindow5.xaml
    /// </summary>
    public sealed partial class RecordEditorWindow5 : BaseWindow {
        #region Поля, свойства
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671)); //Объект для работы с БД.
        private FormController form;

        private readonly QueryView queryView;
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private Shared.MyQuery query;
        private string parentKeyA;
        private string parentKeyB;
        private string parentKeyC;
        private string recordType;
        private readonly CommonHelpers helpers = new CommonHelpers();
        private List<LookupItem> typeItems;
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        private readonly DataLookup lookup = new DataLookup();
        #endregion
        #region Конструкторы, деструкторы
        public RecordEditorWindow5(QueryView view) {
            InitializeComponent();

            queryView = view;
            LoadRecord(queryView);

        }

        #endregion
        #region Методы

        private void LoadRecord(QueryView view) {
            string[] modeTitles = new[] { localizer.Localize(StringTable.Get(-598084967)), localizer.Localize(StringTable.Get(-598084972)), localizer.Localize(StringTable.Get(-598084957)) };
            Title = view.GetTitle() + StringTable.Get(-598194988) + modeTitles[(int) view.PendingAction];

            if (view.PendingAction != EditMode.Insert) {
                query = reportBuilder.BuildFiveFieldQuery(view.GetSelectedValue(StringTable.Get(-598192230)),
                    view.GetSelectedValue(StringTable.Get(-598179845)),
                    view.GetSelectedValue(StringTable.Get(-598179959)),
                    view.GetSelectedValue(StringTable.Get(-598183914)),
                    view.GetSelectedValue(StringTable.Get(-598180127)));
                parentKeyA = query.FieldGet(StringTable.Get(-598192230));
                parentKeyB = query.FieldGet(StringTable.Get(-598179845));
                parentKeyC = query.FieldGet(StringTable.Get(-598179959));
                recordType = query.FieldGet(StringTable.Get(-598183914));
            } else {
                parentKeyA = view.GetSelectedValue(StringTable.Get(-598192230));
                parentKeyB = view.GetSelectedValue(StringTable.Get(-598179845));
                parentKeyC = view.GetSelectedValue(StringTable.Get(-598179959));
                recordType = view.GetSelectedValue(StringTable.Get(-598183914));
            }

            form = new FormController {
                            TableName = StringTable.Get(-598115096),
                            Window = this,
                            OnLoad = new LoadHandler(LoadForm),
                            Mode = view.PendingAction,
                            OnSave = new SaveHandler(SaveRecord),
                            InfoPanel = ValidationPanel,
                            SaveButton = SaveButton
                        };

            form.Fields.Add(
                form.CreateField(StringTable.Get(-598180127), view.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet(StringTable.Get(-598180127)),
                    new ValidationHandler(ValidateKey), KeyLabel, KeyTextBox,
                    new List<ShortcutBinding2> {
                                     new ShortcutBinding2 {
                                                key = Key.F1,
                                                handler = new KeyHandler(ShowKeyLookup),
                                                trigger = KeyLookupButton
                                            }
                                 }));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598180492),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598180492)),
                    new ValidationHandler(form.ValidateDefault), FieldTwoLabel, FieldTwoBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598180606),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598180606)),
                    new ValidationHandler(form.ValidateDefault), FieldThreeLabel, FieldThreeBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598193102),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598193102)),
                    new ValidationHandler(form.ValidateDefault), FieldFourLabel, FieldFourBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598170104),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598170104)),
                    new ValidationHandler(form.ValidateDefault), FieldFiveLabel, FieldFiveBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598170106),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598170106)),
                    new ValidationHandler(form.ValidateDefault), FieldSixLabel, FieldSixBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598170092),
                    view.PendingAction == EditMode.Insert ? 0.00 : query.FieldGetDouble(StringTable.Get(-598170092)),
                    new ValidationHandler(form.ValidateDefault), FieldSevenLabel, FieldSevenBox, null));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598170078), view.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet(StringTable.Get(-598170078)),
                    new ValidationHandler(ValidateName), NameLabel, NameTextBox,
                    new List<ShortcutBinding2> {
                                     new ShortcutBinding2 {
                                                key = Key.F1,
                                                handler = new KeyHandler(ShowNameLookup),
                                                trigger = NameLookupButton
                                            }
                                 }));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598202014), view.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet(StringTable.Get(-598202014)),
                    new ValidationHandler(form.ValidateDefault), FieldNineLabel, FieldNineBox));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598127884), view.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet(StringTable.Get(-598127884)),
                    new ValidationHandler(form.ValidateDefault), FieldTenLabel, FieldTenBox));
            form.Fields.Add(
                form.CreateField(StringTable.Get(-598127998), view.PendingAction == EditMode.Insert ? string.Empty : query.FieldGet(StringTable.Get(-598127998)),
                    new ValidationHandler(form.ValidateDefault), FieldElevenLabel, FieldElevenBox));
            form.Initialize();
            if (view.PendingAction != EditMode.Insert) {
                query.FreeQuery();
            }
        }

        private bool ShowKeyLookup() {
            var dialog = new LookupDialog(StringTable.Get(-598203763), new List<DialogField> {
                                                                            new DialogField {
                                                                                       FieldName = StringTable.Get(-598203769),
                                                                                       Target = KeyTextBox
                                                                                   },
                                                                            new DialogField {
                                                                                       FieldName = StringTable.Get(-598180097),
                                                                                       Target = KeyMessageBox
                                                                                   }
                                                                        },
                DialogMode.MinMax) {
                          Owner = this
                      };
            dialog.ShowDialog();

            return true;
        }

        private bool ValidateKey() {
            var parameters = new List<QueryParameter> {
                                      new QueryParameter { Name = StringTable.Get(-598203769), Value = string.Empty }
                                  };
            bool isValid = lookup.ExecuteLookupValue(form, StringTable.Get(-598180127), form.GetFieldValue(StringTable.Get(-598180127)), 4, ValidationMode.Equa, StringTable.Get(-598199333), parameters,
                StringTable.Get(-598180097), out var message);
            KeyMessageBox.Text = message;
            return isValid;
        }


        private bool ShowNameLookup() {
            string filter = string.Format(StringTable.Get(-598097716), KeyTextBox.Text);
            var dialog = new LookupDialog(StringTable.Get(-598097708), new List<DialogField> {
                                                                              new DialogField {
                                                                                         FieldName = StringTable.Get(-598129444),
                                                                                         Target = NameTextBox
                                                                                     },
                                                                              new DialogField {
                                                                                         FieldName = StringTable.Get(-598180197),
                                                                                         Target = NameMessageBox
                                                                                     }
                                                                          }, filter,
                DialogMode.MinMax) {
                            Owner = this
                        };
            dialog.ShowDialog();

            return true;
        }

        private bool ValidateName() {
            string message = string.Empty;
            bool isValid = NameTextBox.Text.Trim() == string.Empty || reportBuilder.LookupField(KeyTextBox.Text, NameTextBox.Text, ref message);

            NameMessageBox.Text = message;
            return isValid;
        }

        /// <summary>
        /// Вставка, обновление, удаление данных.
        /// </summary>
        /// <returns></returns>
        private bool SaveRecord() {
            string condition = StringTable.Get(-598126593);
            var parameters = new List<QueryParameter> {
                                       new QueryParameter { Name = StringTable.Get(-598192230), Value = parentKeyA },
                                       new QueryParameter { Name = StringTable.Get(-598179845), Value = parentKeyB },
                                       new QueryParameter { Name = StringTable.Get(-598179959), Value = parentKeyC },
                                       new QueryParameter { Name = StringTable.Get(-598183914), Value = (string) TypeComboBox.SelectedValue },
                                       new QueryParameter { Name = StringTable.Get(-598180127), Value = KeyTextBox.Text }
                                   };
            Shared.MyQuery saveQuery = connection.AddQuery(StringTable.Get(-598098633) + condition, parameters, true);

            var transaction = connection.BeginTransaction();
            saveQuery.ClearFieldsInfo();
            if (form.Mode == EditMode.Insert) {
                saveQuery.FieldPut(StringTable.Get(-598192230), parentKeyA);
                saveQuery.FieldPut(StringTable.Get(-598179845), parentKeyB);
                saveQuery.FieldPut(StringTable.Get(-598179959), parentKeyC);
                saveQuery.FieldPut(StringTable.Get(-598183914), (string) TypeComboBox.SelectedValue);
                saveQuery.FieldPut(StringTable.Get(-598180127), KeyTextBox.Text);
            }

            reportBuilder.CopyRecordFields(form, saveQuery);
            int result;
            if (form.Mode == EditMode.Insert) {
                result = saveQuery.Insert(form.TableName, transaction);
            } else {
                if (form.Mode == EditMode.Update) {
                    result = saveQuery.Update(form.TableName, condition, parameters, transaction);
                } else {
                    result = saveQuery.Delete(form.TableName, condition, parameters, transaction);
                }
            }

            if (result >= 0) {
                queryView.NeedsRefresh = connection.Commit(transaction);
                if (queryView.NeedsRefresh && parentKeyA == queryView.ParentView.GetSelectedValue(StringTable.Get(-598192244)) &&
                    parentKeyB == queryView.ParentView.GetSelectedValue(StringTable.Get(-598192216)) &&
                    parentKeyC == queryView.ParentView.GetSelectedValue(StringTable.Get(-598193138)) &&
                    recordType == queryView.ParentView.GetSelectedValue(StringTable.Get(-598192218))) {
                    queryView.RefreshGrid();
                }
            } else connection.Rollback(transaction);

            saveQuery.FreeQuery();

            return result >= 0;
        }

        private bool LoadForm() {
            typeItems = reportBuilder.BuildChoiceOptions(false);
            TypeComboBox.ItemsSource = typeItems;

            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete) {
                string message = string.Empty;
                TypeComboBox.SelectedIndex = helpers.FindItemIndex(recordType, typeItems);
                KeyMessageBox.Text = reportBuilder.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), KeyTextBox.Text, StringTable.Get(-598180097), null);
                reportBuilder.LookupField(queryView.GetSelectedValue(StringTable.Get(-598180127)), queryView.GetSelectedValue(StringTable.Get(-598170078)), ref message);
                NameMessageBox.Text = message;

                KeyTextBox.IsEnabled = false;
                KeyLookupButton.IsEnabled = false;
                TypeComboBox.IsEnabled = false;
                if (form.Mode == EditMode.Delete) {
                    NameLookupButton.IsEnabled = false;
                    foreach (InputField field in form.Fields) {
                        field.Editor.IsEnabled = false;
                    }
                }
            } else {
                TypeComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598183900), typeItems);
            }

            return true;
        }
        #endregion
    }
}
