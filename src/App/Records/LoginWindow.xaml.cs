using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;
using Shared;
namespace App.Records
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class LoginWindow : BaseWindow
    {
        static MyConnect sql;
        static MyConnect sql1;
        QueryService queryService;
        RecordForm form;
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue("Language"));
        private readonly DataHelper helper = new DataHelper();
        private readonly string registryPath = StringTable.Get(-598088933);

        public LoginWindow()
        {
            InitializeComponent();

            initCtrl();
        }

        static string s = string.Empty;
        private void initCtrl()
        {
            form = new RecordForm
            {
                Caption = string.Empty,
                Window = this,
                LoadAction = new RefreshHandler(located),
                Mode = EditMode.IsEnterEnable,
                SaveAction = new SaveHandler(haveMenuAct),
                CancelButton = null,
                DefaultButton = loginButton
            };
            form.Fields.Add(form.CreateField("LoginInfo", string.Empty, localizer.Localize("DatabaseName"), "LoginCab_Data", 8, 0, "数据库", new ActionHandler(form.ValidateInput), userLabel, userBox, null, null));
            form.CreateField();
        }

        bool located()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(
                registryPath);
            if (rk != null)
            {
                string pwd = rk.GetValue("PWD") == null ?
                    string.Empty : rk.GetValue("PWD").ToString();
                Velsavex.ThemeLoader.LoadTheme(rk.GetValue("DATA") == null ?
                string.Empty : rk.GetValue("DATA").ToString());

                if (pwd != null && pwd.Length != 0)
                {
                    userBox.Text = pwd;
                }
                else
                {
                    userBox.Text = "sa";
                }
                rk.Close();
            }
            else
            {
                userBox.Text = "sa";
            }
            return true;
        }

        // The lines of an ini text after its section header, up to the next section
        static string ReadSection(string data, string section)
        {
            int start = data.IndexOf(section);
            if (start < 0) return string.Empty;
            start += section.Length;
            int end = data.IndexOf("\n[", start);
            return end < 0 ? data.Substring(start) : data.Substring(start, end - start);
        }

        bool haveMenuAct()
        {
            bool ret = false;

            try
            {
                RegistryKey rg;
                string filePath = $@"{Environment.CurrentDirectory}"
                    + @"\DBa.ini";

                string server,localhost;
                server = string.Empty;
                localhost = string.Empty;
                if (FileHelper.TryFileExists(filePath))
                {
                    ErrorLogger a = new ErrorLogger(
                        filePath, 512);
                    a.OpenFileReadContent(
                        FileMode.Open);
                    string LoginInfo1 = ReadSection(
                        a.GetContent(),
                        "[LoginInfo]");
                    server = DataHelper.ExtractBetweenMarkers(LoginInfo1,
                        "settinghost=");
                    localhost = DataHelper.ExtractBetweenMarkers(LoginInfo1,
                        "returnlocalhost=");
                    a.Close();
                }
                
                sql = new MyConnect(
                    (string)DataHelper.GetSharedValue("Name"),
                    (string)DataHelper.GetSharedValue("Mark"),
                    (string)DataHelper.GetSharedValue("DatabaseTypeEnglish"),
                    userBox.Text,
                    passwordBox.Password,
                    string.Empty);
                ret = sql.Connect(userBox.Text,
                    passwordBox.Password,
                    server,
                    localhost);

                if (ret)
                {
                    DataHelper.SetSharedValue("sql", sql);
                    if (sql.GetDatabaseType()
                        == "PostgreSQL")
                    {
                        sql1 = sql;
                    }
                    else
                    {
                        sql1 = new MyConnect(
                                (string)DataHelper.GetSharedValue("Name"),
                                (string)DataHelper.GetSharedValue("Mark"),
                                (string)DataHelper.GetSharedValue("DatabaseTypeEnglish"),
                                userBox.Text,
                                passwordBox.Password,
                                string.Empty);
                        ret = sql1.Connect(userBox.Text,
                            passwordBox.Password,
                            server,
                            localhost);
                    }

                    DataHelper.SetSharedValue("sqlpg", sql1);

                    queryService = new QueryService();
                    DataHelper.SetSharedValue("DLLDLL", "LoginCab");
                    DataHelper.SetSharedValue("Atomafter5", queryService.SaveEntry(
                        "Atomafter5", null, null, null));

                    AccountRecord userInfo = queryService.LoadRecordDetails(
                        null, userBox.Text);
                    ret = userInfo != null;
                    if (ret)
                    {
                        ret = passwordBox.Password
                            == DataHelper.DecodeEightChars(userInfo.GetPassword());
                        if (ret)
                        {
                            rg = Registry.CurrentUser.OpenSubKey(
                                registryPath, true);
                            if (rg != null)
                            {
                                rg.SetValue("PWD",
                                    userBox.Text,
                                    RegistryValueKind.String);
                                rg.Close();
                            }
                        }
                    }

                    if (ret)
                    {
                        s = userBox.Text;
                        DataHelper.SetSharedValue("DataName", s);

                        queryService.InsertLogEntry(localizer.Localize("AtomafterAfter5"), null);

                        DialogResult = ret;
                        Close();
                    }
                    else
                    {
                        sql.Disconnect();
                    }
                }

            }
            catch { }

            return ret;
        }

        private void _KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                loginButton.Focus();
            }
        }
    }
}
