/*
 * A WPF window that inserts, updates or deletes one record through a FormController. The
 * constructor uses a caller's QueryView, whose PendingAction and selected row seed the inputs, or
 * builds its own view set to Insert. SetupFields registers every input with its validator and F1
 * bindings, then gives LoadForm and SaveRecord to the controller as its OnLoad and OnSave
 * callbacks. LoadForm fills the three combo boxes and locks the key inputs outside Insert mode.
 * SaveRecord writes all values in one transaction, then refreshes the caller's grid or, when the
 * window owns its view, stores the new Id and Name for GetRecordData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
namespace App.Records{public sealed partial class RecordEditWindow3:BaseWindow{private readonly QueryView view;private FormController form;private readonly bool hasView;private List<LookupItem>categories;private List<LookupItem>regions;private List<LookupItem>kinds;private readonly CommonHelpers helpers=new CommonHelpers();private readonly Shared.MyConnect connection=(Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));private readonly LocalizedStrings strings=new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));private readonly DataLookup lookup=new DataLookup();private readonly IdentityHolder identity=new IdentityHolder();private readonly ReportBuilder reports=new ReportBuilder();
        /// <summary>
        /// InitializeComponent has to run first, because SetupFields reads the XAML controls such
        /// as IdBox and StatusBar.
        /// </summary>
        public RecordEditWindow3(QueryView source){InitializeComponent();
            // With no source the window makes its own Insert-mode view and sets hasView to false.
            // SaveRecord later reads hasView to choose between filling the IdentityHolder and
            // refreshing a caller's grid.
            if (source!=null){view=source;hasView=true;}else{view=new QueryView((Window)this,strings.Localize(StringTable.Get(-598090607))){PendingAction=EditMode.Insert};
                hasView = false;}SetupFields(view);
        }
        /// <summary>
        /// The title array is indexed by the integer value of PendingAction, so that value must lie
        /// between 0 and 2 or the lookup on the next line throws.
        /// </summary>
        private void SetupFields(QueryView source){string[]titles={strings.Localize(StringTable.Get(-598084967)),strings.Localize(StringTable.Get(-598084972)),strings.Localize(StringTable.Get(-598084957)),};
            // The title joins the view's title, a separator and the localized mode label. The
            // controller takes its load and save callbacks and the status and save controls here,
            // before any field is added.
            Title=source.GetTitle()+StringTable.Get(-598194988)+titles[(int)source.PendingAction];form=new FormController{TableName=StringTable.Get(-598086890),OwnerWindow=this,OnLoad=LoadForm,Mode=source.PendingAction,OnSave=SaveRecord,StatusControl=StatusBar,SaveControl=SaveButton};
            // Each field gets a name, a start value, a validator, a label and an editor. The start
            // value is empty in Insert mode and otherwise comes from the source's selected row
            // under the same name. F1 or IdLookupButton on the Id field runs ShowIdLookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598163177),source.PendingAction==EditMode.Insert?string.Empty:source.GetSelectedValue(StringTable.Get(-598163177)),ValidateId,IdLabel,IdBox,new List<ShortcutBinding2>{new ShortcutBinding2{key=Key.F1,handler=ShowIdLookup,trigger=IdLookupButton}}));
            form.Fields.Add(form.CreateField(StringTable.Get(-598176831),source.PendingAction==EditMode.Insert?string.Empty:source.GetSelectedValue(StringTable.Get(-598176831)),ValidateName,NameLabel,NameBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598176891),source.PendingAction==EditMode.Insert?string.Empty:source.GetSelectedValue(StringTable.Get(-598176891)),form.AcceptValue,CodeLabel,CodeBox));
            // The date fields bind F1 to the controller's PickDate and have no trigger button.
            form.Fields.Add(form.CreateField(StringTable.Get(-598176877), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598176877)),ValidateStartDate, StartDateLabel, StartDateBox, new List<ShortcutBinding2>{new ShortcutBinding2{key=Key.F1,handler=form.PickDate}}));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090582),source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090582)), form.AcceptValue, ReferenceLabel, ReferenceBox));
            // Note is the only field whose Insert-mode start value is not empty; it gets a
            // localized default text instead.
            form.Fields.Add(form.CreateField(StringTable.Get(-598090568), source.PendingAction == EditMode.Insert ? strings.Localize(StringTable.Get(-598095074)) : source.GetSelectedValue(StringTable.Get(-598090568)), form.AcceptValue, NoteLabel, NoteBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123677), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123677)), form.AcceptValue, PhoneLabel, PhoneBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123663), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123663)), form.AcceptValue, FaxLabel, FaxBox));
            // City, Street and PostalCode share UpdateAddress as their validator, so a change to
            // any of them rebuilds AddressBox.
            form.Fields.Add(form.CreateField(StringTable.Get(-598090570), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090570)), UpdateAddress, CityLabel, CityBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090940), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090940)), UpdateAddress, StreetLabel, StreetBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090926), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090926)), UpdateAddress, PostalCodeLabel, PostalCodeBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123761), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123761)), form.AcceptValue, AddressLabel, AddressBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598176973), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598176973)), ValidateEffectiveDate, EffectiveDateLabel, EffectiveDateBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090912), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090912)), ValidateExpiryDate, ExpiryDateLabel, ExpiryDateBox, new List<ShortcutBinding2>{new ShortcutBinding2{key=Key.F1,handler=form.PickDate}}));
            form.Fields.Add(form.CreateField(StringTable.Get(-598090882), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598090882)), ValidateRenewalDate, RenewalDateLabel, RenewalDateBox, new List<ShortcutBinding2>{new ShortcutBinding2{key=Key.F1,handler=form.PickDate}}));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123494), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123494)), form.AcceptValue, AmountLabel, AmountBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123306), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123306)), form.AcceptValue, RateLabel, RateBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123480), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123480)), form.AcceptValue, TaxLabel, TaxBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123371),source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123371)), form.AcceptValue, DiscountLabel, DiscountBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123341), source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123341)), form.AcceptValue, ShippingLabel, ShippingBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598123732),source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598123732)), ValidateZone, ZoneLabel, ZoneBox));
            form.Fields.Add(form.CreateField(StringTable.Get(-598142947),source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598142947)), form.AcceptValue, WeightLabel, WeightBox));
            // Initialize is called only after the last field is added, so the controller sees the
            // full field list.
            form.Fields.Add(form.CreateField(StringTable.Get(-598142933),source.PendingAction == EditMode.Insert ? string.Empty : source.GetSelectedValue(StringTable.Get(-598142933)), form.AcceptValue, VolumeLabel, VolumeBox)); form.Initialize();
        }
        /// <summary>
        /// Opens a modal select dialog that writes its chosen values into IdBox and DescriptionBox.
        /// It returns true whatever the user does, so the F1 binding never reports a failure.
        /// </summary>
        private bool ShowIdLookup(){LookupDialog dialog=new LookupDialog(StringTable.Get(-598095042),new List<DialogField>{new DialogField{FieldName=StringTable.Get(-598192960),TargetBox=IdBox},new DialogField{FieldName=StringTable.Get(-598180562),TargetBox=DescriptionBox}},DialogMode.Select){Owner=this};dialog.ShowDialog();return true;}

        private bool ValidateId() {
            List<QueryParameter>keys=new List<QueryParameter>{new QueryParameter(){Name=StringTable.Get(-598192960),Value=string.Empty}};
            // The typed Id is looked up with a key whose value is empty. The out description is
            // written to DescriptionBox even when nothing is found, so a failed lookup also
            // updates that box.
            bool found=lookup.ExecuteLookupValue(form,StringTable.Get(-598163177),form.GetFieldText(StringTable.Get(-598163177)),5,ValidationMode.Default,StringTable.Get(-598204694),keys,StringTable.Get(-598180562),out string description);
            DescriptionBox.Text=description;
            return found;
        }

        private bool ValidateName()
        {
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598192960), Value = IdBox.Text },
                new QueryParameter { Name = StringTable.Get(-598176831), Value = NameBox.Text }
            };
            bool isNew;
            // The query is keyed by both Id and Name. The field passes only when the query's
            // Status is false; a true Status posts a localized message. The query is freed before
            // the result is returned.
            Shared.MyQuery query=connection.AddQuery(StringTable.Get(-598090996),keys,true);
            isNew = !query.Status;query.FreeQuery(); if(!isNew){StatusBar.statusLabel.Text=strings.Localize(StringTable.Get(-598090803));}
            return isNew;
        }

        private bool ValidateStartDate()
        {
            // An empty start date passes. Any other text must pass IsValidDateString, and a
            // failure posts the shared date-format message.
            var valid = StartDateBox.Text == string.Empty;
            if (!valid) { valid = helpers.IsValidDateString(StartDateBox.Text); }else{valid = true;}
            if(!valid){StatusBar.statusLabel.Text=strings.Localize(StringTable.Get(-598205201));}return valid;}

        private bool UpdateAddress()
        {
            // Runs only when City is not empty. It joins City, Street and PostalCode with one
            // separator string and trims only the ends. For example, City "A", empty Street and
            // PostalCode "B" give "A", two separators, then "B". It always returns true, so it
            // never blocks the field.
            if (CityBox.Text != string.Empty) { AddressBox.Text = (CityBox.Text + StringTable.Get(-598193052) + StreetBox.Text + StringTable.Get(-598193052) + PostalCodeBox.Text).Trim(); }
            return true;
        }

        private bool ValidateEffectiveDate()
        {
            // Checked only when StartDate and EffectiveDate both have text; otherwise the field
            // passes. StartDate must parse before its date is handed to IsValidIdNumber together
            // with the effective text. Each of the two failures posts its own message.
            bool n;if (StartDateBox.Text!=string.Empty&&EffectiveDateBox.Text!=string.Empty){n=helpers.IsValidDateString(StartDateBox.Text); if (n) {DateTime t=helpers.ParseDateString(StartDateBox.Text); n=helpers.IsValidIdNumber(EffectiveDateBox.Text,t);if (!n){StatusBar.statusLabel.Text=strings.Localize(StringTable.Get(-598094867));}
                }
                else
                {
                    StatusBar.statusLabel.Text = strings.Localize(StringTable.Get(-598094849));
                }
            }else{n=true;}
            return n;
        }

        private bool ValidateExpiryDate()
        {
            // Same rule as the start date: empty passes, otherwise the text must be a valid date
            // string, and a failure posts the same message.
            bool n = ExpiryDateBox.Text == string.Empty || helpers.IsValidDateString(ExpiryDateBox.Text); if (!n) { StatusBar.statusLabel.Text = strings.Localize(StringTable.Get(-598205201)); }
            return n;}

        private bool ValidateRenewalDate()
        {
            bool n = RenewalDateBox.Text == string.Empty || helpers.IsValidDateString(RenewalDateBox.Text);
            if (!n) { StatusBar.statusLabel.Text = strings.Localize(StringTable.Get(-598205201)); }
            return n;
        }

        private bool ValidateZone()
        {
            // An empty zone passes; other text must pass IsValidFormatLength.
            bool n = ZoneBox.Text == string.Empty || helpers.IsValidFormatLength(ZoneBox.Text);
            if (!n) { StatusBar.statusLabel.Text = strings.Localize(StringTable.Get(-598094957)); }
            return n;
        }

        private bool SaveRecord() {
            // The SaveEntry result is written only on Insert. The condition string is appended to
            // the query text and is also passed to Update and Delete.
            string code = reports.SaveEntry(StringTable.Get(-598187662), null, null, null),condition = StringTable.Get(-598090797);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-598163177), Value = IdBox.Text },
                new QueryParameter { Name = StringTable.Get(-598176831), Value = NameBox.Text }
            };
            // Id and Name are the query keys. The transaction is opened here and must end in the
            // Commit or Rollback below.
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598090871) + condition, keys, true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // Id, the generated code and Name are written only on Insert. In other modes they
            // serve as keys, and LoadForm disables their editors.
            if (form.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-598163177), IdBox.Text);
                query.FieldPut(StringTable.Get(-598090839), code);
                query.FieldPut(StringTable.Get(-598176831), NameBox.Text);
            }
            query.FieldPut(StringTable.Get(-598176891), CodeBox.Text, true);
            query.FieldPutDate(StringTable.Get(-598176877), StartDateBox.Text);
            query.FieldPut(StringTable.Get(-598090582), ReferenceBox.Text, true);
            // The active flag is written from the check box through CheckBoxToFlag, not from a
            // text field.
            query.FieldPut(StringTable.Get(-598090841), helpers.CheckBoxToFlag(IsActiveCheckBox));
            query.FieldPut(StringTable.Get(-598090568), NoteBox.Text, true);
            query.FieldPut(StringTable.Get(-598123677), PhoneBox.Text, true);
            query.FieldPut(StringTable.Get(-598123663), FaxBox.Text, true);
            query.FieldPut(StringTable.Get(-598090570), CityBox.Text, true);
            query.FieldPut(StringTable.Get(-598090940), StreetBox.Text, true);
            query.FieldPut(StringTable.Get(-598090926), PostalCodeBox.Text, true);
            query.FieldPut(StringTable.Get(-598123761), AddressBox.Text, true);
            query.FieldPut(StringTable.Get(-598176973), EffectiveDateBox.Text, true);
            query.FieldPutDate(StringTable.Get(-598090912), ExpiryDateBox.Text);
            query.FieldPutDate(StringTable.Get(-598090882), RenewalDateBox.Text);
            // SelectedValue is cast to string, so each combo's items must expose string values.
            query.FieldPut(StringTable.Get(-598127433), (string)CategoryComboBox.SelectedValue);
            query.FieldPut(StringTable.Get(-598127803), (string)RegionComboBox.SelectedValue);
            query.FieldPut(StringTable.Get(-598123494), AmountBox.Text, true);
            query.FieldPut(StringTable.Get(-598123306), RateBox.Text, true);
            // Tax, Discount and Shipping go through LocalizeDecimalSeparator; Amount and Rate are
            // written as typed.
            query.FieldPut(StringTable.Get(-598123480), helpers.LocalizeDecimalSeparator(TaxBox.Text), true);
            query.FieldPut(StringTable.Get(-598123371), helpers.LocalizeDecimalSeparator(DiscountBox.Text), true);
            query.FieldPut(StringTable.Get(-598123341), helpers.LocalizeDecimalSeparator(ShippingBox.Text), true);
            query.FieldPut(StringTable.Get(-598123732), ZoneBox.Text, true);
            query.FieldPut(StringTable.Get(-598176987), (string)KindComboBox.SelectedValue, true);
            query.FieldPut(StringTable.Get(-598142947), WeightBox.Text, true);
            query.FieldPut(StringTable.Get(-598142933), VolumeBox.Text, true);
            int result;
            // Any mode other than Insert or Update falls through to Delete, which uses the same
            // keys and condition as Update.
            if (form.Mode == EditMode.Insert) { result = query.Insert(form.TableName, transaction); }
            else if (form.Mode == EditMode.Update) { result = query.Update(form.TableName, condition, keys, transaction); }
            else { result = query.Delete(form.TableName, condition, keys, transaction); }
            // A non-negative result commits, and the commit outcome becomes NeedsRefresh. A failed
            // commit forces result to -1, so the method returns false. A negative result rolls
            // back instead.
            if (result >= 0)
            {
                view.NeedsRefresh = connection.Commit(transaction);
                // After an insert from a window that owns its view, Id and Name go into the
                // identity holder, and NeedsRefresh is reset to hasView, which is false on that
                // path. Every other successful save refreshes the view's grid.
                if (!view.NeedsRefresh) { result = -1; }
                else if (!hasView && view.PendingAction == EditMode.Insert) { identity.Id = IdBox.Text;identity.SetTag(NameBox.Text);view.NeedsRefresh = hasView; }
                else{view.RefreshGrid();}
            }
            else { connection.Rollback(transaction); }
            // The query is freed on every path, after the commit or rollback.
            query.FreeQuery();
            return result >= 0;
        }
        private bool LoadForm()
        {
            // The option lists are kept in fields so that FindItemIndex can map stored values to
            // combo indexes below.
            categories = reports.BuildSixOptions(); CategoryComboBox.ItemsSource = categories; regions = reports.BuildFiveOptionsB(); RegionComboBox.ItemsSource = regions; kinds = reports.BuildFourOptionsB(); KindComboBox.ItemsSource = kinds;
            if (form.Mode == EditMode.Update || form.Mode == EditMode.Delete)
            {
                // The check box is ticked only when the stored flag equals one fixed string. Each
                // combo is selected by finding the row's stored value in its option list.
                IsActiveCheckBox.IsChecked = view.GetSelectedValue(StringTable.Get(-598090841)) == StringTable.Get(-598180542); CategoryComboBox.SelectedIndex=helpers.FindItemIndex(view.GetSelectedValue(StringTable.Get(-598127433)),categories);
                RegionComboBox.SelectedIndex = helpers.FindItemIndex(view.GetSelectedValue(StringTable.Get(-598127803)), regions);
                KindComboBox.SelectedIndex = helpers.FindItemIndex(view.GetSelectedValue(StringTable.Get(-598176987)), kinds);
                // The description is read again for the row's Id, because ValidateId only fills it
                // when the Id field is validated.
                DescriptionBox.Text = reports.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), IdBox.Text, StringTable.Get(-598180562), null);
                // Id, Name and the Id lookup are locked because SaveRecord uses Id and Name as the
                // keys that find the row.
                IdBox.IsEnabled = false;
                NameBox.IsEnabled = false;
                IdLookupButton.IsEnabled = false;
                // In Delete mode every registered field editor is disabled, together with the
                // category and region combos and the active check box.
                if (form.Mode == EditMode.Delete)
                {
                    CategoryComboBox.IsEnabled = false;
                    RegionComboBox.IsEnabled = false;
                    IsActiveCheckBox.IsEnabled = false;
                    foreach (InputField field in form.Fields) { field.Editor.IsEnabled = false; }
                }
            }
            else
            {
                // Insert mode starts each combo on a fixed default value; Kind starts on the entry
                // matching an empty string.
                CategoryComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598166861), categories);
                RegionComboBox.SelectedIndex = helpers.FindItemIndex(StringTable.Get(-598193052), regions);
                KindComboBox.SelectedIndex = helpers.FindItemIndex(string.Empty, kinds);
            }
            return true;
        }

        /// <summary>
        /// Returns the holder, which SaveRecord fills only after a committed insert from a window
        /// that built its own view.
        /// </summary>
        public IdentityHolder GetRecordData() { return identity; }
    }
}
