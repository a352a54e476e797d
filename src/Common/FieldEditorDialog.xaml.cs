using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Edits the fields of a person's card that the calling window shows in its boxes; Save writes
    /// them to the person's row and puts the new values (and the texts of the looked-up codes) back
    /// into the caller's boxes.
    /// </summary>
    public sealed partial class FieldEditorDialog : BaseWindow
    {
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly QueryView view;
        private readonly string code;
        private readonly TextBox typeBox;
        private readonly TextBox numberBox;
        private readonly TextBox dateBox;
        private readonly TextBox dateTextBox;
        private readonly TextBox ageBox;
        private readonly TextBox sexBox;
        private readonly TextBox addressBox;
        private readonly TextBox addressTextBox;
        private readonly TextBox phoneBox;
        private readonly TextBox emailBox;

        public FieldEditorDialog(QueryView view, string code, TextBox typeBox, TextBox numberBox, TextBox dateBox, TextBox dateTextBox, TextBox ageBox, TextBox sexBox, TextBox addressBox, TextBox addressTextBox, TextBox phoneBox, TextBox emailBox)
        {
            InitializeComponent();
            this.view = view;
            this.code = code;
            this.typeBox = typeBox;
            this.numberBox = numberBox;
            this.dateBox = dateBox;
            this.dateTextBox = dateTextBox;
            this.ageBox = ageBox;
            this.sexBox = sexBox;
            this.addressBox = addressBox;
            this.addressTextBox = addressTextBox;
            this.phoneBox = phoneBox;
            this.emailBox = emailBox;
            Title = Title + " " + code;
            TypeEdit.Text = typeBox.Text;
            NumberEdit.Text = numberBox.Text;
            DateEdit.Text = dateBox.Text;
            AgeEdit.Text = ageBox.Text;
            SexEdit.Text = sexBox.Text;
            AddressEdit.Text = addressBox.Text;
            PhoneEdit.Text = phoneBox.Text;
            EmailEdit.Text = emailBox.Text;
        }

        private bool Save()
        {
            DbTransaction transaction = connection.BeginTransaction();
            Shared.MyQuery query = reports.CreateByCodeQuery(code, transaction);
            int result = -1;
            if (query.Status)
            {
                query.ClearFieldsInfo();
                query.FieldPut("fldESRZ", TypeEdit.Text, true);
                query.FieldPut("fldESRO", NumberEdit.Text, true);
                query.FieldPut("fldESAD", DateEdit.Text, true);
                query.FieldPut("fldESRX", AgeEdit.Text, true);
                query.FieldPutDate("fldESYP", SexEdit.Text);
                query.FieldPut("fldESAF", AddressEdit.Text, true);
                query.FieldPut("fldESAT", PhoneEdit.Text, true);
                query.FieldPut("fldESAV", EmailEdit.Text, true);
                List<QueryParameter> key = new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-598192960), Value = code },
                    new QueryParameter { Name = StringTable.Get(-598192930), Value = reports.SaveEntry(StringTable.Get(-598187662), null, null, null) }
                };
                result = query.Update(StringTable.Get(-598204694), "`" + StringTable.Get(-598192960) + "` = ? AND `" + StringTable.Get(-598192930) + "` = ?", key, transaction);
            }
            string error = query.LastError;
            query.FreeQuery();
            if (result < 0)
            {
                connection.Rollback(transaction);
                DialogService.ShowMessage(this, Title, error, MessageIcon.Error);
                return false;
            }
            connection.Commit(transaction);
            view.NeedsRefresh = true;
            return true;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (Save())
            {
                typeBox.Text = TypeEdit.Text;
                numberBox.Text = NumberEdit.Text;
                dateBox.Text = DateEdit.Text;
                dateTextBox.Text = reports.ReadQueryValue("myconnect", "p530", DateEdit.Text, "fldESAD", null);
                ageBox.Text = AgeEdit.Text;
                sexBox.Text = SexEdit.Text;
                addressBox.Text = AddressEdit.Text;
                addressTextBox.Text = reports.ReadQueryValue("myconnect", "p531", AddressEdit.Text, "fldESAF", null);
                phoneBox.Text = PhoneEdit.Text;
                emailBox.Text = EmailEdit.Text;
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
