using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace App.Records
{
    public sealed partial class RecordEditWindow12 : BaseWindow
    {
        private readonly RecordContext cls;
        private RecordForm frmContext;
        private readonly bool Modal;
        private bool writeHistory = true;
        private string nextCode = string.Empty;

        private List<ChoiceItem> lbl1;
        private List<ChoiceItem> lbl2;
        private List<ChoiceItem> lbl3;
        private List<ChoiceItem> lbl4;
        private List<ChoiceItem> lbl5;
        private List<ChoiceItem> lbl6;
        private List<ChoiceItem> lbl7;
        private Brush defaultForeground;

        private readonly DataHelper fnc = new DataHelper();
        private readonly MyConnect cnn = (MyConnect)DataHelper.GetSharedValue(StringTable.akd(-598187671));
        private readonly Localizer xml = new Localizer((string)DataHelper.GetSharedValue(StringTable.akd(-598187655)));
        private readonly LookupService frm = new LookupService();
        private readonly EditResult VelsavexInfo = new EditResult();

        private QueryService cll = new QueryService();
        private MyQuery qry;

        public RecordEditWindow12(RecordContext context)
        {
            InitializeComponent();
            if (context != null)
            {
                cls = context;
                Modal = true;
            }
            else
            {
                cls = new RecordContext(this, xml.Localize(StringTable.akd(-598095099))) { PendingAction = EditMode.Add };
                Modal = false;
            }
            Initialize(cls);
        }

        private void Initialize(RecordContext context)
        {
            defaultForeground = DefaultCheck.Foreground;

            if (context.PendingAction != EditMode.Add)
                qry = cll.CreateByNameQuery(context.GetSelectedValue("IID"), null);
            else
                nextCode = cll.NextCodeNumber();

            string[] adrText = new string[]
            {
                xml.Localize(StringTable.akd(-598084967)),
                xml.Localize(StringTable.akd(-598084972)),
                xml.Localize(StringTable.akd(-598084957))
            };
            Title = context.GetTitle() + " " + adrText[(int)context.PendingAction];

            frmContext = new RecordForm
            {
                btn = StringTable.akd(-598204694),
                btw = this,
                bua = LoadChoices,
                buf = context.PendingAction,
                btz = AddSubstract,
                bub = statusPanel,
                buc = CancelButton
            };

            bool adding = context.PendingAction == EditMode.Add;
            frmContext.bud.Add(frmContext.CreateField("IID", adding ? nextCode : qry.FieldGet("IID"), ValidateId, IdLabel, IdBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupId}
                }));
            frmContext.bud.Add(frmContext.CreateField("ID3", adding ? string.Empty : qry.FieldGet("ID3"), frmContext.ValidateRequired, NameLabel, NameBox));
            frmContext.bud.Add(frmContext.CreateField("ID2", adding ? string.Empty : qry.FieldGet("ID2"), frmContext.ValidateRequired, CodeLabel, CodeBox));
            frmContext.bud.Add(frmContext.CreateField("ID1", adding ? xml.Localize(StringTable.akd(-598095074)) : qry.FieldGet("ID1"), frmContext.AlwaysValid, TitleLabel, TitleBox));
            frmContext.bud.Add(frmContext.CreateField("ID0", adding ? string.Empty : qry.FieldGet("ID0"), frmContext.ValidateRequired, DescriptionLabel, DescriptionBox));
            frmContext.bud.Add(frmContext.CreateField("BIRTHDAY", adding ? string.Empty : fnc.FormatDate(qry.FieldGetDate("BIRTHDAY")), frmContext.ValidateDate, DateLabel, DateBox));
            frmContext.bud.Add(frmContext.CreateField("FILES", adding ? string.Empty : qry.FieldGet("FILES"), frmContext.ValidateRequired, OwnerLabel, OwnerBox));
            frmContext.bud.Add(frmContext.CreateField("CHKSYS", adding ? string.Empty : qry.FieldGet("CHKSYS"), ValidateContact, ContactLabel, ContactBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupContact, trigger = ContactLookupButton}
                }));
            frmContext.bud.Add(frmContext.CreateField("NAME", adding ? string.Empty : qry.FieldGet("NAME"), frmContext.ValidateRequired, Address1Label, Address1Box));
            frmContext.bud.Add(frmContext.CreateField("CHILD0", adding ? string.Empty : qry.FieldGet("CHILD0"), frmContext.ValidateRequired, Address2Label, Address2Box));
            frmContext.bud.Add(frmContext.CreateField("CHILD1", adding ? string.Empty : qry.FieldGet("CHILD1"), frmContext.ValidateRequired, CityLabel, CombinedCodeBox));
            frmContext.bud.Add(frmContext.CreateField("MOBILE", adding ? string.Empty : qry.FieldGet("MOBILE"), CombineCodeParts, PartOneLabel, PartOneBox));
            frmContext.bud.Add(frmContext.CreateField("PHONE1", adding ? string.Empty : qry.FieldGet("PHONE1"), CombineCodeParts, PartTwoLabel, PartTwoBox));
            frmContext.bud.Add(frmContext.CreateField("PHONE", adding ? string.Empty : qry.FieldGet("PHONE"), CombineCodeParts, PartThreeLabel, PartThreeBox));
            frmContext.bud.Add(frmContext.CreateField("EMAIL", adding ? string.Empty : qry.FieldGet("EMAIL"), frmContext.AlwaysValid, ReferenceLabel, ReferenceBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598193081), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598193081)), ValidateStart, StartLabel, StartDateBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598191976), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598191976)), ValidateEnd, EndLabel, EndDateBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598192643), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598192643)), ValidatePhone, PhoneLabel, PhoneBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131350), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598131350)), frmContext.ValidateRequired, ValueLabel, ValueBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131336), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598131336)), frmContext.AlwaysValid, LimitLabel, LimitBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131338), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598131338)), frmContext.AlwaysValid, RateLabel, RateBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598155777), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598155777)), frmContext.AlwaysValid, ScaleLabel, ScaleBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598155821), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598155821)), frmContext.AlwaysValid, WidthLabel, WidthBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598155807), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598155807)), frmContext.AlwaysValid, HeightLabel, HeightBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598167193), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598167193)), frmContext.AlwaysValid, DepthLabel, DepthBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598114948), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598114948)), ValidateItemCode, ListLabel, ItemCodeBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupItemCode, trigger = ItemCodeButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598118918), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598118918)), ValidateItemNote, ListLabel, ItemNoteBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupItemNote, trigger = ItemNoteButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598115062), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598115062)), ValidatePostalCode, ListLabel, PostalCodeBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = OpenPostalSearch, trigger = PostalCodeButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598115048), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598115048)), frmContext.PadCurrentLeft, ListLabel, RegionBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = OpenRegionSearch, trigger = RegionButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598192626), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598192626)), ValidateCategory, CategoryLabel, CategoryBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupCategory, trigger = CategoryButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598192418), adding ? string.Empty : fnc.FormatDate(qry.FieldGetDate(StringTable.akd(-598192418))), ValidateIssued, IssuedLabel, IssuedBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = PickIssued, trigger = IssuedButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598205231), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598205231)), ValidateNumberFile, NumberLabel, NumberBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = PickNumberFile, trigger = NumberButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598114962), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598114962)), ValidateNote, NoteLabel, NoteBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupNote, trigger = NoteButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598200428), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598200428)), ValidateOwnerName, OwnerNameLabel, OwnerNameBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupOwnerName, trigger = OwnerNameButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598192743), adding ? 0d : qry.FieldGetDouble(StringTable.akd(-598192743)), frmContext.AlwaysValid, TotalLabel, TotalBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = FillTotal, trigger = TotalButton},
                    new KeyBinding {key = Key.F2, handler = FillTotalSecond, trigger = TotalSecondButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598201656), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598201656)), ValidateTax, TaxLabel, TaxBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupTax, trigger = TaxButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598167205), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598167205)), ValidateDiscount, DiscountLabel, DiscountBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = PickDiscount, trigger = DiscountButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598118187), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598118187)), ValidateShipping, ShippingLabel, ShippingBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupShipping, trigger = ShippingButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598118369), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598118369)), ValidateHandling, HandlingLabel, HandlingBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = LookupHandling, trigger = HandlingButton}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131212), adding ? string.Empty : fnc.FormatDate(qry.FieldGetDate(StringTable.akd(-598131212))), frmContext.ValidateOptionalDate, ExpiryLabel, ExpiryBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598135498), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598135498)), frmContext.AlwaysValid, ReviewLabel, ReviewBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598138753), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598138753)), ValidateClosed, ClosedLabel, ClosedBox,
                new List<KeyBinding>() {
                    new KeyBinding {key = Key.F1, handler = PickClosed}
                }));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131224), adding ? 0d : qry.FieldGetDouble(StringTable.akd(-598131224)), frmContext.AlwaysValid, ApprovedLabel, ApprovedBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598202092), adding ? string.Empty : qry.FieldGet(StringTable.akd(-598202092)), ValidateShip, ShipLabel, ShipBox));
            frmContext.bud.Add(frmContext.CreateField(StringTable.akd(-598131238), adding ? 0d : qry.FieldGetDouble(StringTable.akd(-598131238)), frmContext.AlwaysValid, RefundLabel, RefundBox));
            frmContext.Initialize();
        }

        private bool LookupId()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095042), new List<string> { "IID" }, IdBox, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateId()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = "IID", Value = string.Empty}
            };
            return frm.ExecuteUpdate(frmContext, "IID",
                frmContext.GetText("IID"),
                5, ValidationMode.Required,
                frmContext.btn,
                lst);
        }
        private bool ValidateContact()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = "", Value = string.Empty}
            };
            return frm.ExecuteLookupValue(frmContext, "CHKSYS",
                frmContext.GetText("CHKSYS"),
                2, ValidationMode.Optional, "SP_IDDC1",
                lst, "TXTID1", out _);
        }
        private bool LookupContact()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598094893), new List<string> { "" }, ContactBox, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool CombineCodeParts()
        {
            if (PartOneBox.Text != string.Empty)
                CombinedCodeBox.Text = PartOneBox.Text + StringTable.akd(-598193052) + PartTwoBox.Text + StringTable.akd(-598193052) + PartThreeBox.Text;
            return true;
        }
        private bool ValidateStart()
        {
            if (StartDateBox.Text == string.Empty)
                return true;
            if (!fnc.IsValidDateString(DateBox.Text))
            {
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598094849));
                return false;
            }

            DateTime cToday = fnc.ParseDateString(DateBox.Text);
            if (fnc.IsValidIdNumber(StartDateBox.Text, cToday))
                return true;

            statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598094867));
            return false;
        }
        private bool ValidatePhone()
        {
            if (PhoneBox.Text == string.Empty)
                return true;
            if (fnc.IsValidCheckDigit(PhoneBox.Text))
                return true;
            statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598094973));
            return false;
        }
        private bool ValidateEnd()
        {
            bool oResult = EndDateBox.Text == string.Empty || fnc.IsValidFormatLength(EndDateBox.Text);
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598094957));
            return oResult;
        }
        private bool LookupItemCode()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598094942), new List<string> { StringTable.akd(-598094916) }, ItemCodeBox, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateItemCode()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = StringTable.akd(-598094916), Value = string.Empty}
            };
            return frm.ExecuteLookupValue(frmContext, StringTable.akd(-598114948), frmContext.GetText(StringTable.akd(-598114948)),
                2, ValidationMode.Optional, StringTable.akd(-598095286), lst,
                StringTable.akd(-598095289), out _);
        }
        private bool LookupItemNote()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095275), new List<string> { StringTable.akd(-598095249) }, ItemNoteBox, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateItemNote()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = StringTable.akd(-598095249), Value = string.Empty}
            };
            return frm.ExecuteLookupValue(frmContext, StringTable.akd(-598118918), frmContext.GetText(StringTable.akd(-598118918)),
                3, ValidationMode.Optional, StringTable.akd(-598095235), lst,
                StringTable.akd(-598135411), out _);
        }
        private bool OpenPostalSearch()
        {
            new SearchWindow("", false) { Owner = this }.Show();
            return true;
        }
        private bool ValidatePostalCode()
        {
            bool oResult = PostalCodeBox.Text.Length == 6;
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598095242));
            return oResult;
        }
        private bool OpenRegionSearch()
        {
            new SearchWindow("", false) { Owner = this }.Show();
            return true;
        }
        private bool LookupCategory()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598205023), new List<DialogField>
                {
                    new DialogField { bck = StringTable.akd(-598204997), bcl = CategoryBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateCategory()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = StringTable.akd(-598204997), Value = string.Empty}
            };
            return frm.ExecuteLookupValue(frmContext, StringTable.akd(-598192626), frmContext.GetText(StringTable.akd(-598192626)),
                4, ValidationMode.Required, StringTable.akd(-598205360), lst,
                StringTable.akd(-598205331), out _);
        }
        private bool ValidateIssued()
        {
            bool oResult = fnc.IsValidDateString(IssuedBox.Text);
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598205201));
            return oResult;
        }
        private bool PickIssued()
        {
            IssuedBox.Text = MessageDialog.PickDateForTextBox(IssuedBox);
            return true;
        }
        private bool PickNumberFile()
        {
            FileHelper.TryCreateDirectory(cll.LookupValue(StringTable.akd(-598205391), null));
            string wResult = MessageDialog.PromptInput(this, cll.LookupValue(StringTable.akd(-598205391), null), string.Empty, string.Empty, false);
            if (wResult != string.Empty)
                NumberBox.Text = wResult;
            return true;
        }
        private bool ValidateNumberFile()
        {
            bool oResult = NumberBox.Text == string.Empty
                           || FileHelper.TryListFiles(cll.LookupValue(StringTable.akd(-598205391), null), NumberBox.Text);
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598095336));
            return oResult;
        }
        private bool LookupNote()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095314), new List<DialogField>
                {
                    new DialogField { bck = "CITYID", bcl = NoteBox },
                    new DialogField { bck = "LOCATION_ARE", bcl = StatusBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateNote()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = "CITYID", Value = string.Empty}
            };
            bool b = frm.ExecuteLookupValue(frmContext, StringTable.akd(-598114962), frmContext.GetText(StringTable.akd(-598114962)),
                2, ValidationMode.Required, StringTable.akd(-598170137), lst,
                "LOCATION_ARE", out string aOut);
            StatusBox.Text = aOut;
            if (b)
            {
                if (DefaultCheck.IsChecked == false)
                    UnitCombo.SelectedIndex = fnc.FindItemIndex(StringTable.akd(-598183900), lbl6);
                double dTemp = cll.ReadQueryDouble(StringTable.akd(-598170137), "CITYID", NoteBox.Text, "LIMITPLV", null);
                if (dTemp != 0)
                {
                    DefaultCheck.IsChecked = true;
                    UnitCombo.SelectedIndex = fnc.FindItemIndex(StringTable.akd(-598183876), lbl6);
                }
                if (dTemp != 0
                    &&
                    DefaultCheck.IsChecked == false)
                {
                    DefaultCheck.Foreground = Brushes.Red;
                    statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598095304));
                    return false;
                }
                DefaultCheck.Foreground = defaultForeground;
                statusPanel.statusLabel.Text = string.Empty;
            }
            return b;
        }
        private bool LookupOwnerName()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095158), new List<DialogField>
                {
                    new DialogField { bck = StringTable.akd(-598205882), bcl = OwnerNameBox },
                    new DialogField { bck = StringTable.akd(-598192843), bcl = OwnerRefBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateOwnerName()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = StringTable.akd(-598205882), Value = string.Empty}
            };
            bool oResult = frm.ExecuteLookupValue(frmContext, StringTable.akd(-598200428), frmContext.GetText(StringTable.akd(-598200428)),
                2, ValidationMode.Required, StringTable.akd(-598205875), lst,
                StringTable.akd(-598192843), out string aOut);
            OwnerRefBox.Text = aOut;
            return oResult;
        }
        private bool FillTotal()
        {
            TotalBox.Text = cll.LookupValue(StringTable.akd(-598169711), null);
            return true;
        }
        private bool FillTotalSecond()
        {
            TotalBox.Text = cll.LookupValue(StringTable.akd(-598121772), null);
            return true;
        }
        private bool LookupTax()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095164), new List<DialogField>
                {
                    new DialogField { bck = StringTable.akd(-598193821), bcl = TaxBox },
                    new DialogField { bck = StringTable.akd(-598181636), bcl = TaxRefBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateTax()
        {
            var oResult = frm.ExecuteLookupValue(frmContext, StringTable.akd(-598201656), frmContext.GetText(StringTable.akd(-598201656)),
                2, ValidationMode.Required, StringTable.akd(-598193834),
                new List<QueryParameter>
                {
                    new QueryParameter {Name = StringTable.akd(-598193821), Value = string.Empty}
                },
                StringTable.akd(-598181636), out string aOut);
            TaxRefBox.Text = aOut;
            return oResult;
        }
        private bool ValidateDiscount()
        {
            bool oResult = DiscountBox.Text == string.Empty || fnc.IsValidDateString(DiscountBox.Text);
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598205201));
            return oResult;
        }
        private bool PickDiscount()
        {
            DiscountBox.Text = MessageDialog.PickDateForTextBox(DiscountBox);
            return true;
        }
        private bool LookupShipping()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598085286), new List<DialogField>
                {
                    new DialogField { bck = StringTable.akd(-598084930), bcl = ShippingBox },
                    new DialogField { bck = StringTable.akd(-598085300), bcl = ShippingRefBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateShipping()
        {
            List<QueryParameter> lst = new List<QueryParameter>
            {
                new QueryParameter {Name = StringTable.akd(-598084930), Value = string.Empty}
            };
            bool oResult = frm.ExecuteLookupValue(frmContext, StringTable.akd(-598118187), frmContext.GetText(StringTable.akd(-598118187)),
                8, ValidationMode.Unique,
                StringTable.akd(-598086793),
                lst, StringTable.akd(-598085300),
                out string aOut);
            ShippingRefBox.Text = aOut;
            return oResult;
        }
        private bool LookupHandling()
        {
            ParameterDialog frm = new ParameterDialog(StringTable.akd(-598095138), new List<DialogField>
                {
                    new DialogField { bck = StringTable.akd(-598191936), bcl = HandlingBox },
                    new DialogField { bck = StringTable.akd(-598191892), bcl = HandlingRefBox }
                }, DialogMode.Select)
            {
                Owner = this
            };
            frm.ShowDialog();
            return true;
        }
        private bool ValidateHandling()
        {
            if (fnc.ParseIntOrZero(HandlingBox.Text) != 0)
            {
                var oResult = frm.ExecuteLookupValue(frmContext, StringTable.akd(-598118369), frmContext.GetText(StringTable.akd(-598118369)),
                    4, ValidationMode.Required,
                    StringTable.akd(-598086689),
                    new List<QueryParameter>
                    {
                        new QueryParameter {Name = StringTable.akd(-598191936), Value = string.Empty}
                    }, StringTable.akd(-598191892),
                    out string sA);
                HandlingRefBox.Text = sA;
                return oResult;
            }

            HandlingBox.Text = string.Empty;
            HandlingRefBox.Text = string.Empty;
            return true;
        }
        private bool ValidateClosed()
        {
            bool oResult = ClosedBox.Text == string.Empty || fnc.IsValidDateString(ClosedBox.Text);
            if (!oResult)
                statusPanel.statusLabel.Text = xml.Localize(StringTable.akd(-598205201));
            return oResult;
        }
        private bool PickClosed()
        {
            ClosedBox.Text = MessageDialog.PickDateForTextBox(ClosedBox);
            return true;
        }
        private bool ValidateShip()
        {
            bool oResult = (ShipBox.Text == string.Empty
                            ||
                            (ShipBox.Text.Contains("對象為大陸、港澳、外國人")
                             &&
                             ShipBox.Text.Contains("請填入居留證")));
            if (!oResult)
                statusPanel.statusLabel.Text =
                    xml.Localize(StringTable.akd(-598095136));
            return oResult;
        }

        private bool AddSubstract()
        {
            string keyFilter = StringTable.akd(-598205907);
            List<QueryParameter> keyParams = new List<QueryParameter> { new QueryParameter { Name = "IID", Value = IdBox.Text } };
            MyQuery oQry = cnn.AddQuery(StringTable.akd(-598095118) + keyFilter, keyParams, true);

            DbTransaction Trans;
            int iCode = 0;

            Trans = cnn.BeginTransaction();

            if (writeHistory && frmContext.buf == EditMode.Edit && oQry.Status)
            {
                int historyNo;
                DateTime now = DateTime.Now;
                MyQuery history = cnn.AddQuery(Trans, StringTable.akd(-598095214) + keyFilter + StringTable.akd(-598095541), keyParams, true);
                if (history.Status)
                    int.TryParse(history.FieldGet(StringTable.akd(-598131624)), out historyNo);
                else
                    historyNo = 0;
                historyNo++;
                string historyCode = historyNo.ToString().Trim().PadLeft(5, '0');

                for (int i = 0; i <= 77; i++)
                    history.FieldPut(i, oQry.FieldGet(i));

                string[] amountFields =
                {
                    StringTable.akd(-598192743), StringTable.akd(-598115036), StringTable.akd(-598115050),
                    StringTable.akd(-598131238), StringTable.akd(-598205419), StringTable.akd(-598123815),
                    StringTable.akd(-598123817), StringTable.akd(-598115766), StringTable.akd(-598114880),
                    StringTable.akd(-598115022)
                };
                foreach (string field in amountFields)
                    history.FieldPut(field, oQry.FieldGetDouble(field), 0, false);
                history.FieldPut(StringTable.akd(-598131212), oQry.FieldGetDate(StringTable.akd(-598131212)));
                string[] moreAmountFields =
                {
                    StringTable.akd(-598131282), StringTable.akd(-598115998), StringTable.akd(-598131268),
                    StringTable.akd(-598205433), StringTable.akd(-598205419)
                };
                foreach (string field in moreAmountFields)
                    history.FieldPut(field, oQry.FieldGetDouble(field), 0, false);

                history.FieldPutDate("BIRTHDAY", oQry.FieldGet("BIRTHDAY"));
                history.FieldPutDate(StringTable.akd(-598192418), oQry.FieldGet(StringTable.akd(-598192418)));
                history.FieldPutDate(StringTable.akd(-598192877), oQry.FieldGet(StringTable.akd(-598192877)));
                history.FieldPut(StringTable.akd(-598156453), oQry.FieldGet(StringTable.akd(-598156453)));
                history.FieldPutDate(StringTable.akd(-598131638), oQry.FieldGet(StringTable.akd(-598131638)));
                history.FieldPutDate(StringTable.akd(-598205431), oQry.FieldGet(StringTable.akd(-598205431)));
                history.FieldPut(StringTable.akd(-598131624), historyCode);
                history.FieldPutDate("UPDATE_DATE1", fnc.FormatDateSlashed(now));
                history.FieldPut(StringTable.akd(-598131612), fnc.FormatTime(now));

                string[,] shiftedFields =
                {
                    { "ID1", StringTable.akd(-598131624) },
                    { StringTable.akd(-598118187), "UPDATE_DATE1" },
                    { StringTable.akd(-598167179), StringTable.akd(-598131612) },
                    { StringTable.akd(-598114992), "ID1" },
                    { StringTable.akd(-598131598), StringTable.akd(-598118187) },
                    { StringTable.akd(-598127501), StringTable.akd(-598167179) },
                    { StringTable.akd(-598095512), StringTable.akd(-598131598) },
                    { StringTable.akd(-598095514), StringTable.akd(-598127501) },
                    { StringTable.akd(-598095500), StringTable.akd(-598131712) },
                    { StringTable.akd(-598095614), StringTable.akd(-598202092) },
                    { StringTable.akd(-598095600), "EMAIL" },
                    { StringTable.akd(-598095570), StringTable.akd(-598206527) },
                    { StringTable.akd(-598095556), StringTable.akd(-598167193) },
                    { StringTable.akd(-598095414), StringTable.akd(-598205706) },
                    { StringTable.akd(-598095400), StringTable.akd(-598205820) }
                };
                for (int i = 0; i < shiftedFields.GetLength(0); i++)
                    history.FieldPut(shiftedFields[i, 0], oQry.FieldGet(shiftedFields[i, 1]));

                iCode = history.Insert(StringTable.akd(-598086683), Trans);
                history.FreeQuery();
            }

            if (iCode >= 0)
            {
                DateTime date;
                oQry.ClearFieldsInfo();
                if (frmContext.buf == EditMode.Add)
                    oQry.FieldPut("IID", IdBox.Text);
                oQry.FieldPut("ID3", NameBox.Text);
                oQry.FieldPut("ID2", CodeBox.Text);
                oQry.FieldPut(StringTable.akd(-598179535), fnc.CheckBoxToFlag(ActiveCheck));
                oQry.FieldPut("ID1", TitleBox.Text, true);
                oQry.FieldPut("ID0", DescriptionBox.Text);
                date = fnc.ParseDateString(DateBox.Text);
                oQry.FieldPut("BIRTHDAY", fnc.FormatDateSlashed(date));
                oQry.FieldPut(StringTable.akd(-598119023), fnc.CheckBoxToFlag(DefaultCheck));
                oQry.FieldPut("FILES", OwnerBox.Text);
                oQry.FieldPut("CHKSYS", ContactBox.Text);
                oQry.FieldPut(StringTable.akd(-598155853), (string)TypeCombo.SelectedValue);
                oQry.FieldPut(StringTable.akd(-598167105), (string)StatusCombo.SelectedValue);
                oQry.FieldPut("NAME", Address1Box.Text);
                oQry.FieldPut("CHILD0", Address2Box.Text);
                oQry.FieldPut("CHILD1", CombinedCodeBox.Text);
                oQry.FieldPut("MOBILE", PartOneBox.Text, true);
                oQry.FieldPut("PHONE1", PartTwoBox.Text, true);
                oQry.FieldPut("PHONE", PartThreeBox.Text, true);
                oQry.FieldPut("EMAIL", ReferenceBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598131212), fnc.ParseDateString(ExpiryBox.Text));
                oQry.FieldPut(StringTable.akd(-598206527), (string)KindCombo.SelectedValue, true);
                oQry.FieldPut(StringTable.akd(-598167193), DepthBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598167179), fnc.CheckBoxToFlag(FirstFlagCheck));
                oQry.FieldPut(StringTable.akd(-598131598), fnc.CheckBoxToFlag(SecondFlagCheck));
                oQry.FieldPut(StringTable.akd(-598193081), StartDateBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598191976), EndDateBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598192643), PhoneBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598131350), ValueBox.Text);
                oQry.FieldPut(StringTable.akd(-598131336), LimitBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598131338), RateBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598155777), ScaleBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598155821), WidthBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598155807), HeightBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598114948), ItemCodeBox.Text);
                oQry.FieldPut(StringTable.akd(-598118918), ItemNoteBox.Text);
                oQry.FieldPut(StringTable.akd(-598115062), PostalCodeBox.Text);
                oQry.FieldPut(StringTable.akd(-598115048), RegionBox.Text);
                oQry.FieldPut(StringTable.akd(-598179615), (string)SourceCombo.SelectedValue);
                oQry.FieldPut(StringTable.akd(-598192626), CategoryBox.Text);
                oQry.FieldPut(StringTable.akd(-598179859), (string)CategoryCombo.SelectedValue);
                oQry.FieldPut(StringTable.akd(-598156453), (string)UnitCombo.SelectedValue);
                oQry.FieldPut(StringTable.akd(-598118399), (string)FormatCombo.SelectedValue, true);
                date = fnc.ParseDateString(IssuedBox.Text);
                oQry.FieldPut(StringTable.akd(-598192418), fnc.FormatDateSlashed(date));
                oQry.FieldPut(StringTable.akd(-598131612), fnc.CheckBoxToFlag(PrintCheck));
                oQry.FieldPut(StringTable.akd(-598205231), NumberBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598114992), fnc.CheckBoxToFlag(PriorityCheck));
                oQry.FieldPut(StringTable.akd(-598127501), fnc.CheckBoxToFlag(UrgentCheck));
                oQry.FieldPut(StringTable.akd(-598114962), NoteBox.Text);
                oQry.FieldPut(StringTable.akd(-598200428), OwnerNameBox.Text);
                oQry.FieldPut(StringTable.akd(-598192743), fnc.LocalizeDecimalSeparator(TotalBox.Text));
                oQry.FieldPut(StringTable.akd(-598201656), TaxBox.Text);
                oQry.FieldPut("UPDATE_DATE1", MessageDialog.GetRichText(previewPanel.gpz), true);
                oQry.FieldPut("SP_QLAUDIT", "Y");
                if (DiscountBox.Text != string.Empty)
                {
                    date = fnc.ParseDateString(DiscountBox.Text);
                    oQry.FieldPut(StringTable.akd(-598167205), fnc.FormatDateSlashed(date));
                }
                else
                    oQry.FieldPut(StringTable.akd(-598167205), string.Empty, true);
                oQry.FieldPut(StringTable.akd(-598118187), ShippingBox.Text);
                oQry.FieldPut(StringTable.akd(-598118369), fnc.ParseIntOrZero(HandlingBox.Text) == 0 ? StringTable.akd(-598187976) : HandlingBox.Text);
                oQry.FieldPut(StringTable.akd(-598171901), fnc.CheckBoxToFlag(ExemptCheck));
                oQry.FieldPut(StringTable.akd(-598135498), ReviewBox.Text);
                if (ClosedBox.Text != string.Empty)
                {
                    date = fnc.ParseDateString(ClosedBox.Text);
                    oQry.FieldPut(StringTable.akd(-598138753), fnc.FormatDateSlashed(date));
                }
                else
                    oQry.FieldPut(StringTable.akd(-598138753), string.Empty, true);
                oQry.FieldPut(StringTable.akd(-598131224), fnc.LocalizeDecimalSeparator(ApprovedBox.Text), true);
                oQry.FieldPut(StringTable.akd(-598202092), ShipBox.Text, true);
                oQry.FieldPut(StringTable.akd(-598131238), fnc.LocalizeDecimalSeparator(RefundBox.Text), true);

                if (frmContext.buf == EditMode.Add)
                    iCode = oQry.Insert(frmContext.btn, Trans);
                else if (frmContext.buf == EditMode.Edit)
                    iCode = oQry.Update(frmContext.btn, keyFilter, keyParams, Trans);
                else
                {
                    string[,] relatedDeletes =
                    {
                        { StringTable.akd(-598095402), StringTable.akd(-598199479) },
                        { StringTable.akd(-598095485), StringTable.akd(-598176738) },
                        { StringTable.akd(-598095428), StringTable.akd(-598163177) },
                        { StringTable.akd(-598095767), StringTable.akd(-598114704) },
                        { StringTable.akd(-598095870), StringTable.akd(-598198701) },
                        { StringTable.akd(-598095809), StringTable.akd(-598192244) },
                        { StringTable.akd(-598095640), StringTable.akd(-598192230) },
                        { StringTable.akd(-598095739), StringTable.akd(-598192902) },
                        { StringTable.akd(-598095682), StringTable.akd(-598195073) },
                        { StringTable.akd(-598096021), StringTable.akd(-598096122) },
                        { StringTable.akd(-598096105), StringTable.akd(-598161910) },
                        { StringTable.akd(-598095936), StringTable.akd(-598163075) },
                        { StringTable.akd(-598095875), StringTable.akd(-598177529) },
                        { StringTable.akd(-598095978), StringTable.akd(-598200595) },
                        { StringTable.akd(-598096317), StringTable.akd(-598116024) },
                        { StringTable.akd(-598096260), StringTable.akd(-598200387) },
                        { StringTable.akd(-598096343), StringTable.akd(-598096190) },
                        { StringTable.akd(-598096176), StringTable.akd(-598114746) },
                        { StringTable.akd(-598096243), StringTable.akd(-598114402) },
                        { StringTable.akd(-598096218), StringTable.akd(-598096557) },
                        { StringTable.akd(-598096543), StringTable.akd(-598096614) },
                        { StringTable.akd(-598096600), StringTable.akd(-598115758) },
                        { StringTable.akd(-598096443), StringTable.akd(-598119163) },
                        { StringTable.akd(-598096386), StringTable.akd(-598174533) },
                        { StringTable.akd(-598096469), StringTable.akd(-598127445) },
                        { StringTable.akd(-598096828), StringTable.akd(-598085501) },
                        { StringTable.akd(-598096783), StringTable.akd(-598118541) },
                        { StringTable.akd(-598096854), StringTable.akd(-598096697) },
                        { StringTable.akd(-598096683), "IID" }
                    };
                    for (int i = 0; i < relatedDeletes.GetLength(0) && iCode >= 0; i++)
                        iCode = cnn.Execute(relatedDeletes[i, 0],
                            new List<QueryParameter> { new QueryParameter { Name = relatedDeletes[i, 1], Value = IdBox.Text } },
                            Trans);
                    if (iCode >= 0)
                        iCode = oQry.Delete(frmContext.btn, keyFilter, keyParams, Trans);
                }

                if (iCode >= 0)
                {
                    cls.NeedsRefresh = cnn.Commit(Trans);
                    if (!cls.NeedsRefresh)
                        iCode = -1;
                    else if (!Modal && cls.PendingAction == EditMode.Add)
                    {
                        VelsavexInfo.Id = IdBox.Text;
                        VelsavexInfo.SetTag(NameBox.Text);
                        cls.NeedsRefresh = Modal;
                    }
                    else
                        cls.RefreshGrid();
                }
                else
                    cnn.Rollback(Trans);
            }
            else
                cnn.Rollback(Trans);

            oQry.FreeQuery();

            if (iCode >= 0 && frmContext.buf == EditMode.Add)
            {
                new NoteEditorDialog(Owner, IdBox.Text) { Owner = this }.ShowDialog();
            }
            return iCode >= 0;
        }

        private bool LoadChoices()
        {
            UnitCombo.ItemsSource = lbl6 = cll.BuildFiveLabelOptions();
            SourceCombo.ItemsSource = lbl1 = cll.BuildFourStatusOptions();
            FormatCombo.ItemsSource = lbl2 = cll.LoadFilteredItems(StringTable.akd(-598094786), StringTable.akd(-598139511), string.Empty, new List<QueryParameter>(), new string[] { StringTable.akd(-598139511), StringTable.akd(-598200461) }, false);
            CategoryCombo.ItemsSource = lbl3 = cll.LoadFilteredItems(StringTable.akd(-598187631), StringTable.akd(-598187606), string.Empty, new List<QueryParameter>(), new string[] { StringTable.akd(-598187606), StringTable.akd(-598187592) }, false);
            TypeCombo.ItemsSource = lbl4 = cll.BuildTwoCodeOptions();
            StatusCombo.ItemsSource = lbl5 = cll.BuildTwoOptionsB();
            KindCombo.ItemsSource = lbl7 = cll.BuildEmptyThreeOptions();
            if (frmContext.buf == EditMode.Edit || frmContext.buf == EditMode.Delete)
            {
                IdBox.IsEnabled = false;
                StatusBox.Text = cll.ReadQueryValue(StringTable.akd(-598170137), "CITYID", NoteBox.Text, "LOCATION_ARE", null);
                OwnerRefBox.Text = cll.ReadQueryValue(StringTable.akd(-598205875), StringTable.akd(-598205882), OwnerNameBox.Text, StringTable.akd(-598192843), null);
                TaxRefBox.Text = cll.ReadQueryValue(StringTable.akd(-598193834), StringTable.akd(-598193821), TaxBox.Text, StringTable.akd(-598181636), null);
                ShippingRefBox.Text = cll.ReadQueryValue(StringTable.akd(-598086793), StringTable.akd(-598084930), ShippingBox.Text, StringTable.akd(-598085300), null);
                HandlingRefBox.Text = cll.ReadQueryValue(StringTable.akd(-598086689), StringTable.akd(-598191936), HandlingBox.Text, StringTable.akd(-598191892), null);
                UnitCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598156453)), lbl6);
                if (UnitCombo.SelectedIndex == -1)
                    UnitCombo.SelectedIndex = 0;
                SourceCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598179615)), lbl1);
                CategoryCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598179859)), lbl3);
                FormatCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598118399)), lbl2);
                TypeCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598155853)), lbl4);
                StatusCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598167105)), lbl5);
                KindCombo.SelectedIndex = fnc.FindItemIndex(qry.FieldGet(StringTable.akd(-598206527)), lbl7);
                ActiveCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598179535)) == "--");
                DefaultCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598119023)) == "--");
                FirstFlagCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598167179)) == "--");
                SecondFlagCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598131598)) == "--");
                PrintCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598131612)) == "--");
                PriorityCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598114992)) == "--");
                UrgentCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598127501)) == "--");
                ExemptCheck.IsChecked = (qry.FieldGet(StringTable.akd(-598171901)) == "--");
                MessageDialog.SetRichText(previewPanel.gpz, qry.FieldGet("UPDATE_DATE1"), "yyyy-MM-dd");
                if (frmContext.buf == EditMode.Delete)
                {
                    CategoryCombo.IsEnabled = false;
                    SourceCombo.IsEnabled = false;
                    UnitCombo.IsEnabled = false;
                    FormatCombo.IsEnabled = false;
                    TypeCombo.IsEnabled = false;
                    StatusCombo.IsEnabled = false;
                    KindCombo.IsEnabled = false;
                    ActiveCheck.IsEnabled = false;
                    DefaultCheck.IsEnabled = false;
                    FirstFlagCheck.IsEnabled = false;
                    SecondFlagCheck.IsEnabled = false;
                    PrintCheck.IsEnabled = false;
                    PriorityCheck.IsEnabled = false;
                    UrgentCheck.IsEnabled = false;
                    ExemptCheck.IsEnabled = false;
                    ContactLookupButton.IsEnabled = false;
                    ItemCodeButton.IsEnabled = false;
                    ItemNoteButton.IsEnabled = false;
                    PostalCodeButton.IsEnabled = false;
                    RegionButton.IsEnabled = false;
                    CategoryButton.IsEnabled = false;
                    IssuedButton.IsEnabled = false;
                    NumberButton.IsEnabled = false;
                    NoteButton.IsEnabled = false;
                    OwnerNameButton.IsEnabled = false;
                    TotalButton.IsEnabled = false;
                    TotalSecondButton.IsEnabled = false;
                    TaxButton.IsEnabled = false;
                    DiscountButton.IsEnabled = false;
                    ShippingButton.IsEnabled = false;
                    HandlingButton.IsEnabled = false;
                    previewPanel.IsEnabled = false;
                    SaveButton.IsEnabled = false;
                    CancelButton.Content = xml.Localize(StringTable.akd(-598084957));
                    foreach (FieldBinding wObj in frmContext.bud)
                        wObj.Editor.IsEnabled = false;
                }
            }
            else
            {
                UnitCombo.SelectedIndex = fnc.FindItemIndex(StringTable.akd(-598183900), lbl6);
                SourceCombo.SelectedIndex = fnc.FindItemIndex(StringTable.akd(-598166877), lbl1);
                CategoryCombo.SelectedIndex = 0;
                FormatCombo.SelectedIndex = -1;
                FormatCombo.IsEnabled = false;
                TypeCombo.SelectedIndex = 0;
                StatusCombo.SelectedIndex = 0;
                KindCombo.SelectedIndex = 2;
                SaveButton.IsEnabled = false;
            }
            return true;
        }
        public EditResult GetSessionInfo()
        {
            return VelsavexInfo;
        }

        private void KindCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((string)KindCombo.SelectedValue == "00049")
            {
                ExpiryBox.IsTabStop = ExpiryBox.IsEnabled = true;
                return;
            }
            ExpiryBox.IsTabStop = ExpiryBox.IsEnabled = false;
            ExpiryBox.Text = string.Empty;
        }

        private void SourceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((string)SourceCombo.SelectedValue == "02")
            {
                FormatCombo.IsEnabled = true;
                FormatCombo.SelectedIndex = 0;
                PrintCheck.IsEnabled = true;
                PriorityCheck.IsEnabled = false;
                UrgentCheck.IsEnabled = false;
                return;
            }
            PrintCheck.IsEnabled = false;
            FormatCombo.IsEnabled = false;
            FormatCombo.SelectedIndex = -1;
            if ((string)SourceCombo.SelectedValue == "12")
            {
                PriorityCheck.IsEnabled = true;
                UrgentCheck.IsEnabled = true;
                return;
            }
            PriorityCheck.IsEnabled = false;
            UrgentCheck.IsEnabled = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            writeHistory = false;
            AddSubstract();
            Close();
        }
        private void DefaultCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (DefaultCheck.IsChecked == false)
                UnitCombo.SelectedIndex = 0;
        }
    }
}
