using System;
using System.Collections.Generic;
using System.Windows;

namespace App.Records
{
    /// <summary>
    /// Edits the notes of a person (table notes: one row a line). Save writes the lines back in one
    /// transaction.
    /// </summary>
    public sealed partial class NoteEditorDialog : BaseWindow
    {
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private readonly string person;

        public NoteEditorDialog(Window owner, string person)
        {
            InitializeComponent();
            Owner = owner;
            this.person = person;
            Title = Title + " " + person;
            LoadNotes();
        }

        // The record chosen in the view (its number is the key of its notes).
        public NoteEditorDialog(QueryView view)
            : this(view.OwnerWindow, view.GetSelectedValue("fldESAE"))
        {
        }

        private List<QueryParameter> PersonParameter()
        {
            return new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598176738), Value = person } };
        }

        private void LoadNotes()
        {
            List<string> lines = new List<string>();
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598168818), PersonParameter(), true);
            while (query.Status)
            {
                lines.Add(query.FieldGet(StringTable.Get(-598176558)).Trim());
                query.Skip();
            }
            query.FreeQuery();
            NotesBox.Text = string.Join(Environment.NewLine, lines);
        }

        private bool SaveNotes()
        {
            DbTransactionHandle transaction = connection.BeginTransaction();
            int result = connection.Execute("DELETE FROM `notes` WHERE `NotePerson` = ?", PersonParameter(), transaction);
            foreach (string line in NotesBox.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (result < 0)
                {
                    break;
                }
                if (line.Trim() != string.Empty)
                {
                    List<QueryParameter> values = PersonParameter();
                    values.Add(new QueryParameter { Name = StringTable.Get(-598176558), Value = line.Trim() });
                    result = connection.Execute("INSERT INTO `notes` (`NotePerson`, `NoteText`) VALUES (?, ?)", values, transaction);
                }
            }
            if (result < 0)
            {
                connection.Rollback(transaction);
                DialogService.ShowMessage(this, Title, connection.LastError, MessageIcon.Error);
                return false;
            }
            return connection.Commit(transaction);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (SaveNotes())
            {
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
