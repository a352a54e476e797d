/*
 * Edits one account in a window: it loads the record and its permission rows into the controls,
 * and on save writes everything back in a single database transaction. LoadAccount fills the text
 * boxes, the folder combo (through LoadFolders) and the bound permissions collection. The browse
 * handlers and ApplyAll_Click change only the controls and the in-memory rows. Save_Click updates
 * or inserts the account row, deletes and re-inserts its child rows, then commits and refreshes
 * the owning QueryView, or rolls back if any step returns a negative result.
 */
using Shared;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class AccountEditWindow : BaseWindow
    {
        /// <summary>
        /// Built from the shared "Language" value and used only for the message texts in
        /// Save_Click.
        /// </summary>
        private readonly LocalizedStrings strings =
            new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
        /// <summary>
        /// Shared connection taken from the "sql" entry; every query, transaction, commit and
        /// rollback in this window goes through it.
        /// </summary>
        private MyConnect connect = (MyConnect)CommonHelpers.GetSharedValue("sql");
        private readonly CommonHelpers helpers =
            new CommonHelpers();
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        /// <summary>
        /// Bound as the list's ItemsSource, so rows added, or edited and refreshed, show directly
        /// in the window.
        /// </summary>
        private ObservableCollection<PermissionRow> permissions =
            new ObservableCollection<PermissionRow>();
        /// <summary>
        /// Code of the account being edited, passed to the constructor as passwordDB; rows whose
        /// "code" field matches it are kept as this account's permissions.
        /// </summary>
        private readonly string accountCode;
        private AccountRecord account;
        private List<LookupItem> folders;
        private readonly QueryView queryView;
        /// <summary>
        /// InitializeComponent must run before LoadAccount, because loading writes straight into
        /// the named controls.
        /// </summary>
        public AccountEditWindow(QueryView mainForm, string passwordDB)
        {
            InitializeComponent();
            queryView = mainForm;
            accountCode = passwordDB;
            LoadAccount();
        }
        private void LoadAccount()
        {
            Title = $"{Title} : {accountCode}";
            account = reportBuilder.LoadRecordDetails(null, accountCode);
            nameBox.Text = account.cbx();
            loginBox.Text = account.cbv();
            // The stored password is decoded and upper-cased; Save_Click compares and encodes the
            // upper-cased text the same way.
            passwordBox.Password = CommonHelpers.DecodeEightChars(account.cbw()).ToUpper();
            // Confirmation starts empty, so saving a non-empty password requires typing it again;
            // otherwise the mismatch message appears.
            confirmPasswordBox.Password = string.Empty;
            dataPathBox.Text = account.ccf();
            cachePathBox.Text = account.cca();
            backupPathBox.Text = account.cch();
            // A non-zero index makes LoadFolders select the folder matching the account's stored
            // value instead of the first entry.
            LoadFolders((string)CommonHelpers.GetSharedValue("DataPath"), 1);

            string Const_Get_All_Passwords = "allPasswordInfo";
            string Const_Get_Password = "PasswordInfo";

            var param = new List<QueryParameter>();
            // If the "all passwords" query reports no result, it is freed and the plain
            // "PasswordInfo" query is tried with the same empty parameter list.
            MyQuery isOk = connect.AddQuery(Const_Get_All_Passwords, param, true);
            if (!isOk.Status)
            {
                isOk.FreeQuery();
                param.Clear();
                isOk = connect.AddQuery(Const_Get_Password, param, true);
            }

            // Walks the result rows while Status stays true, with Skip advancing to the next row.
            for (; isOk.Status; isOk.Skip())
            {
                // Keeps rows belonging to this account plus rows with an empty code; the latter
                // get a code built by BuildChildCode from their code_name and desc.
                if (isOk.FieldGet("code") == accountCode || isOk.FieldGet("code") == string.Empty)
                {
                    var row = new PermissionRow
                    {
                        l1lilliIililI = isOk.FieldGet("pathname"),
                        ii1i1i1IIlll = isOk.FieldGet("filename"),
                        I1iIil1Il1II = isOk.FieldGet("code") == string.Empty ? BuildChildCode(isOk.FieldGet("code_name"), isOk.FieldGet("desc"))
                            : isOk.FieldGet("code_name"),
                        l11iIIlIi1iI1 = isOk.FieldGet("auto_backup").Length == 5
                            && isOk.FieldGet("auto_backup").Substring(0, 1) == "o",
                        l1IllliilI1li = isOk.FieldGet("auto_backup").Length == 5
                            && isOk.FieldGet("auto_backup").Substring(1, 1) == "o",
                        iilIIiiiliIl = isOk.FieldGet("auto_backup").Length == 5
                            && isOk.FieldGet("auto_backup").Substring(2, 1) == "o",
                        IiIIIiIi11lI = isOk.FieldGet("auto_backup").Length == 5
                            && isOk.FieldGet("auto_backup").Substring(3, 1) == "o",
                        IllliIiiilli = isOk.FieldGet("auto_backup").Length == 5
                            && isOk.FieldGet("auto_backup").Substring(4, 1) == "o"
                    };
                    row.cuj(isOk.FieldGet("code_name"));
                    row.cul(isOk.FieldGet("desc"));
                    permissions.Add(row);
                }
            }
            isOk.FreeQuery();

            permissionsList.ItemsSource = permissions;
        }
        /// <summary>
        /// Drops the code's trailing zeros, appends the suffix, and pads with zeros to 10
        /// characters. For example, "1200000000" with "5" gives "12" + "5" = "125", then
        /// "1250000000". An all-zero code leaves only the padded suffix, and results longer than 10
        /// are not cut.
        /// </summary>
        private string BuildChildCode(string code, string suffix)
        {
            int length = code.Length;
            while (length > 0 && code[length - 1] == '0')
            {
                length--;
            }
            return (code.Substring(0, length) + suffix).PadRight(10, '0');
        }
        /// <summary>
        /// Lists the entries in the parent of the given path. For example, "C:\data\app\" loses its
        /// trailing backslash and then its last segment, so "C:\data" is listed. The path must be
        /// non-empty, because its last character is read first.
        /// </summary>
        private void LoadFolders(string path, int index)
        {
            if (path[path.Length - 1] == '\\')
            {
                path = path.Substring(0, path.Length - 1);
            }

            int separatorIndex = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (separatorIndex >= 0)
            {
                path = path.Substring(0, separatorIndex);
            }
            folders = reportBuilder.ListDirectoryEntries(path);
            folderCombo.ItemsSource = folders;
            // Index 0 selects the first folder. Any other value is replaced by the position of the
            // account's stored folder in the new list.
            if (index != 0)
            {
                index = helpers.FindItemIndex(account.ccg(), folders, MatchMode.Exact);
            }
            // The selection is set only if the index lies within the list, so an empty folder list
            // leaves the combo unselected.
            if (folders.Count > index)
            {
                folderCombo.SelectedIndex = index;
            }
        }
        private void BrowseDataPath_Click(object sender, RoutedEventArgs e)
        {
            string path = DialogService.PromptText(this, dataPathBox.Text);
            // An empty answer from the prompt leaves the current text unchanged.
            if (path != string.Empty)
            {
                dataPathBox.Text = path;
            }
        }
        private void BrowseCachePath_Click(object sender, RoutedEventArgs e)
        {
            string path = DialogService.PromptText(this, cachePathBox.Text);
            if (path != string.Empty)
            {
                cachePathBox.Text = path;
            }
        }
        private void BrowseBackupPath_Click(object sender, RoutedEventArgs e)
        {
            string path = DialogService.PromptText(this, backupPathBox.Text);
            if (path != string.Empty)
            {
                backupPathBox.Text = path;
                // Reloads the folder list for the new backup path and selects its first entry.
                LoadFolders(path, 0);
            }
        }
        /// <summary>
        /// Copies the five checkbox states onto every permission row, in the same order the flags
        /// are parsed from auto_backup, then refreshes the list so the new values appear.
        /// </summary>
        private void ApplyAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (PermissionRow pv in permissions)
            {
                pv.l11iIIlIi1iI1 = readCheck.IsChecked.GetValueOrDefault();
                pv.l1IllliilI1li = writeCheck.IsChecked.GetValueOrDefault();
                pv.iilIIiiiliIl = deleteCheck.IsChecked.GetValueOrDefault();
                pv.IiIIIiIi11lI = executeCheck.IsChecked.GetValueOrDefault();
                pv.IllliIiiilli = adminCheck.IsChecked.GetValueOrDefault();
            }
            permissionsList.Items.Refresh();
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Both checks must pass before anything is written: a login code is required, and the
            // passwords must match ignoring case.
            if (loginBox.Text != string.Empty)
            {
                if (passwordBox.Password.ToUpper() == confirmPasswordBox.Password.ToUpper())
                {
                    string encodedPassword = CommonHelpers.EncodeEightChars(passwordBox.Password.ToUpper());
                    string queryName = "update pwd info";
                    LookupItem folder = (LookupItem)folderCombo.SelectedItem;
                    var param = new List<QueryParameter>();
                    var codeParam = new QueryParameter();
                    codeParam.Name = "code";
                    codeParam.Value = loginBox.Text;
                    param.Add(codeParam);
                    DbTransaction transaction = connect.BeginTransaction();
                    MyQuery query = connect.AddQuery(transaction, queryName, param, true);
                    // Whether the lookup found a row decides between updating that row and
                    // inserting a new one with the login code added.
                    bool exists = query.Status;
                    query.ClearFieldsInfo();
                    query.FieldPut("password", encodedPassword, true);
                    query.FieldPut("filename", nameBox.Text, true);
                    query.FieldPut("email", cachePathBox.Text, true);
                    query.FieldPut("auth_phone", dataPathBox.Text, true);
                    if (folder != null)
                    {
                        query.FieldPut("desc", folder.Desc, true);
                    }
                    query.FieldPut("edit_date", backupPathBox.Text, true);

                    int result;
                    // The update passes the code parameter and the column specification string
                    // unchanged.
                    if (exists)
                    {
                        result = query.Update("pwd_info",
                            "email-auth_phone-desc-edit_date$code-filename-password", param, transaction);
                    }
                    else
                    {
                        query.FieldPut("code", loginBox.Text);
                        result = query.Insert("pwd_info", transaction);
                    }

                    // The child rows are replaced only after the account row was written.
                    if (query.Status && result >= 0)
                    {
                        string deleteChildrenQuery = "before delete allchild";
                        string Const_Insert_Code_Child = "newAllChild";

                        param.Clear();
                        var childParam = new QueryParameter();
                        childParam.Name = "code";
                        childParam.Value = loginBox.Text;
                        param.Add(childParam);

                        // All child rows for the code are deleted first, so the inserts below
                        // never leave old and new permissions side by side.
                        result = connect.Execute(deleteChildrenQuery, param, transaction);
                        if (result >= 0)
                        {
                            param.Clear();
                            MyQuery childQuery = connect.AddQuery(transaction, Const_Insert_Code_Child, param, true);
                            foreach (PermissionRow row in permissions)
                            {
                                // Builds the five-character auto_backup string, the reverse of the
                                // parse in LoadAccount: flags true, false, true, false, false give
                                // "o-o--".
                                string autoBackup =
                                    (row.l11iIIlIi1iI1 ? "o" : "-") +
                                    (row.l1IllliilI1li ? "o" : "-") +
                                    (row.iilIIiiiliIl ? "o" : "-") +
                                    (row.IiIIIiIi11lI ? "o" : "-") +
                                    (row.IllliIiiilli ? "o" : "-");
                                childQuery.ClearFieldsInfo();
                                childQuery.FieldPut("code_name", row.I1iIil1Il1II);
                                childQuery.FieldPut("code", loginBox.Text);
                                childQuery.FieldPut("auto_backup", autoBackup);
                                childQuery.FieldPut("pathname", row.l1lilliIililI);
                                result = childQuery.Insert("child_properties", transaction);
                                // The first failed insert stops the loop and leaves result
                                // negative, which leads to the rollback below.
                                if (result < 0)
                                {
                                    break;
                                }
                            }
                            childQuery.FreeQuery();
                        }
                    }

                    query.FreeQuery();

                    // result holds the outcome of the last step attempted, so a failed delete or
                    // child insert rolls back the whole transaction, account row included.
                    if (result >= 0)
                    {
                        connect.Commit(transaction);
                        // The owning view is flagged and refreshed before the window closes, and
                        // only after a commit; after a rollback the window stays open.
                        queryView.NeedsRefresh = true;
                        queryView.RefreshGrid();
                        Close();
                    }
                    else
                    {
                        connect.Rollback(transaction);
                    }
                }
                else
                {
                    DialogService.ShowMessage(this, strings.Localize("Msg2"), strings.Localize("MBox"), MessageIcon.Information);
                }
            }
            else
            {
                DialogService.ShowMessage(this, strings.Localize("Msg2"), strings.Localize("NoInput"), MessageIcon.Information);
            }
        }
    }
}
