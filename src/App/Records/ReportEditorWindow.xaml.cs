/*
 * Edits a template record and previews the rendered result. The window loads a named query, or by
 * default the largest template, and builds a RecordForm of seven label/box fields. Every field's
 * handler re-validates two date boxes and then re-renders the preview. Rendering replaces
 * `<:token:>` placeholders in one of two template texts with query, form and lookup values, then
 * loads the result as RTF. Saving writes the preview's rich text through a transaction and can
 * push it into a caller's editor. The query held in `query` is freed when the window unloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Shared;

#pragma warning disable 1591      

namespace App.Records
{
    public sealed partial class ReportEditorWindow : BaseWindow
    {
        /// <summary>
        /// Built only when the template query loads. If it fails, this stays null, and
        /// RenderPreview's use of it throws inside its own catch and is only logged.
        /// </summary>
        RecordForm form;
        /// <summary>
        /// Name of the template the window was opened for. SaveTemplate compares it with the combo
        /// selection before copying text into targetEditor.
        /// </summary>
        string selectedTemplate;
        
        /// <summary>
        /// Optional editor that receives the saved rich text. It is set only by the sql
        /// constructor; the other constructors leave it null.
        /// </summary>
        RichTextBox targetEditor;

        /// <summary>
        /// Template texts filled by LoadChoices. RenderPreview uses the first one when sourceCombo
        /// is at index 0 and the second one otherwise.
        /// </summary>
        string primaryTemplate;
        string secondaryTemplate;
        /// <summary>
        /// Current record. LoadTemplate sets it, each template selection replaces it, and it is
        /// freed on unload.
        /// </summary>
        MyQuery query;
        List<ChoiceItem> templates;
        List<ChoiceItem> sources;

        readonly DataHelper helper = new DataHelper();
        /// <summary>
        /// Both the connection and the language for the localizer come from shared values keyed by
        /// string-table entries.
        /// </summary>
        readonly MyConnect connection = (MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
        readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
        readonly LookupService lookup = new LookupService();
        readonly EditResult identity = new EditResult();
        readonly QueryService queries = new QueryService();

        /// <summary>
        /// None of the five arguments are read. The window gets the application's main window as
        /// owner, loads the default template and shows itself.
        /// </summary>
        public ReportEditorWindow(string first, string second, string third, string fourth, int count)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            
            selectedTemplate = "";
            targetEditor = null;
            
            LoadTemplate(selectedTemplate);

            this.Show();
        }

        /// <summary>
        /// Same as the constructor above, except the owner is the given window.
        /// </summary>
        public ReportEditorWindow(Window win)
        {
            Owner = win;
            InitializeComponent();
            
            selectedTemplate = "";
            targetEditor = null;
            
            LoadTemplate(selectedTemplate);

            this.Show();
        }

        /// <summary>
        /// Unlike the other constructors, this one neither sets Owner nor calls Show, so the caller
        /// must show the window. An empty sql falls back to the default template as well.
        /// </summary>
        public ReportEditorWindow(string sql, RichTextBox rb = null)
        {
            InitializeComponent();

            selectedTemplate = sql;
            targetEditor = rb;

            LoadTemplate(sql);
        }

        /// <summary>
        /// Opens an editor owned by the request's active window. The empty return value carries no
        /// result.
        /// </summary>
        public static string OpenFromRequest(RecordContext request)
        {
            new ReportEditorWindow(request.ActiveWindow);
            return "";
        }

        /// <summary>
        /// With an empty name, the template list is read ordered by size(template) descending, and
        /// the first Item becomes the default, so the largest template wins. If the list is empty,
        /// the name stays "" and is passed on as is.
        /// </summary>
        private void LoadTemplate(string sql)
        {
            if (sql == "")
            {
                templates = queries.LoadFilteredItems("mm_template", "order by size(template) desc", "", new List<QueryParameter>(), new string[] { "template", "order by size(template) desc" }, false);

                if (templates.Count > 0)
                {
                    selectedTemplate = sql = templates[0].Item;
                }
            }

            query = this.queries.CreateByNameQuery(sql, (DbTransaction)null);

            if (query.Status)
            {
                // The form calls back into this window: Refresh fills the combos through
                // LoadChoices, and Save persists through SaveTemplate.
                form = new RecordForm
                {
                    TableName = "mm_template",
                    ParentWindow = this,
                    Refresh = new RefreshHandler(LoadChoices),
                    Mode = EditMode.Edit,
                    Save = new SaveHandler(SaveTemplate),
                    StatusPane = this.previewPane,
                    OkButton = this.okButton
                };

                // Each field binds one label/box pair and uses ValidateAndRender as its action, so
                // editing any box re-checks the dates and redraws the preview. This first field's
                // box is validated as a date, and the p1a token reads it.
                form.Fields.Add(
                    form.CreateField(
                        StringTable.Get(-598093916),
                        "", 
                        this.localizer.Localize(StringTable.Get(-598093916)),
                        "TEXT", 
                        10, 
                        0,
                        "left", 
                        new ActionHandler(ValidateAndRender), 
                        firstLabel, 
                        firstBox,
                        null,
                        null
                    )
                );
                form.Fields.Add(
                    form.CreateField(
                        "Item",
                        "",
                        this.localizer.Localize("Item"),
                        "VARCHAR(100)",
                        100,
                        0,
                        "left",
                        new ActionHandler(ValidateAndRender),
                        secondLabel,
                        secondBox,
                        null,
                        null
                    )
                );
                form.Fields.Add(
                    form.CreateField(
                        "Price",
                        "",
                        this.localizer.Localize("Price"),
                        "VARCHAR(100)",
                        100,
                        0,
                        "left",
                        new ActionHandler(ValidateAndRender),
                        thirdLabel,
                        thirdBox,
                        null,
                        null
                    )
                );
                form.Fields.Add(
                    form.CreateField(
                        "PriceQty",
                        "",
                        this.localizer.Localize("PriceQty"),
                        "DECIMAL",
                        3,
                        0,
                        "right",
                        new ActionHandler(ValidateAndRender),
                        fourthLabel,
                        fourthBox,
                        null,
                        null
                    )
                );
                form.Fields.Add(
                    form.CreateField(
                        "PriceTax",
                        "", 
                        this.localizer.Localize("PriceTax"),
                        "DECIMAL", 
                        3, 
                        0,
                        "right",
                        new ActionHandler(ValidateAndRender),
                        fifthLabel,
                        fifthBox,
                        null,
                        null
                    )
                );
                form.Fields.Add(
                    form.CreateField(
                        "Template",
                        "",
                        this.localizer.Localize("Template"),
                        "VARCHAR(100)",
                        100,
                        0,
                        "left",
                        new ActionHandler(ValidateAndRender),
                        sixthLabel,
                        sixthBox,
                        null,
                        null
                    )
                );
                // Defaults to the current time. Its box is the second one that ValidateAndRender
                // requires to be empty or a valid date.
                form.Fields.Add(
                    form.CreateField(
                        "Changed",
                        System.DateTime.Now,
                        this.localizer.Localize("Changed"),
                        "TEXT",
                        10,
                        0,
                        "left",
                        new ActionHandler(ValidateAndRender),
                        seventhLabel,
                        seventhBox,
                        null,
                        null
                    )
                );

                form.Initialize();
            }
            else
            {
                // Without a loaded query there is no form, so both buttons are disabled to stop
                // save and cancel actions.
                okButton.IsEnabled = false;
                cancelButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Re-reads both template texts and the template list. The combo is then re-selected by an
        /// exact match on selectedTemplate. The source combo gets index 0 only when at least one
        /// template exists, otherwise -1, which makes RenderPreview clear the preview.
        /// </summary>
        private bool LoadChoices()
        {
            string error;

            primaryTemplate = lookup.FetchField("TemplateFileF", out error);
            secondaryTemplate = lookup.FetchField("TemplateFileNM", out error);

            templates = queries.LoadFilteredItems("mm_template", "order by size(template) desc", "", new List<QueryParameter>(), new string[] { "template", "order by size(template) desc" }, false);
            queryCombo.ItemsSource = templates;
            queryCombo.SelectedIndex = helper.FindItemIndex(selectedTemplate, templates, MatchMode.Exact);

            sources = queries.BuildTwoOptionsAlt();
            sourceCombo.ItemsSource = sources;
            sourceCombo.SelectedIndex = templates.Count > 0 ? 0 : -1;

            return true;
        }

        /// <summary>
        /// Stores the preview editor's rich text under the template currently selected in the
        /// combo. parameters[0] is the content, and it is reused below for targetEditor.
        /// </summary>
        private bool SaveTemplate()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();

            QueryParameter content = new QueryParameter();
            content.Name = StringTable.Get(-598131624);
            content.Value = MessageDialog.GetRichText(previewEditor);
            parameters.Add(content);

            QueryParameter template = new QueryParameter();
            template.Name = "template";
            template.Value = (string)queryCombo.SelectedValue;
            parameters.Add(template);

            var transaction = connection.BeginTransaction();
            // A non-negative result from Execute counts as written. The final outcome then depends
            // on Commit succeeding.
            var saved = connection.Execute("layout_update.sql", parameters, transaction) >= 0;

            if (saved)
            {
                saved = connection.Commit(transaction);

                // The caller's editor is updated only after a successful commit, and only while
                // the combo still shows the template the window was opened with.
                if (saved && targetEditor != null && selectedTemplate == (string)queryCombo.SelectedValue)
                    MessageDialog.SetRichText(targetEditor, parameters[0].Value, StringTable.Get(-598084538));
            }
            else
            {
                // Reached only when Execute fails; a failed Commit is just reported through the
                // false return.
                connection.Rollback(transaction);
            }

            return saved;
        }

        private void QueryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads the newly selected template, then looks for its preview image in the
            // configured images folder.
            query = this.queries.CreateByNameQuery((string)queryCombo.SelectedValue, (DbTransaction)null);

            try
            {
                string folder = queries.LookupValue("TemplatesImageFolder", null);

                // A folder starting with `.\` is resolved against the executable's directory. For
                // example, `.\img` under `C:\App\app.exe` becomes `C:\App\img`.
                if (folder.Substring(0, 2) == ".\\")
                {
                    folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) +
                        "\\" + (folder.Substring(0, 2) == ".\\" ? folder.Substring(2) : folder);
                }

                // The image file name comes from the record's Image field. A missing file clears
                // the preview image.
                string imagePath = Path.Combine(folder, query.FieldGet("Image"));

                if (FileHelper.TryFileExists(imagePath))
                {
                    previewImage.Source = new BitmapImage(new Uri(imagePath));
                }
                else
                {
                    previewImage.Source = null;
                }
            }
            catch (Exception)
            {
            }
            
            // Re-rendering runs regardless of whether the image step succeeded.
            ValidateAndRender();
        }

        private void SourceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first source uses the first date box. For any other source the box is
            // emptied and disabled, so it always passes validation.
            if (sourceCombo.SelectedIndex == 0)
                firstBox.IsEnabled = true;
            else
            {
                firstBox.Text = "";
                firstBox.IsEnabled = false;
            }

            ValidateAndRender();
        }

        /// <summary>
        /// Both date boxes must be empty or parse as dates. Otherwise the status label shows the
        /// localized bad_format text and the preview keeps its previous content. The result is
        /// returned to the form through the ActionHandler.
        /// </summary>
        private bool ValidateAndRender()
        {
            bool valid = 
                (
                    (firstBox.Text == "" || this.helper.IsValidDateString(firstBox.Text))
                ) 
                && (
                    (seventhBox.Text == "" || this.helper.IsValidDateString(seventhBox.Text))
                );

            if (valid)
            {
                RenderPreview();
            }
            else
            {
                previewPane.statusLabel.Text = this.localizer.Localize("bad_format");
            }

            return valid;
        }

        /// <summary>
        /// Builds RTF text from the chosen template. Each `&lt;:token:&gt;` is replaced, and the
        /// text between tokens is copied as is. Any exception, such as a null template text or a
        /// `:&gt;` found before the first `&lt;:`, which gives a negative Substring length, is only
        /// logged.
        /// </summary>
        private void RenderPreview()
        {
            try
            {
                if (sourceCombo.SelectedIndex != -1 && queryCombo.SelectedIndex != -1)
                {
                    string text, token, source;
                    int position, start, end;
                    DataHelper dates = new DataHelper();
                    Localizer strings = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));

                    source = sourceCombo.SelectedIndex == 0 ? primaryTemplate : secondaryTemplate;
                    
                    position = 0;
                    start = source.IndexOf("<:", position);
                    end = source.IndexOf(":>", position);

                    text = "";

                    // Trace for `A<:p1r:>B` with Price "10": start=1, end=6, so "A" is copied and
                    // the token is "p1r". The text becomes "A10" and position moves to 8. No
                    // further `<:` is found, so the loop ends, and the tail "B" is appended below,
                    // giving "A10B".
                    while (start >= 0 && end >= 0 && position >= 0)
                    {
                        text += source.Substring(position, (start - position));
                        token = source.Substring(start + 2, (end - start - 2));

                        // Fixed token names map to lookups, form values or query fields. A token
                        // that matches none of them and is not a query field adds nothing, so it
                        // simply disappears from the output.
                        if (token == "Barcode")
                            text += queries.SaveEntry(StringTable.Get(-598180885), null, null, null);
                        else if (token == "RegCode")
                            text += queries.SaveEntry(StringTable.Get(-598188247), null, null, null);
                        else if (token == "OrgRegCode")
                            text = text + queries.SaveEntry(StringTable.Get(-598192009), null, null, null)
                                + StringTable.Get(-598193052) + queries.SaveEntry(StringTable.Get(-598188806), null, null, null)
                                + StringTable.Get(-598193052) + queries.SaveEntry(StringTable.Get(-598192124), null, null, null);
                        else if (token == "TNbExpireDate")
                        {
                            if (dates.HasDate(query.FieldGetDate("TNbExpireDate")))
                            {
                                text += query.FieldGetDate("TNbExpireDate").ToLongDateString();
                            }
                            else
                                text += strings.Localize("not_exist");
                        }
                        else if (token == "ExpireDate")
                        {
                            // Unlike TNbExpireDate, a missing ExpireDate adds no placeholder text.
                            if (dates.HasDate(query.FieldGetDate("ExpireDate")))
                            {
                                text += query.FieldGetDate("ExpireDate").ToLongDateString();
                            }
                        }
                        else if (token == "p1a")
                        {
                            if (dates.HasDate(form.GetDate(StringTable.Get(-598093916))))
                            {
                                text += form.GetDate(StringTable.Get(-598093916)).ToLongDateString();
                            }
                            else
                                text += strings.Localize("not_exist");
                        }
                        else if (token == "p1r")
                            text += form.GetText("Price");
                        else if (token == "p1p")
                            text += query.FieldGetDouble("P1P").ToString("0.00");
                        else if (token == "p1s")
                            text += form.GetText("Item");
                        else if (token == "p1c")
                            text += form.GetNumber("PriceQty").ToString("0.00");
                        else if (token == "p1n")
                            text += form.GetNumber("PriceTax").ToString("0.00");
                        else if (token == "p1m")
                            text += form.GetText("Template");
                        else if (token == "p1d")
                            text = text + queries.SaveEntry(StringTable.Get(-598188806), null, null, null)
                                + StringTable.Get(-598193052) + form.GetDate("Changed").ToLongDateString();
                        else if (query.FieldPos(token) >= 0)
                            text += query.FieldGet(token);

                        position = end + 2;

                        // When the closing marker ends the source, position becomes -1 to stop the
                        // loop, and no tail remains to append.
                        if (position < source.Length)
                        {
                            start = source.IndexOf("<:", position);

                            if (start >= 0)
                            {
                                end = source.IndexOf(":>", start);
                            }
                        }
                        else
                            position = -1;
                    }

                    // An empty result leaves the previous preview in place, which happens when the
                    // source has no tokens or renders to nothing.
                    if (text.Length > 0)
                    {
                        // `end` still points at the last closing marker here, so this appends the
                        // text after the final token.
                        if ((end + 2) < source.Length)
                        {
                            text += source.Substring(end + 2);
                        }

                        // The text is RTF encoded as UTF-8 and replaces the whole document through
                        // SelectAll and Selection.Load. The page width is matched to the control
                        // first so the lines wrap to it.
                        using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                        {
                            memoryStream.Position = 0;

                            previewEditor.Document.PageWidth = previewEditor.ActualWidth;
                            previewEditor.SelectAll();
                            previewEditor.Selection.Load(memoryStream, DataFormats.Rtf);
                            previewEditor.ScrollToHome();
                            previewEditor.CaretPosition = previewEditor.CaretPosition.DocumentStart;
                        }
                    }
                }
                else
                    MessageDialog.SetRichText(previewEditor, "", StringTable.Get(-598084538));
            }
            catch (Exception ex)
            {
                // Only the message is logged; the preview keeps whatever it showed before.
                ErrorLogger.Log("exc : " + ex.Message);
            }
        }

        private void PrintPreview_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.TryPrintDocument(previewEditor);
            return;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the query held at unload time.
            query.FreeQuery();
        }

        private void PreviewEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the document's page width equal to the control's width so the text rewraps
            // when the editor is resized.
            previewEditor.Document.PageWidth = previewEditor.ActualWidth;
        }
    }
}
