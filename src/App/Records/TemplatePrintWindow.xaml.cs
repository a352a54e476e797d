/*
 * Shows a window that merges a template text with values from the selected template's record and
 * from twelve form fields, renders the result as RTF, and can print it or save it back. SetupForm
 * loads the template list, opens the first entry's record, and builds an update-mode
 * FormController only if that query reports success; otherwise saving and printing are disabled.
 * LoadTemplates reads the template text once and fills the selector. OnTemplateChanged reopens the
 * record, loads its preview image and calls RefreshPreview. Every field validator is
 * RefreshPreview, so edits rebuild the preview through BuildDocument.
 */
#pragma warning disable 1591

namespace App.Records
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using Shared;
    using System.IO;
    using System.Data;
    using System.Diagnostics;

    public sealed partial class TemplatePrintWindow : BaseWindow
    {
        /// <summary>
        /// The window is owned by the application's main window and calls Show itself, so a caller
        /// only needs to construct it.
        /// </summary>
        public TemplatePrintWindow(string first, string second, string third, string fourth, int number)
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.SetupForm();
            this.Show();
        }
        public TemplatePrintWindow(Window owner)
        {
            this.Owner = owner;
            this.InitializeComponent();
            this.SetupForm();
            this.Show();
        }
        /// <summary>
        /// The new window shows itself in its constructor, so the instance is not kept. The
        /// returned string is always empty.
        /// </summary>
        public static string OpenFor(QueryView view)
        {
            new TemplatePrintWindow(view.ActiveWindow);
            return string.Empty;
        }
        private CommonHelpers helpers = new CommonHelpers();
        private MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Code/description items, used as the selector's ItemsSource and searched when the first
        /// entry is selected.
        /// </summary>
        private List<LookupItem> templates;
        /// <summary>
        /// Code of the first listed template, or empty when the list is empty; LoadTemplates
        /// selects it.
        /// </summary>
        private string templateCode;
        /// <summary>
        /// Raw template with delimited keys, set once by LoadTemplates and scanned by each
        /// BuildDocument call.
        /// </summary>
        private string templateText;
        private FormController form;
        /// <summary>
        /// Record of the selected template, replaced on each selection change; BuildDocument reads
        /// its fields and OnUnloaded frees the one current at unload.
        /// </summary>
        private MyQuery query;
        private DataLookup lookup = new DataLookup();
        private IdentityHolder identity = new IdentityHolder();
        private ReportBuilder reports = new ReportBuilder();
        private void SetupForm()
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = StringTable.Get(-598192930);
            // The filter value comes from reports.SaveEntry, and the list is restricted to rows
            // matching it.
            parameter.Value = this.reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            this.templates = this.reports.LoadFilteredItems(StringTable.Get(-598204883), StringTable.Get(-598180562), StringTable.Get(-598204868), new List<QueryParameter> { parameter }, new string[] { StringTable.Get(-598192960), StringTable.Get(-598180562) }, false);
            // With an empty list the code is empty; whether the form is built then depends only on
            // the query's Status below.
            this.templateCode = this.templates.Count > 0 ? this.templates[0].Item : string.Empty;
            this.query = this.reports.CreateByCodeQuery(this.templateCode, null);
            // When Status is false, this.form is never created and the window stays open with save
            // and print disabled.
            if (this.query.Status)
            {
                // Mode is fixed to update, and saving goes through SaveTemplate, which writes the
                // document text rather than these fields.
                this.form = new FormController { TableName = StringTable.Get(-598204694), OwnerWindow = this, OnLoad = new LoadHandler(this.LoadTemplates), Mode = EditMode.Update, OnSave = new SaveHandler(this.SaveTemplate), StatusBar = this.statusBar, SaveButton = this.saveButton };
                // nameBox and detailBox get F1 date picking, and RefreshPreview accepts them only
                // when empty or holding a valid date string.
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094587), string.Empty, this.strings.Localize(StringTable.Get(-598094575)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.RefreshPreview), this.nameLabel, this.nameBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDate) } }, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598204697), string.Empty, this.strings.Localize(StringTable.Get(-598204687)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.RefreshPreview), this.detailLabel, this.detailBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDate) } }, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094557), string.Empty, this.strings.Localize(StringTable.Get(-598094532)), StringTable.Get(-598187740), 100, 0, StringTable.Get(-598195541), new ValidationHandler(this.RefreshPreview), this.amountLabel, this.amountBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094385), string.Empty, this.strings.Localize(StringTable.Get(-598094372)), StringTable.Get(-598187740), 100, 0, StringTable.Get(-598195541), new ValidationHandler(this.RefreshPreview), this.taxLabel, this.taxBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094365), string.Empty, this.strings.Localize(StringTable.Get(-598094339)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), new ValidationHandler(this.RefreshPreview), this.unitLabel, this.unitBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598200713), string.Empty, this.strings.Localize(StringTable.Get(-598094451)), StringTable.Get(-598201720), 7, 0, StringTable.Get(-598081760), new ValidationHandler(this.RefreshPreview), this.priceLabel, this.priceBox, null, null));
                // The five count boxes share countLabel and one caption; in BuildDocument each
                // nonzero count adds the price once to a total.
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094435), string.Empty, this.strings.Localize(StringTable.Get(-598094423)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.RefreshPreview), this.countLabel, this.firstCountBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094408), string.Empty, this.strings.Localize(StringTable.Get(-598094423)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.RefreshPreview), this.countLabel, this.secondCountBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094412), string.Empty, this.strings.Localize(StringTable.Get(-598094423)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.RefreshPreview), this.countLabel, this.thirdCountBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094784), string.Empty, this.strings.Localize(StringTable.Get(-598094423)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.RefreshPreview), this.countLabel, this.fourthCountBox, null, null));
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598094756), string.Empty, this.strings.Localize(StringTable.Get(-598094423)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.RefreshPreview), this.countLabel, this.fifthCountBox, null, null));
                // The date field starts at the current date and time, so its placeholder has a
                // value before the user edits anything.
                this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598204929), DateTime.Now, this.strings.Localize(StringTable.Get(-598094744)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(this.RefreshPreview), this.dateLabel, this.dateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDate) } }, null));
                this.form.Start();
            }
            else
            {
                this.saveButton.IsEnabled = false;
                this.printButton.IsEnabled = false;
            }
        }
        private bool LoadTemplates()
        {
            string field;
            // The template text is read once here; switching templates later does not reload it,
            // only the record used for its values.
            this.templateText = this.lookup.FetchField(StringTable.Get(-598094725), out field);
            this.templateSelector.ItemsSource = this.templates;
            // FindItemIndex with exact matching selects the entry whose code equals templateCode.
            this.templateSelector.SelectedIndex = this.helpers.FindItemIndex(this.templateCode, this.templates, MatchMode.Exact);
            return true;
        }
        private void OnTemplateChanged(object sender, SelectionChangedEventArgs e)
        {
            // BuildDocument and the image path below read from the record of the newly selected
            // code.
            this.query = this.reports.CreateByCodeQuery((string)this.templateSelector.SelectedValue, null);
            try
            {
                string folder = this.reports.LookupValue(StringTable.Get(-598205391), null);
                // A folder value starting with the two-character marker is made relative to the
                // executable's directory. A value shorter than two characters throws
                // ArgumentOutOfRangeException; the catch logs it and the old image stays.
                if (folder.Substring(0, 2) == StringTable.Get(-598205234))
                {
                    folder = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + StringTable.Get(-598205223) + ((folder.Substring(0, 2) == StringTable.Get(-598205234)) ? folder.Substring(2) : folder);
                }
                // The image file name is a field of the template record, joined to the resolved
                // folder.
                string imagePath = System.IO.Path.Combine(folder, this.query.FieldGet(StringTable.Get(-598205231)));
                if (FileSystemHelper.TryFileExists(imagePath))
                {
                    this.previewImage.Source = new BitmapImage(new Uri(imagePath));
                }
                else
                {
                    // A missing file clears the image, so the previous template's picture is not
                    // left on screen.
                    this.previewImage.Source = null;
                }
            }
            catch (Exception x)
            {
                // The error is only logged; the preview is still rebuilt below.
                FileWriter.WriteLog(StringTable.Get(-598094837) + x.Message);
            }
            this.RefreshPreview();
        }
        /// <summary>
        /// The value returned is what the form sees as the field's validation result. The name and
        /// detail boxes must each be empty or a valid date string; only then is the document
        /// rebuilt. Otherwise a localized message goes to the status bar and false is returned.
        /// </summary>
        private bool RefreshPreview()
        {
            bool valid = (this.nameBox.Text == string.Empty || this.helpers.IsValidDateString(this.nameBox.Text)) && (this.detailBox.Text == string.Empty || this.helpers.IsValidDateString(this.detailBox.Text));
            if (valid)
            {
                this.BuildDocument();
                return valid;
            }
            this.statusBar.statusLabel.Text = this.strings.Localize(StringTable.Get(-598205201));
            return valid;
        }
        /// <summary>
        /// Scans templateText for an opener and a closer, both treated as two characters long.
        /// Example: an opener at index 2 and a closer at index 5 give key = Substring(4, 1), the
        /// single character at index 4, and scanning resumes at 7. The first closer search starts
        /// at 0, not at the opener; later searches start at the opener.
        /// </summary>
        private void BuildDocument()
        {
            try
            {
                int position = 0;
                int start = this.templateText.IndexOf(StringTable.Get(-598205186), position);
                int end = this.templateText.IndexOf(StringTable.Get(-598205303), position);
                string text = string.Empty, key;
                double total;
                while (start >= 0 && end >= 0 && position >= 0)
                {
                    // Literal template text between the previous closer and this opener is copied
                    // through unchanged.
                    text += this.templateText.Substring(position, start - position);
                    key = this.templateText.Substring(start + 2, end - start - 2);
                    // Known keys map to computed values. An unknown key that names a field of the
                    // record gets that field's value; any other key adds nothing, so the
                    // placeholder disappears from the output.
                    if (key == StringTable.Get(-598180885))
                        text += this.reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
                    else if (key == StringTable.Get(-598188806))
                        text += this.reports.SaveEntry(StringTable.Get(-598192009), null, null, null) + StringTable.Get(-598193052) + this.reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598193052) + this.reports.SaveEntry(StringTable.Get(-598192124), null, null, null);
                    else if (key == StringTable.Get(-598205312))
                        text += this.reports.SaveEntry(StringTable.Get(-598188247), null, null, null);
                    else if (key == StringTable.Get(-598192612))
                    {
                        // The record date is inserted as a long date only when HasDate accepts it;
                        // otherwise a localized message takes its place.
                        if (this.helpers.HasDate(this.query.FieldGetDate(StringTable.Get(-598192612))))
                            text += this.query.FieldGetDate(StringTable.Get(-598192612)).ToLongDateString();
                        else
                            text += this.strings.Localize(StringTable.Get(-598205201));
                    }
                    else if (key == StringTable.Get(-598192418))
                    {
                        // An unset form date adds nothing at all, unlike the record date above.
                        if (this.helpers.HasDate(this.form.GetDate(StringTable.Get(-598094587))))
                            text += this.form.GetDate(StringTable.Get(-598094587)).ToLongDateString();
                    }
                    else if (key == StringTable.Get(-598192877))
                    {
                        if (this.helpers.HasDate(this.form.GetDate(StringTable.Get(-598204697))))
                            text += this.form.GetDate(StringTable.Get(-598204697)).ToLongDateString();
                    }
                    else if (key == StringTable.Get(-598192626))
                        text += this.form.GetString(StringTable.Get(-598094385));
                    else if (key == StringTable.Get(-598118399))
                        text += this.reports.ReadQueryValue(StringTable.Get(-598094786), StringTable.Get(-598139511), this.query.FieldGet(StringTable.Get(-598118399)), StringTable.Get(-598200461), null);
                    else if (key == StringTable.Get(-598094645))
                        text += this.form.GetNumber(StringTable.Get(-598200713)).ToString(StringTable.Get(-598192888));
                    else if (key == StringTable.Get(-598094627))
                    {
                        // The price is added once for each nonzero count, not multiplied by the
                        // count. Example: price 12.5 with counts 1, 0, 3, 0, 0 gives 25, from two
                        // nonzero boxes. A zero total adds nothing.
                        total = 0;
                        if (this.form.GetNumber(StringTable.Get(-598094435)) != 0)
                            total += this.form.GetNumber(StringTable.Get(-598200713));
                        if (this.form.GetNumber(StringTable.Get(-598094408)) != 0)
                            total += this.form.GetNumber(StringTable.Get(-598200713));
                        if (this.form.GetNumber(StringTable.Get(-598094412)) != 0)
                            total += this.form.GetNumber(StringTable.Get(-598200713));
                        if (this.form.GetNumber(StringTable.Get(-598094784)) != 0)
                            total += this.form.GetNumber(StringTable.Get(-598200713));
                        if (this.form.GetNumber(StringTable.Get(-598094756)) != 0)
                            total += this.form.GetNumber(StringTable.Get(-598200713));
                        if (total != 0)
                            text += total.ToString(StringTable.Get(-598192888));
                    }
                    else if (key == StringTable.Get(-598094614))
                        text += this.form.GetNumber(StringTable.Get(-598094435)).ToString(StringTable.Get(-598181322));
                    else if (key == StringTable.Get(-598094617))
                        text += this.form.GetNumber(StringTable.Get(-598094408)).ToString(StringTable.Get(-598181322));
                    else if (key == StringTable.Get(-598094608))
                        text += this.form.GetNumber(StringTable.Get(-598094412)).ToString(StringTable.Get(-598181322));
                    else if (key == StringTable.Get(-598094707))
                        text += this.form.GetNumber(StringTable.Get(-598094784)).ToString(StringTable.Get(-598181322));
                    else if (key == StringTable.Get(-598094714))
                        text += this.form.GetNumber(StringTable.Get(-598094756)).ToString(StringTable.Get(-598181322));
                    else if (key == StringTable.Get(-598094701))
                        text += this.form.GetString(StringTable.Get(-598094557));
                    else if (key == StringTable.Get(-598200968))
                        text += this.form.GetNumber(StringTable.Get(-598094365)).ToString(StringTable.Get(-598192888));
                    else if (key == StringTable.Get(-598094661))
                        text += this.form.GetString(StringTable.Get(-598094557));
                    else if (key == StringTable.Get(-598095031))
                        text += this.form.GetDate(StringTable.Get(-598204929)).ToLongDateString();
                    else if (key == StringTable.Get(-598204929))
                        text += this.reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + this.form.GetDate(StringTable.Get(-598204929)).ToLongDateString();
                    else if (this.query.FieldPos(key) >= 0)
                        text += this.query.FieldGet(key);
                    // Moves past the two-character closer.
                    position = end + 2;

                    // When no further opener exists, start becomes negative and the loop ends
                    // while end still points at the last closer. The tail copy below relies on
                    // that. Reaching the end of the text sets position to -1 instead.
                    if (position < this.templateText.Length)
                    {
                        start = this.templateText.IndexOf(StringTable.Get(-598205186), position);
                        if (start >= 0) end = this.templateText.IndexOf(StringTable.Get(-598205303), start);
                    }
                    else
                        position = -1;
                }
                // A template with no placeholders never enters the loop, so text stays empty and
                // the current document is left as it was.
                if (text.Length > 0)
                {
                    // Appends whatever follows the last closer.
                    if (end + 2 < this.templateText.Length)
                    {
                        text += this.templateText.Substring(end + 2);
                    }
                    // The merged text is encoded as UTF-8 and loaded as RTF over the selected
                    // whole document, replacing its content. The page width is first matched to
                    // the control so lines wrap to the view.
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                    {
                        stream.Position = 0;
                        this.documentView.Document.PageWidth = this.documentView.ActualWidth;
                        this.documentView.SelectAll();
                        this.documentView.Selection.Load(stream, DataFormats.Rtf);
                        this.documentView.ScrollToHome();
                        this.documentView.CaretPosition = this.documentView.CaretPosition.DocumentStart;
                    }
                }
            }
            catch (Exception error)
            {
                // Any exception during merging or loading is shown in an error dialog. This
                // includes a closer found before the first opener, which gives a negative
                // substring length.
                DialogService.ShowMessage(this, this.strings.Localize(StringTable.Get(-598180830)), error.Message, MessageIcon.Error);
            }
        }
        /// <summary>
        /// Writes the document view's current rich text, including merged values and any manual
        /// edits, under the selected template code. The update runs in one transaction; the commit
        /// outcome is returned, or false after a rollback.
        /// </summary>
        private bool SaveTemplate()
        {
            QueryParameter content = new QueryParameter();
            content.Name = StringTable.Get(-598131624);
            content.Value = DialogService.GetRichText(this.documentView);
            QueryParameter code = new QueryParameter();
            code.Name = StringTable.Get(-598192960);
            code.Value = (string)this.templateSelector.SelectedValue;
            List<QueryParameter> parameters = new List<QueryParameter> { content, code };
            bool saved;
            DbTransaction transaction;
            transaction = this.connection.BeginTransaction();
            saved = this.connection.Execute(StringTable.Get(-598094295), parameters, transaction) >= 0;
            if (saved)
                saved = this.connection.Commit(transaction);
            else
                this.connection.Rollback(transaction);
            return saved;
        }
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            DialogService.TryPrintDocument(this.documentView);
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Releases the record opened by the latest selection.
            this.query.FreeQuery();
        }
        private void OnDocumentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the page width equal to the control's width on resize, as BuildDocument does
            // when loading.
            this.documentView.Document.PageWidth = this.documentView.ActualWidth;
        }
    }
}
