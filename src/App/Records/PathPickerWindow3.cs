/*
 * Several WPF windows and controls for picking and editing records. A path picker hands a prompted
 * path to DataImporter, and a provider list and a drive selector report the user's choice. A
 * sort-options dialog copies three column/direction pairs into a QueryView and refreshes its child
 * views. A panel loads and saves four rich-text fields for a chosen source inside a transaction,
 * and a record editor drives a FormController through insert, update or delete. Database work goes
 * through the connection object fetched from CommonHelpers.GetSharedValue, and each query returned
 * by AddQuery is released with FreeQuery once its fields have been read or written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace App.Records
{
	public sealed partial class PathPickerWindow3 : BaseWindow
	{
		/// <summary>
		/// Stores the caller's values and then shows the window modelessly, so the constructor
		/// returns while the window stays open; the fourth string argument is accepted but not
		/// kept.
		/// </summary>
		public PathPickerWindow3(string firstValue, string secondValue, string thirdValue, string fourthValue, int number)
		{
			this.InitializeComponent();
			// Making the main window the owner keeps this window above it and minimizes it along
			// with it.
			this.Owner = Application.Current.MainWindow;
			this.firstValue = firstValue;
			this.secondValue = secondValue;
			this.thirdValue = thirdValue;
			this.number = number;
			this.Show();
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			// The prompt's starting value is the user profile folder followed by a fixed suffix;
			// the other arguments are the caption, the localized message and a flag passed as
			// true.
			string text = DialogService.PromptInput(this, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + StringTable.Get(-598189024), StringTable.Get(-598083739), this.localizer.Localize(StringTable.Get(-598083727)), true);
			// An empty result leaves whatever is already in pathBox untouched.
			if (text != string.Empty)
			{
				this.pathBox.Text = text;
			}
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			DataImporter importer = new DataImporter();
			// The import's boolean result picks the message: true shows an information box and
			// returns early, false shows an error box. The window stays open in both cases.
			if (importer.ImportSecondaryRecords(this.pathBox.Text))
			{
				DialogService.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180837)), this.localizer.Localize(StringTable.Get(-598088115)), MessageIcon.Information);
				return;
			}
			DialogService.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)), this.localizer.Localize(StringTable.Get(-598083825)), MessageIcon.Error);
		}

		/// <summary>
		/// Built from a shared value read when the window is created; it localizes the message
		/// captions and texts used above.
		/// </summary>
		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

		private string firstValue;

		private string secondValue;

		private string thirdValue;

		private int number;
	}

	public sealed partial class ProviderListControl : UserControl
	{
		public ProviderListControl()
		{
			this.InitializeComponent();
			// The provider list comes from the shared connection once, at construction, and is
			// bound directly as the list's items.
			this.providers = this.connection.Provider();
			this.providerList.ItemsSource = this.providers;
		}

		public string GetSelectedName()
		{
			// SelectedIndex is -1 when nothing is selected; in that case an empty string is
			// returned instead of casting a null item.
			if (this.providerList.SelectedIndex != -1)
			{
				return ((ProviderInfo)this.providerList.SelectedItem).Name;
			}
			return string.Empty;
		}

		private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		private readonly List<ProviderInfo> providers;
	}

	public sealed partial class DriveSelector : UserControl
	{
		public DriveSelector()
		{
			this.InitializeComponent();
			try
			{
				// Each drive root becomes a NamedIcon holding only its name, so driveItems and
				// drives share the same index order, which GetSelectedDrive relies on.
				this.drives = Directory.GetLogicalDrives();
				for (int i = 0; i < this.drives.Length; i++)
				{
					this.driveItems.Add(new NamedIcon
					{
						Name = this.drives[i]
					});
				}
				this.driveCombo.ItemsSource = this.driveItems;
			}
			catch (Exception ex)
			{
				// If listing the drives throws, the message is shown as information, drives stays
				// unset and the combo gets no items.
				DialogService.ShowMessage(Application.Current.MainWindow, string.Empty, ex.Message, MessageIcon.Information);
			}
		}

		/// <summary>
		/// Selects the first drive whose root matches the start of path, ignoring case. For
		/// example, with drives "C:\" and "D:\" and path "d:\data", index 1 is chosen. An empty
		/// path selects index 0.
		/// </summary>
		public void SelectDrive(string path)
		{
			if (path.Length > 0)
			{
				for (int i = 0; i < this.drives.Length; i++)
				{
					// A drive root longer than the path cannot be its prefix; reaching such a
					// drive ends the search with index 0 selected, so a path "D" selects the first
					// drive.
					if (this.drives[i].Length <= path.Length)
					{
						if (this.drives[i].ToLower() == path.Substring(0, this.drives[i].Length).ToLower())
						{
							this.driveCombo.SelectedIndex = i;
							return;
						}
					}
					else
					{
						this.driveCombo.SelectedIndex = 0;
						return;
					}
				}
				// When the loop finds no match and meets no longer root, the current selection is
				// left as it was.
				return;
			}
			this.driveCombo.SelectedIndex = 0;
		}

		public string GetSelectedDrive()
		{
			// Relies on the combo's index matching the drives array, which holds because both were
			// filled in the same loop; it needs a selection, since index -1 is outside the array.
			return this.drives[this.driveCombo.SelectedIndex];
		}

		private readonly ObservableCollection<NamedIcon> driveItems = new ObservableCollection<NamedIcon>();

		private string[] drives;
	}

	public sealed partial class ImportOptionsWindow : Window
	{
		public ImportOptionsWindow(QueryView view)
		{
			this.InitializeComponent();
			this.view = view;
			// The title is a localized caption, a separator and the view's own title.
			base.Title = this.localizer.Localize(StringTable.Get(-598019424)) + StringTable.Get(-598194988) + view.GetTitle();
			// A single column list, built from the view's column definitions, feeds all three
			// combos, so the same index means the same column in each.
			foreach (ChoiceEntry entry in view.ColumnDefinitions)
			{
				this.columns.Add(new LookupItem
				{
					Item = entry.FieldName,
					Desc = entry.Caption
				});
			}
			this.firstCombo.ItemsSource = this.columns;
			this.secondCombo.ItemsSource = this.columns;
			this.thirdCombo.ItemsSource = this.columns;
			// Each sort level has a yes/no radio pair, set to the stored direction and its
			// negation. The view must hold at least three entries in FilterAscending and
			// FilterColumns.
			this.firstYesRadio.IsChecked = new bool?(view.FilterAscending[0]);
			this.secondYesRadio.IsChecked = new bool?(view.FilterAscending[1]);
			this.thirdYesRadio.IsChecked = new bool?(view.FilterAscending[2]);
			this.firstNoRadio.IsChecked = new bool?(!view.FilterAscending[0]);
			this.secondNoRadio.IsChecked = new bool?(!view.FilterAscending[1]);
			this.thirdNoRadio.IsChecked = new bool?(!view.FilterAscending[2]);
			this.firstCombo.SelectedIndex = this.IndexOfItem(view.FilterColumns[0], this.columns);
			this.secondCombo.SelectedIndex = this.IndexOfItem(view.FilterColumns[1], this.columns);
			this.thirdCombo.SelectedIndex = this.IndexOfItem(view.FilterColumns[2], this.columns);
		}

		/// <summary>
		/// Linear search on Item; an empty name or a name that isn't found both give 0, so the
		/// combo falls back to the first column. With items A, B, C, "C" gives 2 and "X" gives 0.
		/// </summary>
		private int IndexOfItem(string item, List<LookupItem> items)
		{
			if (item != string.Empty)
			{
				int num = 0;
				while (num < items.Count)
				{
					if (items[num].Item == item)
					{
						return num;
					}
					num++;
				}
				return 0;
			}
			return 0;
		}

		private void OnSaveClick(object sender, RoutedEventArgs e)
		{
			// The yes radios were given definite values in the constructor, so IsChecked holds a
			// value here; the no radios are not read.
			this.view.FilterAscending[0] = this.firstYesRadio.IsChecked.Value;
			this.view.FilterAscending[1] = this.secondYesRadio.IsChecked.Value;
			this.view.FilterAscending[2] = this.thirdYesRadio.IsChecked.Value;
			this.view.FilterColumns[0] = this.columns[this.firstCombo.SelectedIndex].Item;
			this.view.FilterColumns[1] = this.columns[this.secondCombo.SelectedIndex].Item;
			this.view.FilterColumns[2] = this.columns[this.thirdCombo.SelectedIndex].Item;
			// The sort clause is rebuilt from the new columns and directions before the child
			// views are refreshed, so the children see the updated ordering.
			this.view.BuildSortClause();
			using (List<QueryView>.Enumerator enumerator = this.view.ChildViews.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QueryView child = enumerator.Current;
					// Each child is refreshed with this view passed as its parent.
					this.view.RefreshChild(this.view, child);
				}
			}
		}

		/// <summary>
		/// Shows the dialog modally, centered on the view's owner window, and blocks until it
		/// closes; the returned string is always empty.
		/// </summary>
		public static string ShowModal(QueryView view)
		{
			new ImportOptionsWindow(view)
			{
				Owner = view.OwnerWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
			return string.Empty;
		}

		private readonly QueryView view;

		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

		private readonly List<LookupItem> columns = new List<LookupItem>();
	}

	public sealed partial class QueryPanel : BaseWindow
	{
		public QueryPanel(QueryView view)
		{
			this.InitializeComponent();
			this.view = view;
			this.LoadSources();
		}

		private void LoadSources()
		{
			// Loads the source list with two named columns and an empty parameter list; the combo
			// starts on the first item when any exist, otherwise with no selection.
			this.sources = this.reportBuilder.LoadFilteredItems(StringTable.Get(-598204694), StringTable.Get(-598180562), string.Empty, new List<QueryParameter>(), new string[]
			{
				StringTable.Get(-598192960),
				StringTable.Get(-598180562)
			}, false);
			this.sourceCombo.ItemsSource = this.sources;
			this.sourceCombo.SelectedIndex = ((this.sources.Count > 0) ? 0 : -1);
		}

		/// <summary>
		/// Reloads the four editors for the newly selected source through a single-parameter query
		/// keyed by the selected value.
		/// </summary>
		private void OnSourceChanged(object sender, SelectionChangedEventArgs e)
		{
			string query = StringTable.Get(-598056755);
			List<QueryParameter> eleAddMainValue = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598192960),
					Value = (string)this.sourceCombo.SelectedValue
				}
			};
			Shared.MyQuery myQuery = this.connection.AddQuery(query, eleAddMainValue, true);
			// Status tells whether a row exists for this source; when it does, each editor gets
			// its stored field as rich text.
			if (myQuery.Status)
			{
				DialogService.SetRichText(this.firstField.Editor, myQuery.FieldGet(StringTable.Get(-598056712)), StringTable.Get(-598084538));
				DialogService.SetRichText(this.secondField.Editor, myQuery.FieldGet(StringTable.Get(-598056714)), StringTable.Get(-598084538));
				DialogService.SetRichText(this.thirdField.Editor, myQuery.FieldGet(StringTable.Get(-598056828)), StringTable.Get(-598084538));
				DialogService.SetRichText(this.fourthField.Editor, myQuery.FieldGet(StringTable.Get(-598056814)), StringTable.Get(-598084538));
			}
			else
			{
				// With no row, all four editors are cleared so text from the previously selected
				// source does not remain.
				new TextRange(this.firstField.Editor.Document.ContentStart, this.firstField.Editor.Document.ContentEnd).Text = string.Empty;
				new TextRange(this.secondField.Editor.Document.ContentStart, this.secondField.Editor.Document.ContentEnd).Text = string.Empty;
				new TextRange(this.thirdField.Editor.Document.ContentStart, this.thirdField.Editor.Document.ContentEnd).Text = string.Empty;
				new TextRange(this.fourthField.Editor.Document.ContentStart, this.fourthField.Editor.Document.ContentEnd).Text = string.Empty;
			}
			myQuery.FreeQuery();
		}

		/// <summary>
		/// Writes the four editors back for the selected source inside one transaction, inserting
		/// when no row exists yet and updating otherwise.
		/// </summary>
		private void OnRunClick(object sender, RoutedEventArgs e)
		{
			string query = StringTable.Get(-598056755);
			List<QueryParameter> eleAddMainValue = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598192960),
					Value = (string)this.sourceCombo.SelectedValue
				}
			};
			// The lookup query runs inside the transaction, so the existence check and the later
			// write share it.
			DbTransaction transaction = this.connection.BeginTransaction();
			Shared.MyQuery myQuery = this.connection.AddQuery(transaction, query, eleAddMainValue, true);
			EditMode mode;
			if (!myQuery.Status)
			{
				mode = EditMode.Insert;
				// Both branches put the selected source into the same key field, so inserted and
				// updated rows carry it alike.
				myQuery.FieldPut(StringTable.Get(-598096614), (string)this.sourceCombo.SelectedValue);
			}
			else
			{
				mode = EditMode.Update;
				myQuery.FieldPut(StringTable.Get(-598096614), (string)this.sourceCombo.SelectedValue);
			}
			// Each editor's rich text is stored in its own field with the extra flag set to true.
			myQuery.FieldPut(StringTable.Get(-598056712), DialogService.GetRichText(this.firstField.Editor), true);
			myQuery.FieldPut(StringTable.Get(-598056714), DialogService.GetRichText(this.secondField.Editor), true);
			myQuery.FieldPut(StringTable.Get(-598056828), DialogService.GetRichText(this.thirdField.Editor), true);
			myQuery.FieldPut(StringTable.Get(-598056814), DialogService.GetRichText(this.fourthField.Editor), true);
			int num;
			if (mode == EditMode.Insert)
			{
				num = myQuery.Insert(StringTable.Get(-598083000), transaction);
			}
			else
			{
				eleAddMainValue.Clear();
				List<QueryParameter> eleAddMainValue2 = new List<QueryParameter>
				{
					new QueryParameter
					{
						Name = StringTable.Get(-598096614),
						Value = (string)this.sourceCombo.SelectedValue
					}
				};
				// The update is limited by a condition string and a parameter bound to the
				// selected source.
				num = myQuery.Update(StringTable.Get(-598083000), StringTable.Get(-598056800), eleAddMainValue2, transaction);
			}
			myQuery.FreeQuery();
			// A negative count from Insert or Update marks failure and rolls back; zero or more
			// commits.
			if (num >= 0)
			{
				this.connection.Commit(transaction);
				return;
			}
			this.connection.Rollback(transaction);
		}

		private Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		private CommonHelpers helpers = new CommonHelpers();

		private List<LookupItem> sources;

		private ReportBuilder reportBuilder = new ReportBuilder();

		private QueryView view;
	}

	public sealed partial class RecordEditWindow24 : BaseWindow
	{
		public RecordEditWindow24(QueryView view)
		{
			this.InitializeComponent();
			this.view = view;
			this.SetupForm(this.view);
		}

		private void SetupForm(QueryView view)
		{
			string[] array = new string[]
			{
				this.localizer.Localize(StringTable.Get(-598084967)),
				this.localizer.Localize(StringTable.Get(-598084972)),
				this.localizer.Localize(StringTable.Get(-598084957))
			};
			// The action caption is picked by casting PendingAction to int, so EditMode's values
			// must map onto the three localized captions in order.
			base.Title = view.GetTitle() + StringTable.Get(-598194988) + array[(int)view.PendingAction];
			if (view.PendingAction != EditMode.Insert)
			{
				// For update and delete, the record is read from the view's three selected key
				// values, and parentKey is taken from the record's third field; for insert,
				// parentKey comes from the parent view's current selection.
				this.recordQuery = this.reportBuilder.BuildTripleQuery(view.GetSelectedValue(StringTable.Get(-598119135)), view.GetSelectedValue(StringTable.Get(-598119163)), view.GetSelectedValue(StringTable.Get(-598119149)), null);
				this.parentKey = this.recordQuery.FieldGet(StringTable.Get(-598119149));
			}
			else
			{
				this.parentKey = view.ParentView.GetSelectedValue(StringTable.Get(-598187528));
			}
			// The form controller calls OnFormLoaded after loading and SaveRecord when saving, and
			// runs in the view's pending mode.
			this.form = new FormController
			{
				TableName = StringTable.Get(-598128916),
				OwnerWindow = this,
				OnLoad = new LoadHandler(this.OnFormLoaded),
				Mode = view.PendingAction,
				OnSave = new SaveHandler(this.SaveRecord),
				InfoPanel = this.customEditor,
				SaveButton = this.saveButton
			};
			// Key and code fields each have a validator and an F1 shortcut tied to a lookup
			// button; on insert they start empty, otherwise they start from the loaded record.
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598119135), (view.PendingAction == EditMode.Insert) ? string.Empty : this.recordQuery.FieldGet(StringTable.Get(-598119135)), new ValidationHandler(this.ValidateKey), this.keyLabel, this.keyBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(this.LookupKey),
					trigger = this.keyLookupButton
				}
			}, null));
			// On insert the name starts from the value returned by reportBuilder.SaveEntry; the
			// name, amount and rate fields accept any value through form.AcceptValue.
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598119163), (view.PendingAction == EditMode.Insert) ? this.reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null) : this.recordQuery.FieldGet(StringTable.Get(-598119163)), new ValidationHandler(this.form.AcceptValue), this.nameLabel, this.nameBox, null, null));
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598119149), (view.PendingAction == EditMode.Insert) ? string.Empty : this.recordQuery.FieldGet(StringTable.Get(-598119149)), new ValidationHandler(this.ValidateCode), this.codeLabel, this.codeBox, new List<ShortcutBinding2>
			{
				new ShortcutBinding2
				{
					key = Key.F1,
					handler = new KeyHandler(this.LookupCode),
					trigger = this.codeLookupButton
				}
			}, null));
			// Amount and rate start at 0.0 on insert and are read as doubles otherwise.
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598119105), (view.PendingAction == EditMode.Insert) ? 0.0 : this.recordQuery.FieldGetDouble(StringTable.Get(-598119105)), new ValidationHandler(this.form.AcceptValue), this.amountLabel, this.amountBox, null, null));
			this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598118963), (view.PendingAction == EditMode.Insert) ? 0.0 : this.recordQuery.FieldGetDouble(StringTable.Get(-598118963)), new ValidationHandler(this.form.AcceptValue), this.rateLabel, this.rateBox, null, null));
			// Initialize runs only after all five fields have been added.
			this.form.Initialize();
			if (view.PendingAction != EditMode.Insert)
			{
				// The record query exists only outside insert mode, so it is freed only then, once
				// the field values have been copied into the form.
				this.recordQuery.FreeQuery();
			}
		}

		/// <summary>
		/// Opens a modal lookup whose chosen row fills keyBox and keyStatusBox; it always returns
		/// true.
		/// </summary>
		private bool LookupKey()
		{
			LookupDialog dialog = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>
			{
				new DialogField
				{
					FieldName = StringTable.Get(-598192960),
					TargetBox = this.keyBox
				},
				new DialogField
				{
					FieldName = StringTable.Get(-598180562),
					TargetBox = this.keyStatusBox
				}
			}, DialogMode.Lookup);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateKey()
		{
			List<QueryParameter> eleAddMainValue = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598192960),
					Value = string.Empty
				}
			};
			string text;
			// Checks the key currently in the form against the lookup source, writes the returned
			// description into keyStatusBox and returns the check's result to the form.
			bool result = this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598119135), this.form.GetValue(StringTable.Get(-598119135)), 5, default(ValidationMode), StringTable.Get(-598204694), eleAddMainValue, StringTable.Get(-598180562), out text);
			this.keyStatusBox.Text = text;
			return result;
		}

		/// <summary>
		/// Same pattern as LookupKey, filling codeBox and codeStatusBox from a different source.
		/// </summary>
		private bool LookupCode()
		{
			LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
			{
				new DialogField
				{
					FieldName = StringTable.Get(-598187528),
					TargetBox = this.codeBox
				},
				new DialogField
				{
					FieldName = StringTable.Get(-598187530),
					TargetBox = this.codeStatusBox
				}
			}, DialogMode.Lookup);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateCode()
		{
			List<QueryParameter> eleAddMainValue = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598187528),
					Value = string.Empty
				}
			};
			string text;
			// Validates the code field the same way as ValidateKey, against another source, and
			// shows the description in codeStatusBox.
			bool result = this.lookup.ExecuteLookupValue(this.form, StringTable.Get(-598119149), this.form.GetValue(StringTable.Get(-598119149)), 2, default(ValidationMode), StringTable.Get(-598187644), eleAddMainValue, StringTable.Get(-598187530), out text);
			this.codeStatusBox.Text = text;
			return result;
		}

		private bool SaveRecord()
		{
			// The same condition and the three key parameters both open the query and limit the
			// update or delete.
			string condition = StringTable.Get(-598049306);
			List<QueryParameter> eleAddMainValue = new List<QueryParameter>
			{
				new QueryParameter
				{
					Name = StringTable.Get(-598119135),
					Value = this.keyBox.Text
				},
				new QueryParameter
				{
					Name = StringTable.Get(-598119163),
					Value = this.nameBox.Text
				},
				new QueryParameter
				{
					Name = StringTable.Get(-598119149),
					Value = this.codeBox.Text
				}
			};
			Shared.MyQuery myQuery = this.connection.AddQuery(StringTable.Get(-598049362) + condition, eleAddMainValue, true);
			// The transaction begins after the query is opened; the write and the commit or
			// rollback use it.
			DbTransaction transaction = this.connection.BeginTransaction();
			myQuery.ClearFieldsInfo();
			// Key, name and code are written only on insert; in update and delete mode
			// OnFormLoaded disables the key and code boxes.
			if (this.form.Mode == EditMode.Insert)
			{
				myQuery.FieldPut(StringTable.Get(-598119163), this.nameBox.Text);
				myQuery.FieldPut(StringTable.Get(-598119149), this.codeBox.Text);
				myQuery.FieldPut(StringTable.Get(-598119135), this.keyBox.Text);
			}
			// Amount and rate are written in every mode, taken as number text from the form with 2
			// as the precision argument.
			myQuery.FieldPut(StringTable.Get(-598119105), this.form.GetNumberText(StringTable.Get(-598119105)), 2, false);
			myQuery.FieldPut(StringTable.Get(-598118963), this.form.GetNumberText(StringTable.Get(-598118963)), 2, false);
			int num;
			if (this.form.Mode == EditMode.Insert)
			{
				num = myQuery.Insert(this.form.TableName, transaction);
			}
			else if (this.form.Mode == EditMode.Update)
			{
				num = myQuery.Update(this.form.TableName, condition, eleAddMainValue, transaction);
			}
			else
			{
				// Any mode other than Insert or Update is treated as a delete.
				num = myQuery.Delete(this.form.TableName, condition, eleAddMainValue, transaction);
			}
			if (num >= 0)
			{
				// NeedsRefresh records whether the commit succeeded. The grid is reloaded only if
				// the parent view still has the same selection that parentKey captured, so rows
				// under another parent are not reloaded.
				this.view.NeedsRefresh = this.connection.Commit(transaction);
				if (this.view.NeedsRefresh && this.parentKey == this.view.ParentView.GetSelectedValue(StringTable.Get(-598187528)))
				{
					this.view.RefreshGrid();
				}
			}
			else
			{
				this.connection.Rollback(transaction);
			}
			myQuery.FreeQuery();
			// The form gets true only when the write reported zero or more rows.
			return num >= 0;
		}

		/// <summary>
		/// For update and delete, fills both description boxes and locks the key, code and their
		/// lookup buttons so the record's identity can't change; delete also locks amount and rate.
		/// It always returns true.
		/// </summary>
		private bool OnFormLoaded()
		{
			if (this.form.Mode == EditMode.Update || this.form.Mode == EditMode.Delete)
			{
				this.keyStatusBox.Text = this.reportBuilder.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), this.keyBox.Text, StringTable.Get(-598180562), null);
				this.codeStatusBox.Text = this.reportBuilder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), this.codeBox.Text, StringTable.Get(-598187530), null);
				this.keyBox.IsEnabled = false;
				this.codeBox.IsEnabled = false;
				this.keyLookupButton.IsEnabled = false;
				this.codeLookupButton.IsEnabled = false;
				if (this.form.Mode == EditMode.Delete)
				{
					this.amountBox.IsEnabled = false;
					this.rateBox.IsEnabled = false;
				}
			}
			return true;
		}

		private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

		private FormController form;

		private readonly CommonHelpers helpers = new CommonHelpers();

		private readonly ReportBuilder reportBuilder = new ReportBuilder();

		private readonly DataLookup lookup = new DataLookup();

		private readonly QueryView view;

		/// <summary>
		/// Holds the loaded record only while SetupForm copies its fields into the form.
		/// </summary>
		private Shared.MyQuery recordQuery;

		/// <summary>
		/// Parent selection captured at setup; SaveRecord compares it with the parent view's
		/// current selection before reloading the grid.
		/// </summary>
		private string parentKey;
	}
}
