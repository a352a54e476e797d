using System;
using System.Data;
using System.Windows;

namespace App.Records
{
    /// <summary>
    /// Sends a printed report, or the record chosen in a view, by e-mail: through the mail server of
    /// the settings (SMTP) or through the system's mail program (MAPI), as the settings say.
    /// Execute/Run send at once; shown, the window lets the user change the mail before Send.
    /// </summary>
    public sealed partial class ExportDialog : BaseWindow
    {
        private readonly string mode;
        private readonly string fromAddress;
        private readonly string fromName;
        private readonly bool sendDirect;
        private readonly string host;
        private readonly string port;
        private readonly string ssl;
        private readonly string password;

        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        public ExportDialog(Window owner, string mode, string fromAddress, string fromName, string toAddress, string toName, string subject, string body, string[] files, bool sendDirect, string host, string port, string ssl, string password)
        {
            InitializeComponent();
            Owner = owner;
            this.mode = mode;
            this.fromAddress = fromAddress;
            this.fromName = fromName;
            this.sendDirect = sendDirect;
            this.host = host;
            this.port = port;
            this.ssl = ssl;
            this.password = password;
            ToAddressBox.Text = toAddress;
            ToNameBox.Text = toName;
            SubjectBox.Text = subject;
            BodyBox.Text = body;
            foreach (string file in files)
            {
                FileList.Items.Add(file);
            }
        }

        // The record chosen in the view: its title as subject, its columns as the mail's text,
        // sent to the address of the settings unless the user types another.
        public ExportDialog(QueryView view)
            : this(view.OwnerWindow, Setting(-598195181), Setting(-598195154), Setting(-598195140), Setting(-598194997), Setting(-598194981), view.GetTitle(), DescribeRecord(view), new string[0], Setting(-598194962) == StringTable.Get(-598194948), Setting(-598194956), Setting(-598195069), Setting(-598195042), Setting(-598195030))
        {
        }

        public bool Execute()
        {
            return Send();
        }

        public bool Run()
        {
            return Send();
        }

        private static string Setting(int id)
        {
            return new ReportBuilder().SaveEntry(StringTable.Get(id), null, null, null);
        }

        private static string DescribeRecord(QueryView view)
        {
            IDataRecord record = view.GetSelectedRecord();
            if (record == null)
            {
                return string.Empty;
            }
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < record.FieldCount; i++)
            {
                text.Append(record.GetName(i)).Append(": ").AppendLine(view.GetRecordValue(record, record.GetName(i)));
            }
            return text.ToString();
        }

        private bool Send()
        {
            try
            {
                if (mode == StringTable.Get(-598021079))
                {
                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(fromAddress, fromName);
                    System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress(ToAddressBox.Text, ToNameBox.Text);
                    System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to);
                    message.Subject = SubjectBox.Text;
                    message.Body = BodyBox.Text;
                    foreach (string file in FileList.Items)
                    {
                        message.Attachments.Add(new System.Net.Mail.Attachment(file));
                    }
                    int portNumber;
                    int.TryParse(port, out portNumber);
                    System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                    client.Host = host;
                    client.Port = portNumber;
                    client.EnableSsl = ssl == StringTable.Get(-598080716);
                    client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                    client.UseDefaultCredentials = false;
                    client.DeliveryFormat = System.Net.Mail.SmtpDeliveryFormat.International;
                    client.Credentials = new System.Net.NetworkCredential(from.Address, password);
                    client.Send(message);
                    message.Dispose();
                    return true;
                }

                LegacyDocument mail = new LegacyDocument();
                foreach (string file in FileList.Items)
                {
                    mail.AddAttachment(file);
                }
                mail.AddRecipient(ToAddressBox.Text);
                int result = sendDirect ? mail.SendMail(SubjectBox.Text, BodyBox.Text) : mail.ShowMailDialog(SubjectBox.Text, BodyBox.Text);
                if (result > 0)
                {
                    DialogService.ShowMessage(Owner, StringTable.Get(-598021086), mail.GetLastError(), MessageIcon.Information);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DialogService.ShowMessage(Owner, strings.Localize(StringTable.Get(-598021058)), ex.Message, MessageIcon.Error);
                return false;
            }
        }

        private void AddFileButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog(this) == true)
            {
                foreach (string file in dialog.FileNames)
                {
                    FileList.Items.Add(file);
                }
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (Send())
            {
                Close();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
