using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for SendMailWindow.xaml
    /// </summary>
    public sealed partial class SendMailWindow : Window
    {
        private string attachmentPath;

        private XpsDocumentBuilder builder;

        private ReportBuilder reportBuilder = new ReportBuilder();

        private CommonHelpers helpers = new CommonHelpers();

        private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// The builder must be stored before PrepareAttachment runs, because that method reads the
        /// title and paths from it.
        /// </summary>
        public SendMailWindow(XpsDocumentBuilder document)
        {
            InitializeComponent();
            builder = document;
            PrepareAttachment();
        }

        /// <summary>
        /// The copy is skipped when the output already sits at the target path, since File.Copy
        /// throws when source and destination are the same file. Overwrite is on, so an earlier
        /// copy under the same title is replaced.
        /// </summary>
        private void PrepareAttachment()
        {
            // An exception stops the remaining steps, so the file list, both boxes and the Cancel
            // handler may be left unset.
            try
            {
                attachmentPath = builder.GetTempFolder() + StringTable.Get(-598205223) + builder.GetTitle() + StringTable.Get(-598180932);
                if (builder.GetOutputPath() != attachmentPath)
                {
                    System.IO.File.Copy(builder.GetOutputPath(), attachmentPath, true);
                }
                FileList.Items.Add(attachmentPath);
                // These read back the values that OnSendClick stores under the same keys.
                UserBox.Text = reportBuilder.SaveEntry(StringTable.Get(-598194981), null, null, null);
                PasswordBox.Text = reportBuilder.SaveEntry(StringTable.Get(-598194997), null, null, null);
                MenuBar.CancelButton.Click += new RoutedEventHandler(OnPanelCancelClick);
            }
            catch (System.Exception)
            {
            }
        }

        private void OnPanelCancelClick(object sender, RoutedEventArgs e)
        {
            // The window is owned by this one, so it stays in front of it and closes with it.
            new SearchWindow(StringTable.Get(-598030238), false)
            {
                Owner = this
            }.Show();
        }

        private void OnSendClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The box contents are stored before sending, so they are kept even if sending
                // fails.
                reportBuilder.SaveEntry(StringTable.Get(-598194981), StringTable.Get(-598195472), UserBox.Text, strings.Localize(StringTable.Get(-598030219)));
                reportBuilder.SaveEntry(StringTable.Get(-598194997), StringTable.Get(-598195472), PasswordBox.Text, strings.Localize(StringTable.Get(-598030334)));
                if (reportBuilder.SaveEntry(StringTable.Get(-598195181), null, null, null) == StringTable.Get(-598021079))
                {
                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(reportBuilder.SaveEntry(StringTable.Get(-598195154), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195140), null, null, null));
                    System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress(PasswordBox.Text, UserBox.Text);
                    string password = reportBuilder.SaveEntry(StringTable.Get(-598195030), null, null, null);
                    string subject = builder.GetTitle();
                    string body = string.Empty;
                    System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(attachmentPath);
                    System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient();
                    int port;
                    // If the stored text does not parse, port stays 0, and the Port setter then
                    // throws ArgumentOutOfRangeException, which is reported below.
                    int.TryParse(reportBuilder.SaveEntry(StringTable.Get(-598195069), null, null, null), out port);
                    client.Host = reportBuilder.SaveEntry(StringTable.Get(-598194956), null, null, null);
                    client.Port = port;
                    client.EnableSsl = ((reportBuilder.SaveEntry(StringTable.Get(-598195042), null, null, null) == StringTable.Get(-598080716)) ? true : false);
                    client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                    client.UseDefaultCredentials = false;
                    // International delivery allows non-ASCII addresses only when the server
                    // supports it.
                    client.DeliveryFormat = System.Net.Mail.SmtpDeliveryFormat.International;
                    // The sender address doubles as the login name.
                    client.Credentials = new System.Net.NetworkCredential(from.Address, password);
                    System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to);
                    message.Subject = subject;
                    message.Body = body;
                    message.Attachments.Add(attachment);
                    // Send blocks the UI thread until the server answers or times out.
                    client.Send(message);
                }
                else
                {
                    LegacyDocument mail = new LegacyDocument();
                    mail.AddAttachment(attachmentPath);
                    mail.AddRecipient(PasswordBox.Text);
                    int result;

                    if (reportBuilder.SaveEntry(StringTable.Get(-598194962), null, null, null) == StringTable.Get(-598194948))
                    {
                        result = mail.SendMail(builder.GetTitle(), string.Empty);
                    }
                    else
                    {
                        result = mail.ShowMailDialog(builder.GetTitle(), string.Empty);
                    }

                    // A positive result is reported using GetLastError.
                    if (result > 0)
                    {
                        DialogService.ShowMessage(this, StringTable.Get(-598021086), mail.GetLastError(), MessageIcon.Information);
                    }
                }
            }
            catch (System.Exception ex)
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598021058)), ex.Message, MessageIcon.Error);
            }
        }

        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string target = DialogService.PromptSelect(this, StringTable.Get(-598083451));
                // An empty answer skips the copy.
                if (target != string.Empty)
                {
                    System.IO.File.Copy(attachmentPath, target, true);
                }
            }
            catch (System.Exception ex)
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598021058)), ex.Message, MessageIcon.Error);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
