using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records
{
	public sealed class FindRecordWindow : Window, System.Windows.Markup.IComponentConnector
	{
		private QueryView view;

		private CommonHelpers helpers;

		private string columnType;

		private string columnName;

		private LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		private int lastIndex = -1;

		private int columnIndex;

		internal Image Icon;

		internal TextBlock StatusText;

		internal TextBox SearchBox;

		internal CheckBox IgnoreCaseCheck;

		internal CheckBox StartsWithCheck;

		internal CheckBox CommitCheck;

		internal RadioButton BackwardRadio;

		internal RadioButton ForwardRadio;

		internal Button OkButton;

		private bool contentLoaded;

		public FindRecordWindow(QueryView queryView)
		{
			helpers = new CommonHelpers();
			this.InitializeComponent();
			view = queryView;
			view.PendingAction = EditMode.Find;
			Title = strings.Localize(StringTable.akd(-598030732)) + StringTable.akd(-598194988) + queryView.GetTitle() + StringTable.akd(-598194988) + queryView.GetSelectedColumnCaption();
			lastIndex = queryView.GetSelectedIndex();
			queryView.IsReadOnly = true;
			SearchBox.Text = ((queryView.KeyCommand.Length != 1) ? ((queryView.KeyCommand.Length != 0) ? queryView.KeyCommand[0].ToString() : string.Empty) : queryView.KeyCommand);
			SearchBox.Focus();
			SearchBox.CaretIndex = queryView.KeyCommand.Length;
			queryView.KeyCommand = string.Empty;
			columnName = queryView.GetSelectedColumnName();
			columnIndex = queryView.FindColumnIndex(columnName);
			columnType = queryView.GetColumnType(columnName);
			if (columnType == StringTable.akd(-598181677))
			{
				StatusText.Text = strings.Localize(StringTable.akd(-598030846));
				SearchBox.MaxLength = 10;
			}
			else if (columnType == StringTable.akd(-598187740) || columnType == StringTable.akd(-598200993))
			{
				StatusText.Text = strings.Localize(StringTable.akd(-598030830));
				SearchBox.MaxLength = 30;
			}
			else
			{
				StatusText.Text = strings.Localize(StringTable.akd(-598030812));
				SearchBox.MaxLength = 10;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			view.IsReadOnly = false;
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			string text = string.Empty;
			double number = 0d;
			DateTime date = DateTime.Now;
			bool? isChecked = CommitCheck.IsChecked;
			if (isChecked.GetValueOrDefault())
			{
				view.IsReadOnly = false;
				int num = 0;
				if (columnType == StringTable.akd(-598181677))
				{
					if (!helpers.IsValidDateString(SearchBox.Text))
					{
						DialogService.ShowMessage(this, strings.Localize(StringTable.akd(-598180830)), strings.Localize(StringTable.akd(-598205201)), MessageIcon.Error);
						return;
					}
					text = helpers.FormatDateSlashed(helpers.ParseDateString(SearchBox.Text));
				}
				else if (columnType == StringTable.akd(-598187740) || columnType == StringTable.akd(-598200993))
				{
					num = 6;
					text = SearchBox.Text;
				}
				else
				{
					MyConnect myConnect = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
					string numberGroupSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
					if (myConnect.GetDatabaseType() == StringTable.akd(-598079708))
					{
						text = SearchBox.Text.Replace(',', '.');
					}
					else
					{
						text = SearchBox.Text.Replace(numberGroupSeparator, string.Empty);
					}
				}
				view.UserFilters.Clear();
				view.FilterValues[0] = text;
				view.FilterOperators[0] = columnName;
				view.FilterValues[1] = string.Empty;
				view.FilterOperators[1] = string.Empty;
				view.FilterValues[2] = string.Empty;
				view.FilterOperators[2] = string.Empty;
				view.ExtraClause = string.Empty;
				if (columnName.Length > 0)
				{
					view.AddFilterCondition(columnName, columnType, text, num, string.Empty);
					view.ApplyFilters();
					foreach (QueryView child in view.ChildViews)
					{
						view.RefreshChild(view, child);
					}
					view.IsReadOnly = true;
				}
			}
			else
			{
				isChecked = BackwardRadio.IsChecked;
				int num2 = (isChecked.GetValueOrDefault() ? (-1) : view.Grid.Items.Count);
				isChecked = BackwardRadio.IsChecked;
				int num3 = (isChecked.GetValueOrDefault() ? (-1) : 1);
				if (columnType == StringTable.akd(-598187740) || columnType == StringTable.akd(-598200993))
				{
					isChecked = IgnoreCaseCheck.IsChecked;
					bool? obj = true;
					text = ((!(isChecked == obj) || !isChecked.HasValue) ? SearchBox.Text : SearchBox.Text.ToLower());
				}
				else if (columnType == StringTable.akd(-598201720))
				{
					double.TryParse(SearchBox.Text, out number);
				}
				else if (columnType == StringTable.akd(-598181677))
				{
					date = helpers.ParseDateString(SearchBox.Text);
				}
				IList<DataGridCellInfo> selectedCells = view.Grid.SelectedCells;
				int num4;
				if (lastIndex == -1)
				{
					isChecked = BackwardRadio.IsChecked;
					num4 = ((!isChecked.GetValueOrDefault()) ? (view.GetSelectedIndex() + 1) : (view.GetSelectedIndex() - 1));
				}
				else
				{
					isChecked = BackwardRadio.IsChecked;
					num4 = (isChecked.GetValueOrDefault() ? (lastIndex - 1) : (lastIndex + 1));
				}
				if (selectedCells.Count > 0)
				{
					if (num4 < 0)
					{
						num4 = 0;
					}
					if (num4 > view.Grid.Items.Count - 1)
					{
						num4 = view.Grid.Items.Count - 1;
					}
					for (int i = num4; i != num2; i += num3)
					{
						IDataRecord dataRecord = (IDataRecord)view.Grid.Items[i];
						if (columnType == StringTable.akd(-598187740) || columnType == StringTable.akd(-598200993))
						{
							string text2;
							try
							{
								isChecked = IgnoreCaseCheck.IsChecked;
								bool? obj2 = true;
								text2 = ((!(isChecked == obj2) || !isChecked.HasValue) ? dataRecord.GetString(columnIndex) : dataRecord.GetString(columnIndex).ToLower());
								isChecked = StartsWithCheck.IsChecked;
								if (isChecked.GetValueOrDefault())
								{
									if (text2.Length >= text.Length && text2.Substring(0, text.Length) == text)
									{
										view.SelectedRowIndex = (lastIndex = (view.Grid.SelectedIndex = i));
										view.Grid.ScrollIntoView(dataRecord);
										break;
									}
									continue;
								}
								if (text2.Contains(text))
								{
									view.SelectedRowIndex = (lastIndex = (view.Grid.SelectedIndex = i));
									view.Grid.ScrollIntoView(dataRecord);
									break;
								}
								continue;
							}
							catch
							{
								continue;
							}
						}
						if (columnType == StringTable.akd(-598201720))
						{
							try
							{
								double value = dataRecord.GetDouble(columnIndex);
								if (number == value)
								{
									view.SelectedRowIndex = (lastIndex = (view.Grid.SelectedIndex = i));
									view.Grid.ScrollIntoView(dataRecord);
									break;
								}
								continue;
							}
							catch
							{
								continue;
							}
						}
						if (!(columnType == StringTable.akd(-598181677)))
						{
							continue;
						}
						try
						{
							DateTime dateTime = dataRecord.GetDateTime(columnIndex);
							if (dateTime.Year == date.Year && dateTime.Month == date.Month && dateTime.Day == date.Day)
							{
								view.SelectedRowIndex = (lastIndex = (view.Grid.SelectedIndex = i));
								view.Grid.ScrollIntoView(dataRecord);
								break;
							}
						}
						catch
						{
						}
					}
				}
			}
			SearchBox.Focus();
		}

		private void OnSearchKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				OkButton.Focus();
				return;
			}
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		public static string OpenFindDialog(QueryView queryView)
		{
			new FindRecordWindow(queryView)
			{
				Owner = queryView.OwnerWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
			return string.Empty;
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			view.Grid.SelectRow(0);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri(StringTable.akd(-598030794), UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((FindRecordWindow)target).Unloaded += OnUnloaded;
				break;
			case 2:
				Icon = (Image)target;
				break;
			case 3:
				StatusText = (TextBlock)target;
				break;
			case 4:
				SearchBox = (TextBox)target;
				SearchBox.KeyDown += this.OnSearchKeyDown;
				break;
			case 5:
				IgnoreCaseCheck = (CheckBox)target;
				break;
			case 6:
				StartsWithCheck = (CheckBox)target;
				break;
			case 7:
				CommitCheck = (CheckBox)target;
				break;
			case 8:
				BackwardRadio = (RadioButton)target;
				break;
			case 9:
				ForwardRadio = (RadioButton)target;
				break;
			case 10:
				OkButton = (Button)target;
				OkButton.Click += this.OnOkClick;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
	public sealed class RecordEditWindow28 : BaseWindow, System.Windows.Markup.IComponentConnector
	{
		private readonly QueryView view;

		private CommonHelpers helpers;

		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

		private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		private readonly DataLookup lookup = new DataLookup();

		private ReportBuilder reports;

		private FormController form;

		internal TextBlock KeyLabel;

		internal TextBox KeyBox;

		internal Button LookupButton;

		internal TextBox ResultBox;

		internal TextBlock DateLabel;

		internal TextBox DateBox;

		internal InfoControl ErrorBar;

		internal Button SaveButton;

		private bool contentLoaded;

		public RecordEditWindow28(QueryView queryView)
		{
			helpers = new CommonHelpers();
			reports = new ReportBuilder();
			this.InitializeComponent();
			view = queryView;
			InitializeForm(view);
		}

		private void InitializeForm(QueryView queryView)
		{
			string[] array = new string[3]
			{
				strings.Localize(StringTable.akd(-598084967)),
				strings.Localize(StringTable.akd(-598084972)),
				strings.Localize(StringTable.akd(-598084957))
			};
			Title = queryView.GetTitle() + StringTable.akd(-598194988) + array[(uint)queryView.PendingAction];
			form = new FormController
			{
				btn = StringTable.akd(-598083003),
				btw = this,
				bua = new LoadHandler(LoadRecord),
				buf = queryView.PendingAction,
				btz = new SaveHandler(SaveRecord),
				bub = ErrorBar,
				buc = SaveButton
			};
			form.bud.Add(form.CreateField(StringTable.akd(-598115758), (queryView.PendingAction == EditMode.Insert) ? string.Empty : queryView.GetSelectedValue(StringTable.akd(-598115758)), new ValidationHandler(ValidateKey), KeyLabel, KeyBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(ShowLookup),
					trigger = LookupButton
				}
			}, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598115744), (queryView.PendingAction == EditMode.Insert) ? string.Empty : helpers.FormatDate(helpers.ParseDateString(queryView.GetSelectedValue(StringTable.akd(-598115744)))), new ValidationHandler(form.ValidateDate), DateLabel, DateBox, null, null));
			form.Initialize();
		}

		private bool ShowLookup()
		{
			ParameterDialog dialog = new ParameterDialog(StringTable.akd(-598095042), new List<DialogField>
			{
				new DialogField
				{
					bck = StringTable.akd(-598192960),
					bcl = KeyBox
				},
				new DialogField
				{
					bck = StringTable.akd(-598180562),
					bcl = ResultBox
				}
			}, DialogMode.Lookup);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateKey()
		{
			List<QueryParameter> list = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598192960),
					Value = string.Empty
				}
			};
			string result;
			bool valid = lookup.ExecuteLookupValue(form, StringTable.akd(-598115758), form.GetText(StringTable.akd(-598115758)), 5, ValidationMode.None, StringTable.akd(-598204694), list, StringTable.akd(-598180562), out result);
			ResultBox.Text = result;
			return valid;
		}

		private bool SaveRecord()
		{
			DateTime value = helpers.ParseDateString(DateBox.Text);
			string text = StringTable.akd(-598049211);
			int num = -1;
			List<QueryParameter> value2 = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.akd(-598115758),
					Value = KeyBox.Text
				},
				new QueryParameter
				{
					Name = StringTable.akd(-598115744),
					Value = helpers.FormatDateSlashed(value)
				}
			};
			MyQuery myQuery = connection.AddQuery(StringTable.akd(-598049157) + text, value2, true);
			DbTransaction transaction = connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			if (form.buf == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.akd(-598115758), KeyBox.Text);
				myQuery.FieldPut(StringTable.akd(-598115744), helpers.FormatDateSlashed(value));
			}
			if (form.buf == EditMode.Insert)
			{
				num = myQuery.Insert(form.btn, transaction);
			}
			else if (form.buf == EditMode.Delete)
			{
				num = myQuery.Delete(form.btn, text, value2, transaction);
			}
			if (num >= 0)
			{
				view.NeedsRefresh = connection.Commit(transaction);
				if (view.NeedsRefresh)
				{
					view.RefreshGrid();
				}
			}
			else
			{
				connection.Rollback(transaction);
			}
			myQuery.FreeQuery();
			return num >= 0;
		}

		private bool LoadRecord()
		{
			if (form.buf == EditMode.Delete)
			{
				ResultBox.Text = reports.ReadQueryValue(StringTable.akd(-598204694), StringTable.akd(-598192960), KeyBox.Text, StringTable.akd(-598180562), null);
				form.bud[form.IndexOf(StringTable.akd(-598115758))].aim.IsEnabled = false;
				form.bud[form.IndexOf(StringTable.akd(-598115744))].aim.IsEnabled = false;
				LookupButton.IsEnabled = false;
			}
			return true;
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri(StringTable.akd(-598049253), UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				KeyLabel = (TextBlock)target;
				break;
			case 2:
				KeyBox = (TextBox)target;
				break;
			case 3:
				LookupButton = (Button)target;
				break;
			case 4:
				ResultBox = (TextBox)target;
				break;
			case 5:
				DateLabel = (TextBlock)target;
				break;
			case 6:
				DateBox = (TextBox)target;
				break;
			case 7:
				ErrorBar = (InfoControl)target;
				break;
			case 8:
				SaveButton = (Button)target;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
	public sealed class FieldOptionsWindow : Window, System.Windows.Markup.IComponentConnector
	{
		private readonly QueryView view;

		private CommonHelpers helpers;

		private readonly LocalizedStrings strings;

		private readonly List<LookupItem> sortItems;

		private readonly List<LookupItem> groupItems;

		private readonly List<LookupItem> firstFieldItems;

		private readonly List<LookupItem> secondFieldItems;

		private readonly List<LookupItem> thirdFieldItems;

		private readonly List<LookupItem> firstSortItems;

		private readonly List<LookupItem> secondSortItems;

		private readonly List<LookupItem> thirdSortItems;

		private readonly List<LookupItem> secondGroupItems;

		private readonly List<LookupItem> thirdGroupItems;

		private readonly FormController form;

		internal Image Icon;

		internal TextBlock NameLabel;

		internal TextBlock TypeLabel;

		internal TextBlock FormatLabel;

		internal TextBlock SortLabel;

		internal TextBlock ValueLabel;

		internal ComboBox FirstFieldBox;

		internal ComboBox FirstSortBox;

		internal TextBox FirstValueBox;

		internal ComboBox SecondGroupBox;

		internal ComboBox SecondFieldBox;

		internal ComboBox SecondSortBox;

		internal TextBox SecondValueBox;

		internal ComboBox ThirdGroupBox;

		internal ComboBox ThirdFieldBox;

		internal ComboBox ThirdSortBox;

		internal TextBox ThirdValueBox;

		internal InfoControl ErrorBar;

		internal Button ApplyButton;

		internal Button OkButton;

		private bool contentLoaded;

		public FieldOptionsWindow(QueryView queryView)
		{
			helpers = new CommonHelpers();
			strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			sortItems = new List<LookupItem>();
			groupItems = new List<LookupItem>();
			firstFieldItems = new List<LookupItem>();
			secondFieldItems = new List<LookupItem>();
			thirdFieldItems = new List<LookupItem>();
			firstSortItems = new List<LookupItem>();
			secondSortItems = new List<LookupItem>();
			thirdSortItems = new List<LookupItem>();
			secondGroupItems = new List<LookupItem>();
			thirdGroupItems = new List<LookupItem>();
			this.InitializeComponent();
			view = queryView;
			Title = strings.Localize(StringTable.akd(-598019455)) + StringTable.akd(-598194988) + queryView.GetTitle();
			groupItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598019667),
				Desc = strings.Localize(StringTable.akd(-598030520))
			});
			groupItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598030521),
				Desc = strings.Localize(StringTable.akd(-598030512))
			});
			foreach (LookupItem item in groupItems)
			{
				secondGroupItems.Add(item);
				thirdGroupItems.Add(item);
			}
			SecondGroupBox.ItemsSource = secondGroupItems;
			ThirdGroupBox.ItemsSource = thirdGroupItems;
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598188336),
				Desc = strings.Localize(StringTable.akd(-598030484))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598091753),
				Desc = strings.Localize(StringTable.akd(-598030465))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598091643),
				Desc = strings.Localize(StringTable.akd(-598030591))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598019908),
				Desc = strings.Localize(StringTable.akd(-598030575))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598019913),
				Desc = strings.Localize(StringTable.akd(-598030535))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598196081),
				Desc = strings.Localize(StringTable.akd(-598030385))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598028466),
				Desc = strings.Localize(StringTable.akd(-598030382))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598028453),
				Desc = strings.Localize(StringTable.akd(-598030362))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598028440),
				Desc = strings.Localize(StringTable.akd(-598030450))
			});
			sortItems.Add(new LookupItem
			{
				Item = StringTable.akd(-598028442),
				Desc = strings.Localize(StringTable.akd(-598030447))
			});
			foreach (LookupItem item2 in sortItems)
			{
				firstSortItems.Add(item2);
				secondSortItems.Add(item2);
				thirdSortItems.Add(item2);
			}
			FirstSortBox.ItemsSource = firstSortItems;
			SecondSortBox.ItemsSource = secondSortItems;
			ThirdSortBox.ItemsSource = thirdSortItems;
			foreach (ChoiceEntry column in queryView.ColumnDefinitions)
			{
				firstFieldItems.Add(new LookupItem
				{
					Item = column.apt,
					Desc = column.apv
				});
				secondFieldItems.Add(new LookupItem
				{
					Item = column.apt,
					Desc = column.apv
				});
				thirdFieldItems.Add(new LookupItem
				{
					Item = column.apt,
					Desc = column.apv
				});
			}
			FirstFieldBox.ItemsSource = firstFieldItems;
			SecondFieldBox.ItemsSource = secondFieldItems;
			ThirdFieldBox.ItemsSource = thirdFieldItems;
			FirstValueBox.Text = queryView.FilterValues[0];
			SecondValueBox.Text = queryView.FilterValues[1];
			ThirdValueBox.Text = queryView.FilterValues[2];
			form = new FormController
			{
				btn = string.Empty,
				btw = this,
				bua = new LoadHandler(OnFormLoad),
				buf = queryView.PendingAction,
				btz = new SaveHandler(SaveConditions),
				bub = ErrorBar,
				buc = OkButton
			};
			form.bud.Add(form.CreateField(StringTable.akd(-598030428), queryView.FilterValues[0], new ValidationHandler(ValidateFirst), ValueLabel, FirstValueBox, new List<ShortcutBinding2>(), null));
			form.bud.Add(form.CreateField(StringTable.akd(-598101230), queryView.FilterValues[1], new ValidationHandler(ValidateSecond), ValueLabel, SecondValueBox, new List<ShortcutBinding2>(), null));
			form.bud.Add(form.CreateField(StringTable.akd(-598100845), queryView.FilterValues[2], new ValidationHandler(ValidateThird), ValueLabel, ThirdValueBox, new List<ShortcutBinding2>(), null));
			form.Initialize();
		}

		private bool ValidateValue(string value, string type)
		{
			if (value == string.Empty)
			{
				return true;
			}
			if (type == StringTable.akd(-598187740))
			{
				return true;
			}
			if (type == StringTable.akd(-598201720))
			{
				bool flag = double.TryParse(value, out double _);
				if (!flag)
				{
					ErrorBar.statusLabel.Text = strings.Localize(StringTable.akd(-598030401));
				}
				return flag;
			}
			if (type == StringTable.akd(-598181677))
			{
				bool flag2 = helpers.IsValidDateString(value);
				if (!flag2)
				{
					ErrorBar.statusLabel.Text = strings.Localize(StringTable.akd(-598030401));
				}
				return flag2;
			}
			return true;
		}

		private bool ValidateFirst()
		{
			return ValidateValue(FirstValueBox.Text, view.ColumnDefinitions[FirstFieldBox.SelectedIndex].apz);
		}

		private bool ValidateSecond()
		{
			return ValidateValue(SecondValueBox.Text, view.ColumnDefinitions[SecondFieldBox.SelectedIndex].apz);
		}

		private bool ValidateThird()
		{
			return ValidateValue(ThirdValueBox.Text, view.ColumnDefinitions[ThirdFieldBox.SelectedIndex].apz);
		}

		private bool OnFormLoad()
		{
			SecondGroupBox.SelectedIndex = helpers.FindItemIndex(view.FilterLabels[1], secondGroupItems, MatchMode.Exact);
			if (SecondGroupBox.SelectedIndex == -1)
			{
				SecondGroupBox.SelectedIndex = 0;
			}
			ThirdGroupBox.SelectedIndex = helpers.FindItemIndex(view.FilterLabels[2], thirdGroupItems, MatchMode.Exact);
			if (ThirdGroupBox.SelectedIndex == -1)
			{
				ThirdGroupBox.SelectedIndex = 0;
			}
			FirstFieldBox.SelectedIndex = helpers.FindItemIndex(view.FilterOperators[0], firstFieldItems, MatchMode.Exact);
			if (FirstFieldBox.SelectedIndex == -1)
			{
				FirstFieldBox.SelectedIndex = 0;
			}
			SecondFieldBox.SelectedIndex = helpers.FindItemIndex(view.FilterOperators[1], secondFieldItems, MatchMode.Exact);
			if (SecondFieldBox.SelectedIndex == -1)
			{
				SecondFieldBox.SelectedIndex = 0;
			}
			ThirdFieldBox.SelectedIndex = helpers.FindItemIndex(view.FilterOperators[2], thirdFieldItems, MatchMode.Exact);
			if (ThirdFieldBox.SelectedIndex == -1)
			{
				ThirdFieldBox.SelectedIndex = 0;
			}
			FirstSortBox.SelectedIndex = helpers.FindItemIndex(view.FilterTexts[0], firstSortItems, MatchMode.Exact);
			if (FirstSortBox.SelectedIndex == -1)
			{
				MatchMode matchMode = MatchMode.Exact;
				FirstSortBox.SelectedIndex = helpers.FindItemIndex(StringTable.akd(-598028466), firstSortItems, matchMode);
			}
			SecondSortBox.SelectedIndex = helpers.FindItemIndex(view.FilterTexts[1], secondSortItems, MatchMode.Exact);
			ThirdSortBox.SelectedIndex = helpers.FindItemIndex(view.FilterTexts[2], thirdSortItems, MatchMode.Exact);
			return true;
		}

		private void ApplyCondition(TextBox valueBox, ComboBox fieldBox, ComboBox sortBox, ComboBox groupBox, List<LookupItem> fieldItems, List<LookupItem> sortItemList, List<LookupItem> groupItemList, int index)
		{
			if (!(valueBox.Text == string.Empty) && fieldBox.SelectedIndex >= 0)
			{
				view.FilterValues[index] = valueBox.Text;
				view.FilterOperators[index] = (string)fieldBox.SelectedValue;
				view.FilterTexts[index] = (string)sortBox.SelectedValue;
				if (groupBox != null)
				{
					view.FilterLabels[index] = (string)groupBox.SelectedValue;
				}
				string text = ((view.ColumnDefinitions[fieldBox.SelectedIndex].apz == StringTable.akd(-598181677)) ? helpers.FormatDateSlashed(helpers.ParseDateString(valueBox.Text)) : valueBox.Text);
				int num = 0;
				foreach (ChoiceEntry item in view.ColumnDefinitions)
				{
					if (item.apt == (string)fieldBox.SelectedValue)
					{
						break;
					}
					num++;
				}
				view.AddFilterCondition((string)fieldBox.SelectedValue, view.ColumnDefinitions[num].apz, text, sortBox.SelectedIndex, (groupBox != null) ? ((string)groupBox.SelectedValue) : null);
			}
		}

		private bool SaveConditions()
		{
			view.ExtraClause = string.Empty;
			view.UserFilters.Clear();
			ApplyCondition(FirstValueBox, FirstFieldBox, FirstSortBox, null, firstFieldItems, firstSortItems, null, 0);
			ApplyCondition(SecondValueBox, SecondFieldBox, SecondSortBox, SecondGroupBox, secondFieldItems, secondSortItems, secondGroupItems, 1);
			ApplyCondition(ThirdValueBox, ThirdFieldBox, ThirdSortBox, ThirdGroupBox, thirdFieldItems, thirdSortItems, thirdGroupItems, 2);
			view.ApplyFilters();
			foreach (QueryView child in view.ChildViews)
			{
				view.RefreshChild(view, child);
			}
			view.IsReadOnly = true;
			return true;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			view.IsReadOnly = false;
		}

		private void OnApplyClick(object sender, RoutedEventArgs e)
		{
			view.ClearFilters();
		}

		public static string OpenOptions(QueryView queryView)
		{
			new FieldOptionsWindow(queryView)
			{
				Owner = queryView.OwnerWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
			return string.Empty;
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri(StringTable.akd(-598030784), UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.Diagnostics.DebuggerNonUserCode]
		internal Delegate CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				Icon = (Image)target;
				break;
			case 2:
				NameLabel = (TextBlock)target;
				break;
			case 3:
				TypeLabel = (TextBlock)target;
				break;
			case 4:
				FormatLabel = (TextBlock)target;
				break;
			case 5:
				SortLabel = (TextBlock)target;
				break;
			case 6:
				ValueLabel = (TextBlock)target;
				break;
			case 7:
				FirstFieldBox = (ComboBox)target;
				break;
			case 8:
				FirstSortBox = (ComboBox)target;
				break;
			case 9:
				FirstValueBox = (TextBox)target;
				break;
			case 10:
				SecondGroupBox = (ComboBox)target;
				break;
			case 11:
				SecondFieldBox = (ComboBox)target;
				break;
			case 12:
				SecondSortBox = (ComboBox)target;
				break;
			case 13:
				SecondValueBox = (TextBox)target;
				break;
			case 14:
				ThirdGroupBox = (ComboBox)target;
				break;
			case 15:
				ThirdFieldBox = (ComboBox)target;
				break;
			case 16:
				ThirdSortBox = (ComboBox)target;
				break;
			case 17:
				ThirdValueBox = (TextBox)target;
				break;
			case 18:
				ErrorBar = (InfoControl)target;
				break;
			case 19:
				ApplyButton = (Button)target;
				ApplyButton.Click += this.OnApplyClick;
				break;
			case 20:
				OkButton = (Button)target;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
