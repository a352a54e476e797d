using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
	public sealed partial class QueryWindow : BaseWindow
	{
		private readonly DataHelper _helper = new DataHelper();
		private readonly Shared.MyConnect _connection = (Shared.MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
		private readonly Localizer _lang = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
		private readonly QueryService pDB = new QueryService();
		private String _category = "";
		private String _lm = "";

		private RecordForm form;
		private int _index;
		private String _company;
		private String _month;
		private String _location;
		private List<ChoiceItem> _choices;

		public QueryWindow(String _cat, String _lm, String _gorev, String _yil, int _indis)
		{
			Owner = Application.Current.MainWindow;
			InitializeComponent();
			_category = _cat;
			this._lm = _lm;
			_index = _indis;
			_month = _helper.PadNumber(DateTime.Now.Month, 2);
			InitializeForm();
			Show();
		}

		public QueryWindow(Window _owner, String _cmp)
		{
			Owner = _owner;
			InitializeComponent();
			_month = _cmp;
			InitializeForm();
			Show();
		}

		public static String OpenForContext(RecordContext _enc)
		{
			new QueryWindow(_enc.ActiveWindow, _enc.ParentView.GetSelectedValue(StringTable.Get(-598187528)));
			return String.Empty;
		}

		private void InitializeForm()
		{
			_company = pDB.SaveEntry(StringTable.Get(-598187662), null, null, null);
			_location = pDB.SaveEntry(StringTable.Get(-598180885), null, null, null);
			ItemGrid.closeButton.Content = _lang.Localize(StringTable.Get(-598086726));
			ItemGrid.sourceBox.Visibility = Visibility.Hidden;
			pDB.SaveEntry(StringTable.Get(-598189037), null, null, null);
			form = new RecordForm
			{
				Title = String.Empty,
				OwnerWindow = this,
				OnLoad = new RefreshHandler(LoadChoices),
				Mode = EditMode.Report,
				OnSave = new SaveHandler(AfterBtn),
				ParentForm = null,
				SubmitButton = ItemGrid.closeButton
			};
			form.Fields.Add(form.CreateField(
				StringTable.Get(-598084108),
				DateTime.Now,
				_lang.Localize(StringTable.Get(-598130288)),
				StringTable.Get(-598181677),
				10,
				0,
				StringTable.Get(-598181653),
				new ActionHandler(form.ValidateDate),
				PrimaryLabel,
				PrimaryInput,
				new List<KeyBinding>
				{
					new KeyBinding{
						key = Key.F1,
						handler = new KeyHandler(form.PickDate)
					}
				},
				null));
			form.Fields.Add(form.CreateField(
				StringTable.Get(-598084220),
				DateTime.Now,
				_lang.Localize(StringTable.Get(-598130288)),
				StringTable.Get(-598181677),
				10,
				0,
				StringTable.Get(-598181653),
				new ActionHandler(form.ValidateDate),
				PrimaryLabel,
				SecondaryInput,
				new List<KeyBinding>
				{
					new KeyBinding{
						key = Key.F1,
						handler = new KeyHandler(form.PickDate)
					}
				},
				null));
			form.Fields.Add(form.CreateField(
				StringTable.Get(-598189037),
				Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + StringTable.Get(-598189024),
				_lang.Localize(StringTable.Get(-598084206)),
				StringTable.Get(-598187740),
				100,
				0,
				StringTable.Get(-598195541),
				new ActionHandler(ValidatePath),
				PathLabel,
				PathInput,
				new List<KeyBinding>
				{
					new KeyBinding{
						key = Key.F1,
						trigger = BrowseButton,
						handler = new KeyHandler(BrowsePath)
					}
				},
				null));
			form.Fields.Add(form.CreateField(
				StringTable.Get(-598187662),
				pDB.SaveEntry(StringTable.Get(-598187662), null, null, null),
				_lang.Localize(StringTable.Get(-598084192)),
				StringTable.Get(-598187740),
				4,
				0,
				StringTable.Get(-598084174),
				new ActionHandler(form.ValidateText),
				TargetLabel,
				TargetInput,
				null,
				null));
			form.Fields.Add(form.CreateField(
				StringTable.Get(-598193830),
				_month,
				_lang.Localize(StringTable.Get(-598084192)),
				StringTable.Get(-598187740),
				2,
				0,
				StringTable.Get(-598084532),
				new ActionHandler(form.ValidateText),
				TargetLabel,
				NameInput,
				new List<KeyBinding>
				{
					new KeyBinding{
						key = Key.F1,
						trigger = EditButton,
						handler = new KeyHandler(OpenParameters)
					}
				},
				null));
			form.Build();
		}

		private bool OpenParameters()
		{
			var dialog = new ParameterDialog(StringTable.Get(-598187538), new List<DialogField>
			{
				new DialogField
				{
					Key = StringTable.Get(-598187528),
					Target = NameInput
				}
			}, DialogMode.Parameters);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool BrowsePath()
		{
			String ret = MessageDialog.PromptText(this, PathInput.Text);
			if (ret != String.Empty)
				PathInput.Text = ret;
			return true;
		}

		private bool ValidatePath()
		{
			return true;
		}

		private bool LoadChoices()
		{
			_choices = pDB.GetCountryOptions();
			ActionSelector.ItemsSource = _choices;
			ActionSelector.SelectedIndex = 0;
			MessageDialog.SetRichText(ResultBox, pDB.ReadQueryValue(StringTable.Get(-598142312), StringTable.Get(-598142214), StringTable.Get(-598082108), StringTable.Get(-598188690), null), StringTable.Get(-598084538));
			return true;
		}

		private void btn3_Click(object sender, RoutedEventArgs e)
		{
			var xb = new PairEditorWindow(null, NameInput.Text, PathInput.Text)
			{
				Owner = this
			};
			xb.Show();
		}

		private void btn4_Click(object sender, RoutedEventArgs e)
		{
			var xb = new MenuWindow();
			xb.Owner = this;
			xb.Show();
		}

		private void AcCat(object sender, SelectionChangedEventArgs e)
		{
			String _il = (String)ActionSelector.SelectedValue;
			if (_il == StringTable.Get(-598201410))
			{
				ItemGrid.IsEnabled = true;
				PrimaryInput.IsEnabled = false;
				SecondaryInput.IsEnabled = false;
				OpenButton.IsEnabled = true;
				PreviewButton.IsEnabled = true;
				ItemGrid.SelectCategory(StringTable.Get(-598163151));
			}
			else if (_il == StringTable.Get(-598130221))
			{
				ItemGrid.IsEnabled = true;
				PrimaryInput.IsEnabled = false;
				SecondaryInput.IsEnabled = false;
				OpenButton.IsEnabled = true;
				PreviewButton.IsEnabled = true;
				ItemGrid.SelectCategory(StringTable.Get(-598163151));
			}
			else if (_il == StringTable.Get(-598148128))
			{
				ItemGrid.IsEnabled = true;
				PrimaryInput.IsEnabled = false;
				SecondaryInput.IsEnabled = false;
				OpenButton.IsEnabled = false;
				PreviewButton.IsEnabled = false;
				ItemGrid.SelectCategory(StringTable.Get(-598194793));
			}
			else if (_il == StringTable.Get(-598178197))
			{
				ItemGrid.IsEnabled = true;
				PrimaryInput.IsEnabled = false;
				SecondaryInput.IsEnabled = false;
				OpenButton.IsEnabled = false;
				PreviewButton.IsEnabled = false;
				ItemGrid.SelectCategory(StringTable.Get(-598163151));
			}
			else if (_il == StringTable.Get(-598130298))
			{
				ItemGrid.IsEnabled = true;
				PrimaryInput.IsEnabled = true;
				SecondaryInput.IsEnabled = true;
				OpenButton.IsEnabled = false;
				PreviewButton.IsEnabled = false;
				ItemGrid.SelectCategory(StringTable.Get(-598180484));
			}
		}

		private bool AfterBtn()
		{
			String _il = (String)ActionSelector.SelectedValue;
			var _la = new ReportExporter();
			if (_il == StringTable.Get(-598148128))
			{
				bool found = false;
				ObservableCollection<ProbeResult> items = ItemGrid.GetItems();
				foreach (ProbeResult item in items)
				{
					if (!item.Checked)
						continue;
					Shared.MyQuery query = pDB.CreateByNameQuery(item.Id, null);
					if (query.Status)
					{
						String kind = query.FieldGet(StringTable.Get(-598156453));
						if ((kind == StringTable.Get(-598183876) || kind == StringTable.Get(-598188449) || kind == StringTable.Get(-598189048))
							&& (NameInput.Text == StringTable.Get(-598200414) || NameInput.Text == StringTable.Get(-598122366) || NameInput.Text == StringTable.Get(-598201141) || NameInput.Text == StringTable.Get(-598196934)))
						{
							found = true;
							break;
						}
						if (kind == StringTable.Get(-598183900) || kind == StringTable.Get(-598194948))
						{
							found = true;
							break;
						}
					}
					query.FreeQuery();
				}
				if (found)
					_la.ExportMonthlyReport(this, items, _company, NameInput.Text, PathInput.Text);
				else
					MessageDialog.ShowMessage(this, _lang.Localize(StringTable.Get(-598180830)), _lang.Localize(StringTable.Get(-598084502)), MessageKind.Warning);
			}
			else if (_il == StringTable.Get(-598201410))
				_la.ExportReportFile(this, PathInput.Text, _company, NameInput.Text, StringTable.Get(-598170502), StringTable.Get(-598169646), StringTable.Get(-598169618));
			else if (_il == StringTable.Get(-598130221))
				_la.ExportReport(this, PathInput.Text, _company, NameInput.Text, ItemGrid);
			else if (_il == StringTable.Get(-598178197))
				_la.ExportReport(this, ItemGrid.GetItems(), _company, NameInput.Text, PathInput.Text);
			else if (_il == StringTable.Get(-598130298))
				_la.ExportCheckedItems(this, ItemGrid.GetItems(), _company, form.GetDateValue(StringTable.Get(-598084108)), form.GetDateValue(StringTable.Get(-598084220)), PathInput.Text);
			return false;
		}
	}
}
