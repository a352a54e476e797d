/*
 * A window that fills in its form and shows itself as soon as it is built, so creating an instance
 * is enough to display it. A connection and a localizer are read from a shared value store under
 * fixed keys while the fields are initialized, before either constructor body runs. OpenReport
 * builds one for the context's active window and returns an empty string.
 */
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class ReportWindow5 : BaseWindow
    {
        private readonly DataHelper helper = new DataHelper();

        private readonly LookupService lookupService = new LookupService();

        // CLASSES & STRUCTURES

        private RecordForm recordForm;

        /// <summary>
        /// The direct cast throws InvalidCastException if the stored value has another type.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)DataHelper.GetSharedValue(@"{DD21D180-8EE3-4D87-8DCC-2E3BD1CEA6C3}");

        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(@"{D34ABCC8-B34C-43D2-9996-BB6CC8589100}"));

        private readonly QueryService queryService = new QueryService();

        private PageWriter pageWriter;

        // FIELDS

        private readonly string code = string.Empty;

        private readonly string description = string.Empty;

        private readonly string reference = string.Empty;

        private List<ChoiceItem> periodChoices;
        private string yearText;

        private string periodText;

        private string templateName;

        private readonly int level;

        /// <summary>
        /// Field initializers run before the constructor body, so these settings exist before
        /// InitializeForm is called.
        /// </summary>
        private PageSettings pageSettings = CreatePageSettings();

        public ReportWindow5(string code, string description, string caption, string filter, int level)
            : base()
        {
            InitializeComponent();

            // Here the owner is set after InitializeComponent; the other constructor sets it
            // before.
            this.Owner = Application.Current.MainWindow;

            //------------------------------------------------------------------------------------------------------

            this.code = code;

            this.description = description;

            this.level = level;

            InitializeForm();

            base.Show();
        }

        public ReportWindow5(Window owner)
                : base()
        {
            this.Owner = owner;

            //------------------------------------------------------------------------------------------------------

            InitializeComponent();

            InitializeForm();

            base.Show();
        }

        // METHODS

        public static string OpenReport(RecordContext context)
        {
            // The instance is not kept, because the constructor already shows the window.
            new ReportWindow5(context.ActiveWindow);

            return string.Empty;
        }

        private static PageSettings CreatePageSettings()
        {
            // Starts from row 999, then sets right 4, left 185, top 270 and bottom 0.
            PageSettings settings = new PageSettings { Row = 999 };

            settings.SetRight(4);
            settings.SetLeft(185);
            settings.SetTop(270);
            settings.SetBottom(0);

            return settings;
        }
    }
}
