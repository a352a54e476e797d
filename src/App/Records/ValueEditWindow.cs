/*
 * Edits the numeric weight of one ProbeResult in a window whose form handling is run by a
 * FormController. The controller gets load and save callbacks, one validated numeric field seeded
 * from the current weight, and F1/F2 shortcuts that fill the box from ReportBuilder lookups.
 * Saving writes the parsed weight and a formatted Source back, marks the result checked and
 * refreshes the selection control.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// ValueEditWindow.xaml
    /// </summary>
    public sealed partial class ValueEditWindow : BaseWindow
    {
        ItemSelectionControl BIds;
        ProbeResult BIdi;
        readonly ReportBuilder ProT = new();
        readonly CommonHelpers Tools = new();
        FormController? Cntr;

        public ValueEditWindow(ItemSelectionControl b, ProbeResult e)
        {
            // InitializeComponent must run first so that StatusPanel, ValueBox and the buttons
            // exist before Startup_tools hands them to the controller.
            InitializeComponent();
            this.BIds = b;
            this.BIdi = e;
            this.Startup_tools();
        }
        void Startup_tools()
        {
            Cntr = new()
            {
                SourceName = StringTable.Get(-598204694),
                HostWindow = this,
                OnLoad = LoadRecord,
                Mode = EditMode.Edit,
                OnSave = SaveRecord,
                StatusControl = StatusPanel,
                ConfirmControl = ConfirmButton,
            };
            Cntr.Fields.Add(Cntr.CreateField(StringTable.Get(-598192743), BIdi.GetWeight().ToString(), Cntr.ValidateNumber, ValueLabel, ValueBox,
                new List<ShortcutBinding2> { new() { key = Key.F1, handler = GenerateValue, trigger = GenerateButton, },
                    new() { key = Key.F2, handler = ResetValue, trigger = ResetButton, },
                }));
            // Initialize is called only after the field is added, so the controller sees the
            // complete field list.
            Cntr.Initialize();
        }
        bool GenerateValue()
        {
            ValueBox.Text = ProT.LookupValue(StringTable.Get(-598169711), null);
            return true;
        }
        bool ResetValue()
        {
            ValueBox.Text = ProT.LookupValue(StringTable.Get(-598121772), null);
            return true;
        }
        bool LoadRecord()
        {
            IdBox.Text = BIdi.Id;
            NameBox.Text = BIdi.Name;
            return true;
        }
        bool SaveRecord()
        {
            string TableName = string.Empty;
            // TableName starts empty and is passed by ref, so ApplyFormatMask may change it, but
            // it is not read afterwards.
            BIdi.SetWeight(Tools.ParseDoubleInvariant(Tools.ApplyFormatMask(ref TableName, ValueBox.Text, StringTable.Get(-598082396), true)));
            BIdi.Source = BIdi.GetWeight().ToString(StringTable.Get(-598192888), System.Globalization.CultureInfo.InvariantCulture).TrimStart();
            BIdi.Checked = true;
            // The filter is refreshed after the weight and Checked are written, so it works on the
            // new values.
            BIds.RefreshFilter();
            return true;
        }
    }
}
