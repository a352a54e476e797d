/*
 * A window that lets the user pick an entry from a list, edit a few of its values (dates,
 * quantity, price, name, note, code and a document date), and see a preview. The preview is an RTF
 * document built by filling the [[name]] placeholders of a template with values from the selected
 * record, the form and lookups. InitializeForm loads the list and the first record and registers
 * the fields with a FormController. LoadTemplate, the form's load handler, reads the template and
 * binds the selector, and selecting an entry reloads the record and refreshes the preview. Every
 * field validator and picker ends with RefreshPreview, so the preview follows each edit, and
 * SaveRecord writes the edited values back inside a transaction.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for ReportWindow2.xaml
    /// </summary>
    public sealed partial class ReportWindow2 : BaseWindow
    {
        /// <summary>
        /// Connection taken from the application's shared values; it runs the summary query in
        /// ComposeDocument and owns the transaction in SaveRecord.
        /// </summary>
        private readonly MyConnect          connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Localizer built from a shared string value; it translates field captions, the status
        /// message and the error title.
        /// </summary>
        private readonly LocalizedStrings   localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly DataLookup         lookup = new DataLookup();
        private readonly ReportBuilder      reports = new ReportBuilder();

        private readonly CommonHelpers      helpers = new CommonHelpers();
        /// <summary>
        /// Created only when the first record query succeeds; otherwise it stays null and the
        /// confirm and cancel buttons are disabled.
        /// </summary>
        private FormController              form;
        /// <summary>
        /// Code of the first item in reportItems, or empty when the list is empty; LoadTemplate
        /// uses it to choose the initially selected entry.
        /// </summary>
        private string                      currentCode;
        /// <summary>
        /// Value computed once at startup by reports.SaveEntry; ComposeDocument passes it as a
        /// query parameter and also writes it into each formatted summary line.
        /// </summary>
        private string                      contextCode;
        /// <summary>
        /// Template text with [[name]] placeholders, set in LoadTemplate and scanned by
        /// ComposeDocument on every refresh.
        /// </summary>
        private string                      template;

        /// <summary>
        /// Query result for the currently selected entry; it is replaced on each selection change
        /// and freed when the window unloads.
        /// </summary>
        private MyQuery                     record;

        /// <summary>
        /// Entries shown in ReportSelector; loaded once in InitializeForm and bound in
        /// LoadTemplate.
        /// </summary>
        List<LookupItem> reportItems;

        /// <summary>
        /// Owns the window to the application's main window, builds the form and shows it
        /// non-modally. InitializeComponent must run first because InitializeForm uses the named
        /// controls.
        /// </summary>
        public ReportWindow2(string a_Connection, string a_Error, string a_Path, string a_SaveFieldValue, int a_ID)
        {
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            InitializeForm();
            Show();
        }
        /// <summary>
        /// Same sequence as the other constructor, but with an explicit owner window.
        /// </summary>
        public ReportWindow2(Window AOwner)
        {
            this.Owner = AOwner;
            InitializeComponent();
            InitializeForm();
            Show();
        }

        /// <summary>
        /// Opens the window owned by the caller's active window and returns an empty string at
        /// once, since Show does not wait for the window to close.
        /// </summary>
        public static string ShowFromArgs(QueryView args)
        {
            new ReportWindow2(args.ActiveWindow);
            return string.Empty;
        }

        private void InitializeForm()
        {
            // Stored so ComposeDocument can reuse it; the same SaveEntry call is repeated below to
            // build the filter parameter of the item list.
            contextCode = reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            reportItems = reports.LoadFilteredItems(StringTable.Get(-598204883), StringTable.Get(-598180562), StringTable.Get(-598204868), new List<QueryParameter>() { new QueryParameter() { Name = StringTable.Get(-598192930), Value = reports.SaveEntry(StringTable.Get(-598187662), null, null, null) } }, new string[]{ StringTable.Get(-598192960), StringTable.Get(-598180562)}, false);
            // With an empty list, currentCode is empty and the record query below runs with an
            // empty code.
            if (reportItems.Count > 0 )
                currentCode = reportItems[0].Item;
            else
                currentCode = string.Empty;

            // The form is only built when this query reports a current row through Status.
            record = reports.CreateByCodeQuery(currentCode, null);
            if (record.Status)
            {
                // LoadTemplate runs as the load handler and SaveRecord as the save handler; status
                // messages go to StatusBar and ConfirmButton acts as the save button.
                form = new FormController()
                {
                    TableName = StringTable.Get(-598204694),
                    OwnerWindow = this,
                    OnLoad = new LoadHandler(LoadTemplate),
                    Mode = EditMode.Edit,
                    OnSave = new SaveHandler(SaveRecord),
                    InfoBar = StatusBar,
                    SaveButton = ConfirmButton
                };
                // Each field ties a name, an initial value, a localized caption, its label and
                // box, and a validation handler together. Leaving the start date runs
                // FillDefaultDates, which can fill the other date and number boxes, and F1 opens
                // the form's picker.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204697), string.Empty, localizer.Localize(StringTable.Get(-598204687)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(FillDefaultDates), StartDateLabel, StartDateBox, new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key = Key.F1,                                   // Tasto
                        handler = new KeyHandler(form.OpenPicker)       // Azione
                    }
                }));
                // End date field; its validator only refreshes the preview, and F1 opens the
                // form's picker.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204799), string.Empty, localizer.Localize(StringTable.Get(-598204783)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(RefreshPreview), EndDateLabel, EndDateBox, new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key = Key.F1,                                   // Tasto
                        handler = new KeyHandler(form.OpenPicker)       // Azione
                    }
                }));
                // Quantity, price and code fields have no shortcut; their validators only
                // re-render the preview.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204763), string.Empty, localizer.Localize(StringTable.Get(-598204745)), StringTable.Get(-598201720), 11, 0, StringTable.Get(-598205091), new ValidationHandler(RefreshPreview), QuantityLabel, QuantityBox, null, null));
                form.Fields.Add(form.CreateField(StringTable.Get(-598205088), string.Empty, localizer.Localize(StringTable.Get(-598205058)), StringTable.Get(-598201720), 5, 0, StringTable.Get(-598205184), new ValidationHandler(RefreshPreview), PriceLabel, PriceBox, null, null));
                // The name field can be filled from a lookup dialog with F1 or NameLookupButton,
                // and ValidateName checks a typed value against the lookup.
                form.Fields.Add(form.CreateField(StringTable.Get(-598205167), string.Empty, localizer.Localize(StringTable.Get(-598205137)), StringTable.Get(-598187740), 4, 0, StringTable.Get(-598203863), new ValidationHandler(ValidateName), NameLabel, NameBox, new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key = Key.F1,                                   // Tasto
                        handler = new KeyHandler(PickName),             // Azione
                        trigger = NameLookupButton                      // Oggetto
                    }
                }));
                // The note field works like the name field, with PickNote and ValidateNote.
                form.Fields.Add(form.CreateField(StringTable.Get(-598205135), string.Empty, localizer.Localize(StringTable.Get(-598204977)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ValidationHandler(ValidateNote), NoteLabel, NoteBox, new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key = Key.F1,                                   // Tasto
                        handler = new KeyHandler(PickNote),             // Azione
                        trigger = NoteLookupButton                      // Oggetto
                    }
                }));
                form.Fields.Add(form.CreateField(StringTable.Get(-598204975), string.Empty, localizer.Localize(StringTable.Get(-598204948)), StringTable.Get(-598201720), 11, 0, StringTable.Get(-598205091), new ValidationHandler(RefreshPreview), CodeLabel, CodeBox, null, null));
                // The document date field starts at the current date and time.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204929), DateTime.Now, localizer.Localize(StringTable.Get(-598205048)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(RefreshPreview), DateLabel, DateBox, new List<ShortcutBinding2>()
                {
                    new ShortcutBinding2()
                    {
                        key = Key.F1,                                   // Tasto
                        handler = new KeyHandler(form.OpenPicker)       // Azione
                    }
                }));

                // Started only after every field is added, so the controller knows the full field
                // set when it loads.
                form.Start();
            }
            else
            {
                // Without a record there is nothing to edit or preview, so both action buttons are
                // turned off.
                ConfirmButton.IsEnabled = false;
                CancelButton.IsEnabled = false;
            }
        }
        /// <summary>
        /// Passes the record's key field and the four boxes to reports.TryFillDefaultDates. It
        /// refreshes the preview whatever that returns and hands the helper's result back to the
        /// form as the validation outcome.
        /// </summary>
        private bool FillDefaultDates()
        {
            bool    lRet = reports.TryFillDefaultDates(record.FieldGet(StringTable.Get(-598192960)), StartDateBox, QuantityBox, PriceBox, EndDateBox);

            RefreshPreview();

            return lRet;
        }
        /// <summary>
        /// Opens a modal lookup dialog that writes the chosen value into NoteBox. ShowDialog blocks
        /// until the dialog closes, so the refresh sees the new value; it returns true whether or
        /// not a value was chosen.
        /// </summary>
        private bool PickNote()
        {
            LookupDialog Azioni_ = new LookupDialog(StringTable.Get(-598205031), new List<DialogField>()
            {
                new DialogField()
                {
                    FieldName = StringTable.Get(-598205037),
                    TargetBox = NoteBox
                }
            }, DialogMode.Select)
            {
                Owner = this
            };

            Azioni_.ShowDialog();

            RefreshPreview();

            return true;
        }
        /// <summary>
        /// Same pattern as PickNote, filling NameBox from its own lookup.
        /// </summary>
        private bool PickName()
        {
            LookupDialog Azioni_ = new LookupDialog(StringTable.Get(-598205023), new List<DialogField>()
            {
                new DialogField()
                {
                    FieldName = StringTable.Get(-598204997),
                    TargetBox = NameBox
                }
            }, DialogMode.Select)
            {
                Owner = this
            };

            Azioni_.ShowDialog();

            RefreshPreview();

            return true;
        }
        /// <summary>
        /// Checks the note field's text through lookup.ExecuteLookupValue, with a single parameter
        /// whose value is empty. The error text is received but not shown here, and the preview is
        /// refreshed even when the check fails.
        /// </summary>
        private bool ValidateNote()
        {
            string lErrore;
            var par = new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598205037),
                    Value = String.Empty
                }
            };

            bool lRet = lookup.ExecuteLookupValue(form, StringTable.Get(-598205135), form.GetFieldText(StringTable.Get(-598205135)), 2, ValidationMode.Default, StringTable.Get(-598205367), par, StringTable.Get(-598205374), out lErrore);

            RefreshPreview();

            return lRet;
        }
        /// <summary>
        /// Same as ValidateNote, for the name field with its own lookup source and length.
        /// </summary>
        private bool ValidateName()
        {
            string lErrore;
            var par = new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598204997),
                    Value = String.Empty
                }
            };

            bool lRet = lookup.ExecuteLookupValue(form, StringTable.Get(-598205167), form.GetFieldText(StringTable.Get(-598205167)), 4, ValidationMode.Default, StringTable.Get(-598205360), par, StringTable.Get(-598205331), out lErrore);

            RefreshPreview();

            return lRet;
        }
        /// <summary>
        /// The template is read before the selector is bound. Setting SelectedIndex to a new index
        /// raises SelectionChanged, which renders the preview and needs the template.
        /// </summary>
        private bool LoadTemplate()
        {
            string lErrore;
            template = lookup.FetchField(StringTable.Get(-598205317), out lErrore);

            ReportSelector.ItemsSource = reportItems;
            ReportSelector.SelectedIndex = helpers.FindItemIndex(currentCode, reportItems, MatchMode.Exact);

            return true;
        }

        /// <summary>
        /// Reloads the record for the newly selected code and copies its values into the boxes. A
        /// date whose Year is 1 (DateTime's minimum, meaning unset) and a number equal to 0 show as
        /// empty. The name box falls back to another field when the first one parses to zero.
        /// </summary>
        private void ReportSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            record = reports.CreateByCodeQuery((string)ReportSelector.SelectedValue, null);

            try
            {
                if (record.Status)
                {
                    StartDateBox.Text = (record.FieldGetDate(StringTable.Get(-598192877)).Year != 1) ? helpers.FormatDate(record.FieldGetDate(StringTable.Get(-598192877))) : string.Empty;
                    EndDateBox.Text = (record.FieldGetDate(StringTable.Get(-598205431)).Year != 1) ? helpers.FormatDate(record.FieldGetDate(StringTable.Get(-598205431))) : string.Empty;
                    QuantityBox.Text = (record.FieldGetDouble(StringTable.Get(-598205433)) == 0) ? string.Empty : helpers.FormatFixed(record.FieldGetDouble(StringTable.Get(-598205433)), 0);
                    PriceBox.Text = (record.FieldGetDouble(StringTable.Get(-598205419)) == 0) ? string.Empty : helpers.FormatFixed(record.FieldGetDouble(StringTable.Get(-598205419)), 0);
                    NameBox.Text = (helpers.ParseIntOrZero(record.FieldGet(StringTable.Get(-598205405))) == 0) ? record.FieldGet(StringTable.Get(-598192626)) : record.FieldGet(StringTable.Get(-598205405));
                    NoteBox.Text = record.FieldGet(StringTable.Get(-598197804));
                    // Unlike quantity and price, the code is written even when it is zero.
                    CodeBox.Text = helpers.FormatFixed(record.FieldGetDouble(StringTable.Get(-598192743)), 0);
                }

                // Folder of the preview images. When it starts with a particular two-character
                // prefix, that prefix is replaced by the executable's directory plus a separator
                // string.
                string ImageSub = reports.LookupValue(StringTable.Get(-598205391), null);

                if (ImageSub.Substring(0, 2) == StringTable.Get(-598205234))
                    ImageSub = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + StringTable.Get(-598205223) + ((ImageSub.Substring(0, 2) == StringTable.Get(-598205234)) ? ImageSub.Substring(2) : ImageSub);

                // The image file name comes from the record; when the file is missing the preview
                // image is cleared, so no image from the previous entry stays visible.
                string img = System.IO.Path.Combine(ImageSub, record.FieldGet(StringTable.Get(-598205231)));

                if (FileSystemHelper.TryFileExists(img))
                    PreviewImage.Source = new BitmapImage(new Uri(img));
                else
                    PreviewImage.Source = null;

            }
            catch (Exception)
            {

            }

            // Runs after the try block, so the preview is rebuilt even when filling the boxes
            // throws.
            RefreshPreview();
        }

        /// <summary>
        /// Renders only when the document date box is empty or holds a valid date; otherwise it
        /// shows a localized message in the status bar. The result serves as the validation result
        /// of the fields that use it.
        /// </summary>
        private bool RefreshPreview()
        {
            bool chkOk = (DateBox.Text == string.Empty || helpers.IsValidDateString(DateBox.Text));

            if ( chkOk )
                ComposeDocument();
            else
                StatusBar.statusLabel.Text = localizer.Localize(StringTable.Get(-598205201));

            return chkOk;
        }

        // composizione della lettera di trattamento
        private void ComposeDocument()
        {
            // Walks the template from placeholder to placeholder, copying the text between them
            // and replacing each [[name]] with a computed value. For example, "A[[x]]B[[y]]C"
            // gives positions 1/4 and then 7/10; after y, lPos is 12, no further [[ is found, and
            // the tail "C" is appended after the loop.
            try
            {
                string lTesto = string.Empty, lvCampo;
                MyQuery lDatiCIV;
                int lPos = 0, lPosApe = 0, lPosChi = 0;

                lPosApe = template.IndexOf("[[", lPos);
                lPosChi = template.IndexOf("]]", lPos);
                lTesto = string.Empty;
                // The loop ends when no opening or closing marker is left, or when lPos has been
                // set to -1 because the last placeholder ended the template.
                while ((lPosApe >= 0) && ((lPosChi >= 0) && (lPos >= 0)))
                {
                    lTesto += template.Substring(lPos, lPosApe - lPos);
                    lvCampo = template.Substring(lPosApe + 2, lPosChi - lPosApe - 2);

                    // Known names map to SaveEntry values, record dates, form values or lookups.
                    // Any other name is replaced by the record field of that name when it exists,
                    // and by nothing otherwise.
                    if (lvCampo == StringTable.Get(-598180885))
                        lTesto += reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
                    else if (lvCampo == StringTable.Get(-598205312))
                        lTesto += reports.SaveEntry(StringTable.Get(-598188247), null, null, null);
                    else if (lvCampo == StringTable.Get(-598188806))
                        lTesto += reports.SaveEntry(StringTable.Get(-598192009), null, null, null) + StringTable.Get(-598193052) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598193052) + reports.SaveEntry(StringTable.Get(-598192124), null, null, null);
                    else if (lvCampo == StringTable.Get(-598205294))
                        lTesto += reports.SaveEntry(StringTable.Get(-598205294), null, null, null);
                    else if (lvCampo == StringTable.Get(-598192612))
                    {
                        if (helpers.HasDate(record.FieldGetDate(StringTable.Get(-598192612))))
                            lTesto += record.FieldGetDate(StringTable.Get(-598192612)).ToLongDateString();
                        else
                            lTesto += localizer.Localize(StringTable.Get(-598205201));
                    }
                    else if (lvCampo == StringTable.Get(-598192418))
                        lTesto += record.FieldGetDate(StringTable.Get(-598192418)).ToLongDateString();
                    else if (lvCampo == StringTable.Get(-598204929))
                    {
                        // Written only when the form's date is set, prefixed by another SaveEntry
                        // value and a separator.
                        if (helpers.HasDate(form.GetDate(StringTable.Get(-598204929))))
                            lTesto += reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598193052) + ((form.GetDate(StringTable.Get(-598204929)).Year == 1) ? string.Empty : form.GetDate(StringTable.Get(-598204929)).ToLongDateString());
                    }
                    else if (lvCampo == StringTable.Get(-598205374))
                        lTesto += reports.ReadQueryValue(StringTable.Get(-598205367), StringTable.Get(-598205037), NoteBox.Text, StringTable.Get(-598205374), null);
                    else if (lvCampo == StringTable.Get(-598192877))
                    {
                        if (helpers.HasDate(form.GetDate(StringTable.Get(-598204697))))
                            lTesto += form.GetDate(StringTable.Get(-598204697)).ToLongDateString();
                    }
                    else if (lvCampo == StringTable.Get(-598205278))
                        lTesto += record.FieldGet(StringTable.Get(-598192484)) + StringTable.Get(-598193052) + record.FieldGet(StringTable.Get(-598192470)) + StringTable.Get(-598184856) + record.FieldGet(StringTable.Get(-598192456));
                    else if (lvCampo == StringTable.Get(-598205257))
                    {
                        lTesto += (form.GetDate(StringTable.Get(-598204799)).Year == 1) ? string.Empty : form.GetDate(StringTable.Get(-598204799)).ToLongDateString();
                    }
                    else if (lvCampo == StringTable.Get(-598205433))
                        lTesto += form.GetDouble(StringTable.Get(-598204763)).ToString(StringTable.Get(-598192888));
                    else if (lvCampo == StringTable.Get(-598205602))
                        lTesto += helpers.NumberToWordsRounded(form.GetDouble(StringTable.Get(-598204763)));
                    else if (lvCampo == StringTable.Get(-598205419))
                        lTesto += form.GetDouble(StringTable.Get(-598205088)).ToString(StringTable.Get(-598181322));
                    else if (lvCampo == StringTable.Get(-598205597))
                        lTesto += NameBox.Text + StringTable.Get(-598193052) + reports.ReadQueryValue(StringTable.Get(-598205360), StringTable.Get(-598204997), NameBox.Text, StringTable.Get(-598205331), null);
                    else if (lvCampo == StringTable.Get(-598205694))
                    {
                        // Summary block: the rows are queried with the record's key and
                        // contextCode as parameters.
                        var par = new List<QueryParameter>()
                        {
                            new QueryParameter()
                            {
                                Name = StringTable.Get(-598192902),
                                Value = record.FieldGet(StringTable.Get(-598192960))
                            },
                            new QueryParameter()
                            {
                                Name = StringTable.Get(-598193341),
                                Value = contextCode
                            }
                        };

                        lDatiCIV = connection.AddQuery(StringTable.Get(-598205673), par, true);

                        if (lDatiCIV.Status)
                        {
                            // Adds up the inclusive span of each row (second column minus first
                            // plus one). For example, rows 1–10 and 15–40 give 10 + 26 = 36.
                            double lTotale = 0;
                            while (lDatiCIV.Status)
                            {
                                lTotale += lDatiCIV.FieldGetDouble(StringTable.Get(-598193283)) - lDatiCIV.FieldGetDouble(StringTable.Get(-598193297)) + 1;
                                lDatiCIV.Skip();
                            }
                            // Lines are written only when the total exceeds 30. Refresh(true)
                            // re-reads the rows because the summing pass has already moved past
                            // the last one.
                            if (lTotale > 30)
                            {
                                lDatiCIV.Refresh(true);
                                while (lDatiCIV.Status)
                                {
                                    lTesto += string.Format(StringTable.Get(-598205543), contextCode, lDatiCIV.FieldGet(StringTable.Get(-598193327)), lDatiCIV.FieldGet(StringTable.Get(-598193297)), contextCode, lDatiCIV.FieldGet(StringTable.Get(-598193327)), lDatiCIV.FieldGet(StringTable.Get(-598193283)));
                                    lDatiCIV.Skip();
                                }
                            }
                        }
                        // Released in every case once the summary branch finishes, whether or not
                        // any row was read.
                        lDatiCIV.FreeQuery();
                    }
                    else if (lvCampo == StringTable.Get(-598205509))
                    {
                        // Builds a lookup value, adds a separator when the record field is not one
                        // specific value, and then adds the form's code number.
                        lvCampo = reports.ReadQueryValue(StringTable.Get(-598205875), StringTable.Get(-598205882), record.FieldGet(StringTable.Get(-598200428)), StringTable.Get(-598192843), null);

                        if (record.FieldGet(StringTable.Get(-598200428)) != StringTable.Get(-598200414))
                            lvCampo += StringTable.Get(-598194988);

                        lvCampo += form.GetDouble(StringTable.Get(-598204975)).ToString(StringTable.Get(-598192888));

                        lTesto += lvCampo;
                    }
                    else if (lvCampo == StringTable.Get(-598205868))
                        lTesto += helpers.NumberToWordsRounded(form.GetDouble(StringTable.Get(-598204975)));
                    else if (record.FieldPos(lvCampo) >= 0)
                        lTesto += record.FieldGet(lvCampo);
                    // The next search starts after the closing marker. lPosChi keeps its old value
                    // when no further [[ exists, so the tail copy below still starts at the right
                    // place.
                    lPos = lPosChi + 2;
                    if (lPos < template.Length)
                    {
                        lPosApe = template.IndexOf("[[", lPos);
                        if (lPosApe >= 0)
                            lPosChi = template.IndexOf("]]", lPosApe);
                    }
                    else
                        lPos = -1;
                }

                // When the assembled text is empty, the viewer keeps its previous content.
                if (lTesto.Length > 0)
                {
                    // Appends whatever follows the last closing marker.
                    if (lPosChi + 2 < template.Length)
                        lTesto += template.Substring(lPosChi + 2);

                    // The text is encoded as UTF-8 bytes and loaded as RTF over the whole
                    // selection, which replaces the entire document. Setting PageWidth to the
                    // viewer's width first makes lines wrap to the visible area.
                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(lTesto));
                    try
                    {
                        ms.Position = 0;                    // Reset the stream back to start (to note access error in future statements)
                        ReportViewer.Document.PageWidth = ReportViewer.ActualWidth;
                        ReportViewer.SelectAll();
                        ReportViewer.Selection.Load(ms, DataFormats.Rtf);
                        // Rtb information: Loading the stream takes the cursor to the end of the document / selection range, I opted to assert
                        //   the start of the document after loading.
                        ReportViewer.ScrollToHome();
                        ReportViewer.CaretPosition = ReportViewer.CaretPosition.DocumentStart;
                    }
                    finally
                    {
                        ms.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or loading the document is shown in a message box
                // with a localized title and the exception text.
                DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
            }
        }

        // esecuzione dello script di aggiornamento anagrafico
        private bool SaveRecord()
        {
            // The record's key value selects the row to update.
            var par = new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-598192960),
                    Value = record.FieldGet(StringTable.Get(-598192960))
                }
            };

            MyQuery ObjP = connection.AddQuery(StringTable.Get(-598205827), new List<QueryParameter>(), true);

            // The update below runs inside this transaction: a negative result from Update rolls
            // it back, and any other result commits it.
            DbTransaction handler = connection.BeginTransaction();

            ObjP.ClearFieldsInfo();
            // The two dates, quantity and price, name and note are copied from the form fields
            // into the query before the update.
            ObjP.FieldPutDate(StringTable.Get(-598192877), form.GetDate(StringTable.Get(-598204697)));
            ObjP.FieldPutDate(StringTable.Get(-598205431), form.GetDate(StringTable.Get(-598204799)));
            ObjP.FieldPut(StringTable.Get(-598205433), form.GetDouble(StringTable.Get(-598204763)), 0, false);
            ObjP.FieldPut(StringTable.Get(-598205419), form.GetDouble(StringTable.Get(-598205088)), 0, false);
            ObjP.FieldPut(StringTable.Get(-598205405), form.GetString(StringTable.Get(-598205167)));
            ObjP.FieldPut(StringTable.Get(-598197804), form.GetString(StringTable.Get(-598205135)));
            if (ObjP.Update(StringTable.Get(-598204694), StringTable.Get(-598205907), par, handler) < 0)
                connection.Rollback(handler);
            else
                connection.Commit(handler);

            return false;
        }

        /// <summary>
        /// Sends the rendered document in ReportViewer to DialogService for printing.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.TryPrintDocument(ReportViewer);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the query of the entry selected last.
            record.FreeQuery();
        }

        /// <summary>
        /// Keeps the document's page width equal to the viewer's width on resize, so the text
        /// rewraps as it does after each render.
        /// </summary>
        private void ReportViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReportViewer.Document.PageWidth = ReportViewer.ActualWidth;
        }


    }
}
