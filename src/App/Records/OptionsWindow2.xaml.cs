/*
 * A WPF dialog, owned by the main window, shows 47 labelled input fields and a combo of 22
 * standard descriptions whose text can be previewed and printed. Each field starts with a value
 * from the report builder and is handed the form controller's own ValidateField. The second
 * character of the transaction type sets the mode. 'N' disables every editor and the close button.
 * 'I' makes the controller's save callback write every field inside one database transaction.
 * Choosing a description loads its fetched text into a rich text preview, and the print button
 * turns that preview into an XPS document shown in a viewer window.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for OptionsWindow2.xaml
    /// </summary>
    public sealed partial class OptionsWindow2 : BaseWindow
    {
        #region private fields
        /// <summary>
        /// Form controller that owns every input field, the save and load callbacks and the status
        /// panel. It is created in InitializeForm, so it is null until the constructor has called
        /// that method.
        /// </summary>
        private FormController e_ToProcess;
        private string lg1Id;
        /// <summary>
        /// Only its second character (index 1) is read. 'N' locks the form in InitializeForm, and
        /// 'I' lets SaveChanges write to the database. The string must be at least two characters
        /// long, or reading index 1 throws.
        /// </summary>
        private string transType;
        private string description;
        private int alacIndex;
        private readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Field initializers run before the constructor body, so the shared connection is fetched
        /// and cast when the window is created. If the stored object is not a MyConnect, the cast
        /// throws and the window is never built.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Localizer built from a string read out of the shared value store. It turns every field
        /// caption and description caption into display text.
        /// </summary>
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Serves two purposes: it supplies the starting value of each field (LookupValue) and
        /// later writes each field back (ExecuteUpdate) under the same key.
        /// </summary>
        private readonly ReportBuilder reportBuilder = new ReportBuilder();
        /// <summary>
        /// Backing list for ItemCombo. An entry's position in the list equals its combo index, and
        /// both event handlers use that index to reach it.
        /// </summary>
        private readonly List<LookupItem> standardDescriptions = new List<LookupItem>();
        #endregion private fields

        /// <summary>
        /// Stores the caller's values, then builds the XAML controls, then registers the fields.
        /// The StandardDesc argument is accepted but not stored.
        /// </summary>
        public OptionsWindow2(string LG1ID, string TransType, string myDesc, string StandardDesc, int lAlacIndex)
        {
            // Sets the application's main window as owner, so this dialog stays tied to it.
            this.Owner = Application.Current.MainWindow;
            this.lg1Id = LG1ID;
            this.transType = TransType;
            this.description = myDesc;
            // transType must be assigned before InitializeForm runs, because InitializeForm reads
            // transType[1].
            this.alacIndex = lAlacIndex;
            // Must run before InitializeForm, which refers to named XAML elements (FieldLabelNN,
            // FieldValueNN, statusPanel, CloseButton, ItemCombo). Those references are null until
            // InitializeComponent has run.
            InitializeComponent();
            InitializeForm();
        }

        #region Private Functions

        /// <summary>
        /// Configures the form controller, registers the 47 fields in a fixed order and applies the
        /// read-only mode when the type calls for it. It then fills the description list and
        /// selects its first entry.
        /// </summary>
        private void InitializeForm()
        {
            // Ties the controller to this window. Activatetab1 becomes the load handler, and the
            // compiler picks whichever overload matches LoadHandler's signature. SaveChanges
            // becomes the save handler, and the status panel and close button are handed to the
            // controller.
            this.e_ToProcess = new FormController
            {
                FormName = StringTable.Get(-598089135),
                HostWindow = this,
                OnLoad = new LoadHandler(Activatetab1),
                Mode = EditMode.Edit,
                OnSave = new SaveHandler(SaveChanges),
                StatusPanel = statusPanel,
                ActionButton = CloseButton
            };
            // Every call follows one pattern. A StringTable key serves as the field name and is
            // also the key passed to LookupValue for the starting value. A localized caption, a
            // type string, two integers and a format string come next, then the controller's
            // ValidateField and the numbered label/value control pair. Fields are stored in this
            // order, and SaveChanges writes them in the same order.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598115984), this.reportBuilder.LookupValue(StringTable.Get(-598115984), null), this.localizer.Localize(StringTable.Get(-598089110)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel01, this.FieldValue01, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598116083), this.reportBuilder.LookupValue(StringTable.Get(-598116083), null), this.localizer.Localize(StringTable.Get(-598089092)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel02, this.FieldValue02, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598116077), this.reportBuilder.LookupValue(StringTable.Get(-598116077), null), this.localizer.Localize(StringTable.Get(-598089202)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel03, this.FieldValue03, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598116052), this.reportBuilder.LookupValue(StringTable.Get(-598116052), null), this.localizer.Localize(StringTable.Get(-598089200)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel04, this.FieldValue04, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598116039), this.reportBuilder.LookupValue(StringTable.Get(-598116039), null), this.localizer.Localize(StringTable.Get(-598089182)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel05, this.FieldValue05, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598128650), this.reportBuilder.LookupValue(StringTable.Get(-598128650), null), this.localizer.Localize(StringTable.Get(-598089164)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel06, this.FieldValue06, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598115889), this.reportBuilder.LookupValue(StringTable.Get(-598115889), null), this.localizer.Localize(StringTable.Get(-598089018)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel07, this.FieldValue07, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598115880), this.reportBuilder.LookupValue(StringTable.Get(-598115880), null), this.localizer.Localize(StringTable.Get(-598088984)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel08, this.FieldValue08, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598115883), this.reportBuilder.LookupValue(StringTable.Get(-598115883), null), this.localizer.Localize(StringTable.Get(-598088966)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel09, this.FieldValue09, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598115845), this.reportBuilder.LookupValue(StringTable.Get(-598115845), null), this.localizer.Localize(StringTable.Get(-598089076)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel10, this.FieldValue10, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598174796), this.reportBuilder.LookupValue(StringTable.Get(-598174796), null), this.localizer.Localize(StringTable.Get(-598089058)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel11, this.FieldValue11, null, null));
            // Unlike the default 6, 2 settings, this field uses 7, 0 and its own format string.
            // Fields 16 and 17 share those settings.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122224), this.reportBuilder.LookupValue(StringTable.Get(-598122224), null), this.localizer.Localize(StringTable.Get(-598089051)), StringTable.Get(-598201720), 7, 0, StringTable.Get(-598089400), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel12, this.FieldValue12, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121929), this.reportBuilder.LookupValue(StringTable.Get(-598121929), null), this.localizer.Localize(StringTable.Get(-598089379)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel13, this.FieldValue13, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121788), this.reportBuilder.LookupValue(StringTable.Get(-598121788), null), this.localizer.Localize(StringTable.Get(-598089373)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel14, this.FieldValue14, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598089464), this.reportBuilder.LookupValue(StringTable.Get(-598089464), null), this.localizer.Localize(StringTable.Get(-598089445)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel15, this.FieldValue15, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598169711), this.reportBuilder.LookupValue(StringTable.Get(-598169711), null), this.localizer.Localize(StringTable.Get(-598089437)), StringTable.Get(-598201720), 7, 0, StringTable.Get(-598089400), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel16, this.FieldValue16, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121772), this.reportBuilder.LookupValue(StringTable.Get(-598121772), null), this.localizer.Localize(StringTable.Get(-598089418)), StringTable.Get(-598201720), 7, 0, StringTable.Get(-598089400), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel17, this.FieldValue17, null, null));
            // The only field registered with 2, 0 and this format string.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598089251), this.reportBuilder.LookupValue(StringTable.Get(-598089251), null), this.localizer.Localize(StringTable.Get(-598089238)), StringTable.Get(-598201720), 2, 0, StringTable.Get(-598089232), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel18, this.FieldValue18, null, null));
            // Uses 3, 0 with a format string that field 38 shares.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598089332), this.reportBuilder.LookupValue(StringTable.Get(-598089332), null), this.localizer.Localize(StringTable.Get(-598089316)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel19, this.FieldValue19, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121973), this.reportBuilder.LookupValue(StringTable.Get(-598121973), null), this.localizer.Localize(StringTable.Get(-598089296)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel20, this.FieldValue20, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122036), this.reportBuilder.LookupValue(StringTable.Get(-598122036), null), this.localizer.Localize(StringTable.Get(-598089639)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel21, this.FieldValue21, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121818), this.reportBuilder.LookupValue(StringTable.Get(-598121818), null), this.localizer.Localize(StringTable.Get(-598089619)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel22, this.FieldValue22, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122177), this.reportBuilder.LookupValue(StringTable.Get(-598122177), null), this.localizer.Localize(StringTable.Get(-598089615)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel23, this.FieldValue23, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121739), this.reportBuilder.LookupValue(StringTable.Get(-598121739), null), this.localizer.Localize(StringTable.Get(-598089721)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel24, this.FieldValue24, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598169681), this.reportBuilder.LookupValue(StringTable.Get(-598169681), null), this.localizer.Localize(StringTable.Get(-598089681)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel25, this.FieldValue25, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598198012), this.reportBuilder.LookupValue(StringTable.Get(-598198012), null), this.localizer.Localize(StringTable.Get(-598089676)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel26, this.FieldValue26, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598089509), this.reportBuilder.LookupValue(StringTable.Get(-598089509), null), this.localizer.Localize(StringTable.Get(-598089494)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel27, this.FieldValue27, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121833), this.reportBuilder.LookupValue(StringTable.Get(-598121833), null), this.localizer.Localize(StringTable.Get(-598089486)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel28, this.FieldValue28, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121852), this.reportBuilder.LookupValue(StringTable.Get(-598121852), null), this.localizer.Localize(StringTable.Get(-598089574)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel29, this.FieldValue29, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122173), this.reportBuilder.LookupValue(StringTable.Get(-598122173), null), this.localizer.Localize(StringTable.Get(-598089566)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel30, this.FieldValue30, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122143), this.reportBuilder.LookupValue(StringTable.Get(-598122143), null), this.localizer.Localize(StringTable.Get(-598081719)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel31, this.FieldValue31, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122159), this.reportBuilder.LookupValue(StringTable.Get(-598122159), null), this.localizer.Localize(StringTable.Get(-598081711)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel32, this.FieldValue32, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121803), this.reportBuilder.LookupValue(StringTable.Get(-598121803), null), this.localizer.Localize(StringTable.Get(-598081690)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel33, this.FieldValue33, null, null));
            // Uses 6, 0 with a format string that fields 36, 37 and 47 share.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081779), this.reportBuilder.LookupValue(StringTable.Get(-598081779), null), this.localizer.Localize(StringTable.Get(-598081766)), StringTable.Get(-598201720), 6, 0, StringTable.Get(-598081760), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel34, this.FieldValue34, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081741), this.reportBuilder.LookupValue(StringTable.Get(-598081741), null), this.localizer.Localize(StringTable.Get(-598081600)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel35, this.FieldValue35, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122128), this.reportBuilder.LookupValue(StringTable.Get(-598122128), null), this.localizer.Localize(StringTable.Get(-598081578)), StringTable.Get(-598201720), 6, 0, StringTable.Get(-598081760), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel36, this.FieldValue36, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598122240), this.reportBuilder.LookupValue(StringTable.Get(-598122240), null), this.localizer.Localize(StringTable.Get(-598081537)), StringTable.Get(-598201720), 6, 0, StringTable.Get(-598081760), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel37, this.FieldValue37, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598121096), this.reportBuilder.LookupValue(StringTable.Get(-598121096), null), this.localizer.Localize(StringTable.Get(-598081660)), StringTable.Get(-598201720), 3, 0, StringTable.Get(-598089307), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel38, this.FieldValue38, null, null));
            // The only field registered with 6, 3 and its own format string.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598169665), this.reportBuilder.LookupValue(StringTable.Get(-598169665), null), this.localizer.Localize(StringTable.Get(-598081622)), StringTable.Get(-598201720), 6, 3, StringTable.Get(-598081613), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel39, this.FieldValue39, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598151953), this.reportBuilder.LookupValue(StringTable.Get(-598151953), null), this.localizer.Localize(StringTable.Get(-598081981)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel40, this.FieldValue40, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598114526), this.reportBuilder.LookupValue(StringTable.Get(-598114526), null), this.localizer.Localize(StringTable.Get(-598081962)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel41, this.FieldValue41, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081921), this.reportBuilder.LookupValue(StringTable.Get(-598081921), null), this.localizer.Localize(StringTable.Get(-598082036)), StringTable.Get(-598201720), 6, 2, StringTable.Get(-598142002), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel42, this.FieldValue42, null, null));
            // Fields 43 to 46 use a different type string from every other field, together with
            // 26, 0 and a format string of their own.
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598082030), this.reportBuilder.LookupValue(StringTable.Get(-598082030), null), this.localizer.Localize(StringTable.Get(-598082002)), StringTable.Get(-598187740), 26, 0, StringTable.Get(-598081997), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel43, this.FieldValue43, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081815), this.reportBuilder.LookupValue(StringTable.Get(-598081815), null), this.localizer.Localize(StringTable.Get(-598081800)), StringTable.Get(-598187740), 26, 0, StringTable.Get(-598081997), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel44, this.FieldValue44, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081920), this.reportBuilder.LookupValue(StringTable.Get(-598081920), null), this.localizer.Localize(StringTable.Get(-598081890)), StringTable.Get(-598187740), 26, 0, StringTable.Get(-598081997), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel45, this.FieldValue45, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598081883), this.reportBuilder.LookupValue(StringTable.Get(-598081883), null), this.localizer.Localize(StringTable.Get(-598081871)), StringTable.Get(-598187740), 26, 0, StringTable.Get(-598081997), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel46, this.FieldValue46, null, null));
            this.e_ToProcess.Fields.Add(this.e_ToProcess.CreateField(StringTable.Get(-598082238), this.reportBuilder.LookupValue(StringTable.Get(-598082238), null), this.localizer.Localize(StringTable.Get(-598082219)), StringTable.Get(-598201720), 6, 0, StringTable.Get(-598081760), new ValidationHandler(this.e_ToProcess.ValidateField), this.FieldLabel47, this.FieldValue47, null, null));
            // Called only after the last Fields.Add, so it works on the complete set of 47 fields.
            this.e_ToProcess.InitializeFields();
            // Index 1 of transType is checked here after the fields exist. A null type throws
            // NullReferenceException, and a type shorter than two characters throws
            // IndexOutOfRangeException, out of the constructor.
            if (this.transType[1] == 'N')
            {
                // In the 'N' mode the close button, which was handed to the controller as its
                // action button, is disabled together with every editor.
                this.CloseButton.IsEnabled = false;
                // The loop walks the controller's whole Fields collection, so all 47 editors end
                // up disabled, not just the visible ones.
                foreach (InputField field in this.e_ToProcess.Fields)
                {
                    field.Editor.IsEnabled = false;
                }
            }
            // Each entry pairs a localized caption (Desc) with a key (Item) that
            // lbStandardDesc_SelectionChanged passes to DataLookup.FetchField. In most entries
            // both come from the same StringTable key. This entry and the ones added at 116, 126,
            // 176, 191 and 206 use two different keys.
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082178)),
                Item = StringTable.Get(-598082289)
            });
            // This entry's Item key is the one that lbStandardDesc_SelectionChanged loads as plain
            // text. Every other entry is loaded as RTF.
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082276)),
                Item = StringTable.Get(-598082259)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082265)),
                Item = StringTable.Get(-598082265)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082250)),
                Item = StringTable.Get(-598082108)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598189056)),
                Item = StringTable.Get(-598189056)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082091)),
                Item = StringTable.Get(-598082091)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082076)),
                Item = StringTable.Get(-598082076)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082062)),
                Item = StringTable.Get(-598082062)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082176)),
                Item = StringTable.Get(-598082176)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082160)),
                Item = StringTable.Get(-598082160)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082141)),
                Item = StringTable.Get(-598082141)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082125)),
                Item = StringTable.Get(-598082125)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082496)),
                Item = StringTable.Get(-598082496)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082479)),
                Item = StringTable.Get(-598082461)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082434)),
                Item = StringTable.Get(-598082434)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082546)),
                Item = StringTable.Get(-598082546)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082530)),
                Item = StringTable.Get(-598082524)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082505)),
                Item = StringTable.Get(-598082505)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082361)),
                Item = StringTable.Get(-598082361)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082348)),
                Item = StringTable.Get(-598082310)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082419)),
                Item = StringTable.Get(-598082419)
            });
            this.standardDescriptions.Add(new LookupItem
            {
                Desc = localizer.Localize(StringTable.Get(-598082406)),
                Item = StringTable.Get(-598082406)
            });
            // The combo shows this list directly, so the order in which entries were added above
            // is the order shown and the index the handlers use.
            this.ItemCombo.ItemsSource = standardDescriptions;
            // Starts with the first entry selected. Until this line runs, SelectedIndex is -1, and
            // indexing standardDescriptions with it would throw in the handlers.
            this.ItemCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Save callback given to the form controller. It returns true when nothing needs writing
        /// (second type character other than 'I') and after a successful commit. It returns false
        /// only after a rollback. Example: a type of "AI" writes all 47 fields, while "AN" or "AE"
        /// returns true at once.
        /// </summary>
        private bool SaveChanges()
        {
            if (this.transType[1] == 'I')
            {
                // Lives outside the loop, so its value carries from one field to the next. That
                // value is what is passed by reference to ApplyFormatMask.
                string StringToSave = string.Empty;
                // One transaction covers all field updates, so they are committed together or
                // rolled back together.
                var trans = connection.BeginTransaction();
                try
                {
                    // Visits the fields in the order they were registered in InitializeForm.
                    foreach (InputField field in this.e_ToProcess.Fields)
                    {
                        // Each editor is disabled just before its value is written.
                        field.Editor.IsEnabled = false;
                        // Compares the first three characters of the field name with a StringTable
                        // value, ordinal and case-sensitive. A name shorter than three characters
                        // makes Substring throw ArgumentOutOfRangeException, which lands in the
                        // catch and rolls back.
                        if (field.Name.Substring(0, 3) == StringTable.Get(-598082390))
                        {
                            // For field names with that prefix, the editor text is saved exactly
                            // as typed.
                            StringToSave = field.Editor.Text;
                        }
                        else
                        {
                            // All other fields go through ApplyFormatMask with a fixed mask string
                            // and the flag true. The current StringToSave is passed by reference,
                            // and the return value replaces it. On the first field StringToSave is
                            // still empty, and on later fields it holds the previous field's saved
                            // value.
                            StringToSave = helpers.ApplyFormatMask(ref StringToSave, field.Editor.Text, StringTable.Get(-598082396), true);
                        }
                        // Writes one field under its own name inside the shared transaction. An
                        // exception here stops the loop, so the fields that follow are never
                        // written.
                        reportBuilder.ExecuteUpdate(trans, field.Name, StringToSave);
                    }
                    // Reached only if every one of the 47 updates succeeded.
                    connection.Commit(trans);
                }
                catch
                {
                    // Any exception from the prefix check, the mask, an update or the commit rolls
                    // back all writes made so far. The exception is discarded, and the controller
                    // gets only the false result.
                    connection.Rollback(trans);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Renders the current preview box content into an XPS document titled with the selected
        /// description's caption, then opens it in a maximized viewer owned by this window.
        /// </summary>
        private void btnStdDesc_Click(object sender, RoutedEventArgs e)
        {
            // Every failure is swallowed silently, including a SelectedIndex of -1 indexing the
            // list. The user then simply sees no viewer.
            try
            {
                // Portrait and landscape values, left alignment, the number 195 and two empty
                // strings are fixed arguments. Only the title changes with the combo selection.
                XpsDocumentBuilder builder = new XpsDocumentBuilder(this, standardDescriptions[ItemCombo.SelectedIndex].Desc, PageOrientation3.Portrait, PageOrientation2.Landscape, null, Alignment.Left, 195, string.Empty, string.Empty);
                // The output is built from whatever PreviewBox holds right now, including any
                // edits made after the last selection change.
                builder.WriteRichText(PreviewBox);
                builder.WriteDocument();
                // The document is written and closed before its output path is read, so the viewer
                // opens a finished file.
                builder.CloseDocument();
                builder.ShowWindowMaximized(new XpsViewerWindow(builder.GetOutputPath(), builder, this, Alignment.Left, true), Alignment.Left);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs when the combo selection changes. It fetches the stored text for the selected
        /// entry's Item key and replaces the whole preview with it.
        /// </summary>
        private void lbStandardDesc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The combo index doubles as the list index, because the combo's ItemsSource is
                // standardDescriptions itself.
                int IList = ItemCombo.SelectedIndex;
                DataLookup lookup = new DataLookup();
                string _Transport = standardDescriptions[IList].Item;

                // Only the return value is used. The out value is received but not read.
                string _StrToUse = lookup.FetchField(_Transport, out string _ActualString);

                // When the fetch returns an empty string, the preview is left untouched and keeps
                // showing the previous entry's text.
                if (_StrToUse.Length > 0)
                {
                    // The text is encoded to UTF-8 bytes so that TextRange.Load can read it from a
                    // stream.
                    using (var Mem = new MemoryStream(Encoding.UTF8.GetBytes(_StrToUse)))
                    {
                        // Selecting everything first makes the following Load replace the entire
                        // document, not insert at the caret.
                        PreviewBox.SelectAll();
                        // Compares the entry's Item with the key of the second entry added in
                        // InitializeForm, the only one treated as plain text.
                        if (standardDescriptions[IList].Item == StringTable.Get(-598082259))
                        {
                            PreviewBox.Selection.Load(Mem, DataFormats.Text);
                        }
                        else
                        {
                            // Every other entry is parsed as RTF. Text that is not valid RTF makes
                            // Load throw, the catch swallows it, and the preview stays as it was
                            // after SelectAll.
                            PreviewBox.Selection.Load(Mem, DataFormats.Rtf);
                        }
                        // After loading, the preview is scrolled back to the top and the caret
                        // moved to the document start, so long texts open at their beginning.
                        PreviewBox.ScrollToHome();
                        PreviewBox.CaretPosition = PreviewBox.CaretPosition.DocumentStart;

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empty routed-event overload of Activatetab1. It exists next to the bool overload, and
        /// the LoadHandler delegate decides which of the two the controller calls.
        /// </summary>
        private void Activatetab1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Parameterless overload that does no work and always reports success.
        /// </summary>
        private bool Activatetab1()
        {
            return true;
        }

        /// <summary>
        /// Routed-event handler with an empty body. It has no effect when raised.
        /// </summary>
        private void chkLG1(object sender, RoutedEventArgs e)
        {
        }

        #endregion Private Functions
    }
}
