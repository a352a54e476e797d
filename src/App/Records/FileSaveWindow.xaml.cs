using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для FileSaveWindow.xaml
    /// </summary>
    public sealed partial class FileSaveWindow : BaseWindow
    {
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private FormController form;

        public FileSaveWindow(string hello, string bye, string login, string password, int state)
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            // Fields are registered before Show so the form is populated when the window first
            // appears.
            InitEdit();
            Show();
        }

        /// <summary>
        /// Подготовка данных формы - вывод заголовков и значений в поля формы
        /// </summary>
        private void InitEdit()
        {
            form = new FormController
            {
                TableName = string.Empty,
                OwnerWindow = this,
                OnLoad = new LoadHandler(FormLoaded),
                Mode = EditMode.Standalone,
                OnSave = new SaveHandler(SaveClick),
                InfoPanel = validationPanel,
                SaveButton = submitButton
            };
            form.Fields.Add(form.CreateField(StringTable.Get(-598085098), string.Empty, strings.Localize(StringTable.Get(-598085098)),
                StringTable.Get(-598187740), 10, 0, StringTable.Get(-598085081), new ValidationHandler(form.ValidateNotEmpty),
                fileNameLabel, fileNameBox, null, null));
            //
            form.Initialize();
        }

        /// <summary>
        /// Дозапись имени файла в файл
        /// </summary>
        /// <returns></returns>
        private bool SaveClick()
        {
            bool result = true;
            try
            {
                FileWriter writer = new FileWriter(StringTable.Get(-598088454), 512);
                // Append mode adds each saved name to the end of the file instead of replacing its
                // contents.
                writer.Open(FileMode.Append);
                // The count is the typed name's length plus 3, so it covers the whole string only
                // when the prefix is three characters long.
                writer.Write(StringTable.Get(-598084915) + fileNameBox.Text, 0, fileNameBox.Text.Length + 3);
                writer.Close();
            }
            catch (Exception ex)
            {
                // Any failure to open or write is shown to the user, and returning false tells the
                // form the save did not succeed.
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
                result = false;
            }
            return result;
        }

        private bool FormLoaded()
        {
            headerBox.Text = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598180885));
            return true;
        }
    }
}
