using Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace App.Records
{
	/// <summary>
	/// Window that exports the selected tables to files, to a workbook or into another database.
	/// </summary>
	public sealed partial class ExportWindow6 : BaseWindow
	{

		/// <summary>   The tables that can be exported. </summary>
		private List<ReportSection> tableList;

		/// <summary>   Path passed by the caller. </summary>
		private string filePath;

		/// <summary>   Extension passed by the caller. </summary>
		private string fileExtension;

		/// <summary>   Text passed by the caller. </summary>
		private string caption;

		/// <summary>   Identifier passed by the caller. </summary>
		private int id;

		/// <summary>   (Immutable) the localized strings. </summary>
		private readonly LocalizedStrings localized = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		/// <summary>   The helper used for value conversions. </summary>
		private CommonHelpers helpers = new CommonHelpers();

		/// <summary>   The tables shown in the list, with their check state. </summary>
		private ObservableCollection<FieldDescriptor> selectedTables = new ObservableCollection<FieldDescriptor>();

		/// <summary>   Initializes a new instance of the <see cref="T:App.Records.ExportWindow6"/> class. </summary>
		///
		/// <param name="filePath">        A path. </param>
		/// <param name="fileExtension">   A file extension. </param>
		/// <param name="caption">         A text. </param>
		/// <param name="option">          An additional value, not used. </param>
		/// <param name="id">              An identifier. </param>
		public ExportWindow6(string filePath, string fileExtension, string caption, string option, int id)
		{
			Owner = System.Windows.Application.Current.MainWindow;
			this.filePath = filePath;
			this.fileExtension = fileExtension;
			this.caption = caption;
			this.id = id;
			InitializeComponent();
			LoadData();
			Show();
		}

		/// <summary>   Loads the tables and the export formats. </summary>
		private void LoadData()
		{
			LookupHolder lookup = new LookupHolder();
			tableList = lookup.qf();
			foreach (ReportSection section in tableList)
			{
				selectedTables.Add(new FieldDescriptor
				{
					Checked = true,
					Description = section.Description,
					Table = section.Table
				});
			}
			TablesList.ItemsSource = selectedTables;
			List<LookupItem> formats = new List<LookupItem>
			{
				new LookupItem
				{
					Item = StringTable.akd(-598028404),
					Desc = localized.Localize(StringTable.akd(-598029616))
				},
				new LookupItem
				{
					Item = StringTable.akd(-598028301),
					Desc = localized.Localize(StringTable.akd(-598029570))
				},
				new LookupItem
				{
					Item = StringTable.akd(-598080247),
					Desc = localized.Localize(StringTable.akd(-598029665))
				},
				new LookupItem
				{
					Item = StringTable.akd(-598142157),
					Desc = localized.Localize(StringTable.akd(-598029633))
				},
				new LookupItem
				{
					Item = StringTable.akd(-598079708),
					Desc = localized.Localize(StringTable.akd(-598029975))
				},
				new LookupItem
				{
					Item = StringTable.akd(-598030080),
					Desc = localized.Localize(StringTable.akd(-598030052))
				}
			};
			FormatSelector.ItemsSource = formats;
			FormatSelector.SelectedIndex = 0;
		}

		/// <summary>   Event handler. Called by BrowseDirectoryButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void BrowseDirectoryButton_Click(object sender, RoutedEventArgs e)
		{
			string selected = DialogService.PromptText(this, StringTable.akd(-598083451));
			if (selected != null && selected != string.Empty)
			{
				DirectoryBox.Text = selected;
			}
		}

		/// <summary>   Event handler. Called by BrowseFileButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void BrowseFileButton_Click(object sender, RoutedEventArgs e)
		{
			string selected = DialogService.PromptSelect(this, StringTable.akd(-598083451));
			if (selected != null && selected != string.Empty)
			{
				FileBox.Text = selected;
			}
		}

		/// <summary>   Event handler. Called by ExportButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			LookupItem format = (LookupItem)FormatSelector.SelectedItem;
			bool flag = false;
			if (format.Item == StringTable.akd(-598028404))
			{
				flag = ExportTablesToFiles(DirectoryBox.Text, selectedTables, ExcelFileFormat.xlCSVWindows);
			}
			else if (format.Item == StringTable.akd(-598030025))
			{
				flag = ExportTablesToFiles(DirectoryBox.Text, selectedTables, ExcelFileFormat.xlDBF4);
			}
			else if (format.Item == StringTable.akd(-598028301))
			{
				flag = ExportToWorkbook(FileBox.Text, selectedTables, ExcelFileFormat.xlHtml);
			}
			else if (format.Item == StringTable.akd(-598080247))
			{
				flag = ExportToWorkbook(FileBox.Text, selectedTables, ExcelFileFormat.xlExcel5);
			}
			else if (format.Item == StringTable.akd(-598079708) || format.Item == StringTable.akd(-598030080))
			{
				flag = CopyToDatabase(format.Item, ServerBox.Text, DatabaseBox.Text, UserBox.Text, PasswordInput.Password, selectedTables);
			}
			else if (format.Item == StringTable.akd(-598142157))
			{
				flag = CopyToDatabase(format.Item, ServerBox.Text, FileBox.Text, UserBox.Text, PasswordInput.Password, selectedTables);
			}
			if (flag)
			{
				DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598019215)), localized.Localize(StringTable.akd(-598029887)), MessageIcon.MsgOk);
			}
		}

		/// <summary>   Saves every checked table as a file of its own in the given folder. </summary>
		///
		/// <param name="folder">   The target folder. </param>
		/// <param name="tables">   The tables to export. </param>
		/// <param name="format">   The file format. </param>
		/// <returns>   True if it succeeds, false if it fails. </returns>
		private bool ExportTablesToFiles(string folder, ObservableCollection<FieldDescriptor> tables, ExcelFileFormat format)
		{
			bool result;
			try
			{
				if (folder == string.Empty)
				{
					result = false;
				}
				else
				{
					if (folder[folder.Length - 1] != '\\')
					{
						folder += StringTable.akd(-598205223);
					}
					if (Directory.Exists(folder))
					{
						Excel.Application excel = (Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new System.Guid(StringTable.akd(-598210774))));
						if (excel == null)
						{
							DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598180830)), localized.Localize(StringTable.akd(-598210617)), MessageIcon.MsgError);
							result = false;
						}
						else
						{
							Mouse.OverrideCursor = Cursors.Wait;
							MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
							LookupHolder lookup = new LookupHolder();
							string queryFormat = StringTable.akd(-598118993);
							int row = 1;
							excel.DisplayAlerts = false;
							Excel.Workbook workbook = null;
							Excel.Worksheet worksheet = null;
							object missing = System.Reflection.Missing.Value;
							foreach (FieldDescriptor table in tables)
							{
								if (table.Checked)
								{
									ReportSection section = lookup.qf(table.Table);
									if (section != null)
									{
										string sql = string.Format(queryFormat, table.Table);
										MyQuery query = connection.AddQuery(sql, new List<QueryParameter>(), true);
										if (query.Status)
										{
											row = 1;
											workbook = excel.Workbooks.Add(missing);
											worksheet = (Excel.Worksheet)workbook.Worksheets[1];
											worksheet.Name = table.Table;
											int i;
											for (i = 0; i < query.FieldCount; i++)
											{
												worksheet.Cells[row, i + 1] = section.GetSectionItems()[i].Name;
											}
											row++;
											while (query.Status)
											{
												i = 0;
												int column = 1;
												while (i < query.FieldCount)
												{
													worksheet.Cells[row, column] = query.FieldGet(i);
													i++;
													column++;
												}
												row++;
												query.Skip();
											}
											worksheet.Columns.AutoFit();
											string fileName = folder + table.Table + ((format == ExcelFileFormat.xlDBF4) ? StringTable.akd(-598029854) : StringTable.akd(-598029847));
											workbook.SaveAs(fileName, format, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
											workbook.Close(true, missing, missing);
											Marshal.ReleaseComObject(worksheet);
											Marshal.ReleaseComObject(workbook);
										}
									}
								}
							}
							excel.Quit();
							Marshal.ReleaseComObject(excel);
							Mouse.OverrideCursor = null;
							result = true;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			catch (Exception ex)
			{
				Mouse.OverrideCursor = null;
				DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598019215)), ex.Message, MessageIcon.MsgError);
				result = false;
			}
			return result;
		}

		/// <summary>   Saves all checked tables as sheets of one workbook. </summary>
		///
		/// <param name="fileName">   The target file. </param>
		/// <param name="tables">     The tables to export. </param>
		/// <param name="format">     The file format. </param>
		/// <returns>   True if it succeeds, false if it fails. </returns>
		private bool ExportToWorkbook(string fileName, ObservableCollection<FieldDescriptor> tables, ExcelFileFormat format)
		{
			bool result = false;
			try
			{
				if (fileName == string.Empty)
				{
					result = false;
				}
				else
				{
					FileSystemHelper.TryDeleteFile(fileName);
					Excel.Application excel = (Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new System.Guid(StringTable.akd(-598210774))));
					if (excel == null)
					{
						DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598180830)), localized.Localize(StringTable.akd(-598210617)), MessageIcon.MsgError);
						result = false;
					}
					else
					{
						Mouse.OverrideCursor = Cursors.Wait;
						MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
						LookupHolder lookup = new LookupHolder();
						int sheetIndex = 0;
						string queryFormat = StringTable.akd(-598118993);
						int row = 1;
						excel.DisplayAlerts = false;
						Excel.Workbook workbook = null;
						Excel.Worksheet worksheet = null;
						object missing = System.Reflection.Missing.Value;
						workbook = excel.Workbooks.Add(Type.Missing);
						foreach (FieldDescriptor table in tables)
						{
							if (table.Checked)
							{
								worksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
								sheetIndex++;
							}
						}
						if (sheetIndex > 0)
						{
							sheetIndex = 1;
							foreach (FieldDescriptor table in tables)
							{
								if (table.Checked)
								{
									ReportSection section = lookup.qf(table.Table);
									if (section != null)
									{
										string sql = string.Format(queryFormat, table.Table);
										MyQuery query = connection.AddQuery(sql, new List<QueryParameter>(), true);
										if (query.Status)
										{
											row = 1;
											worksheet = (Excel.Worksheet)workbook.Worksheets[sheetIndex++];
											worksheet.Name = section.Description;
											int i;
											for (i = 0; i < query.FieldCount; i++)
											{
												worksheet.Cells[row, i + 1] = section.GetSectionItems()[i].Description;
											}
											row++;
											while (query.Status)
											{
												i = 0;
												int column = 1;
												while (i < query.FieldCount)
												{
													worksheet.Cells[row, column] = query.FieldGet(i);
													i++;
													column++;
												}
												row++;
												query.Skip();
											}
											worksheet.Columns.AutoFit();
											Marshal.ReleaseComObject(worksheet);
										}
									}
								}
							}
							if (workbook != null)
							{
								(workbook as Excel._Workbook).SaveAs(fileName, format, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
								(workbook as Excel._Workbook).Close(true, missing, missing);
								excel.Quit();
								Marshal.ReleaseComObject(workbook);
								Marshal.ReleaseComObject(excel);
								result = true;
							}
						}
						else
						{
							result = false;
						}
						Mouse.OverrideCursor = null;
					}
				}
			}
			catch (Exception ex)
			{
				Mouse.OverrideCursor = null;
				DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598019215)), ex.Message, MessageIcon.MsgError);
				result = false;
			}
			return result;
		}

		/// <summary>   Creates the checked tables in another database and copies their rows. </summary>
		///
		/// <param name="provider">   The database kind. </param>
		/// <param name="server">     The server. </param>
		/// <param name="database">   The database or database file. </param>
		/// <param name="user">       The user. </param>
		/// <param name="password">   The password. </param>
		/// <param name="tables">     The tables to copy. </param>
		/// <returns>   True if it succeeds, false if it fails. </returns>
		private bool CopyToDatabase(string provider, string server, string database, string user, string password, ObservableCollection<FieldDescriptor> tables)
		{
			bool result = false;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				MyConnect target = new MyConnect(provider, server, database, user, password, string.Empty);
				if (target.Login())
				{
					MyConnect source = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
					LookupHolder lookup = new LookupHolder();
					string queryFormat = StringTable.akd(-598118993);
					foreach (FieldDescriptor table in tables)
					{
						if (table.Checked)
						{
							ReportSection section = lookup.qf(table.Table);
							if (section != null)
							{
								DbTransaction transaction = target.BeginTransaction();
								result = target.CreateTable(section, transaction);
								if (result)
								{
									target.Commit(transaction);
									string sql = string.Format(queryFormat, table.Table);
									MyQuery sourceQuery = source.AddQuery(sql, new List<QueryParameter>(), true);
									if (sourceQuery.Status)
									{
										MyQuery targetQuery = target.AddQuery(sql, new List<QueryParameter>(), true);
										transaction = target.BeginTransaction();
										result = true;
										while (sourceQuery.Status && result)
										{
											for (int i = 0; i < sourceQuery.FieldCount; i++)
											{
												string fieldType = sourceQuery.GetType(i);
												if (fieldType == StringTable.akd(-598080394) || fieldType == StringTable.akd(-598080484) || fieldType == StringTable.akd(-598080479) || fieldType == StringTable.akd(-598080461) || fieldType == StringTable.akd(-598080318))
												{
													targetQuery.FieldPut(i, sourceQuery.FieldGet(i));
												}
												else if (fieldType == StringTable.akd(-598080300) || fieldType == StringTable.akd(-598080261) || fieldType == StringTable.akd(-598080373))
												{
													targetQuery.FieldPut(i, helpers.ParseLocaleDouble(sourceQuery.FieldGet(i)), 0, false);
												}
												else if (fieldType == StringTable.akd(-598080690) || fieldType == StringTable.akd(-598080674) || fieldType == StringTable.akd(-598080671) || fieldType == StringTable.akd(-598080656) || fieldType == StringTable.akd(-598080765) || fieldType == StringTable.akd(-598080750))
												{
													targetQuery.FieldPut(i, helpers.ParseLocaleDouble(sourceQuery.FieldGet(i)), 0, false);
												}
												else if (fieldType != StringTable.akd(-598080354) && fieldType != StringTable.akd(-598080338) && fieldType != StringTable.akd(-598080322))
												{
													targetQuery.FieldPut(i, sourceQuery.FieldGet(i));
												}
											}
											result = (targetQuery.Insert(table.Table, transaction) >= 0);
											sourceQuery.Skip();
										}
										if (result)
										{
											target.Commit(transaction);
										}
										else
										{
											target.Rollback(transaction);
											break;
										}
										targetQuery.FreeQuery();
									}
									sourceQuery.FreeQuery();
								}
								else
								{
									target.Rollback(transaction);
								}
							}
							else
							{
								result = false;
							}
						}
					}
					if (result)
					{
						MyQuery scriptQuery = source.AddQuery(StringTable.akd(-598029825), new List<QueryParameter>(), true);
						if (scriptQuery.Status)
						{
							DbTransaction transaction = target.BeginTransaction();
							result = (target.Execute(scriptQuery.FieldGet(StringTable.akd(-598188690)), new List<QueryParameter>(), transaction) >= 0);
							if (result)
							{
								target.Commit(transaction);
							}
							else
							{
								target.Rollback(transaction);
							}
						}
						scriptQuery.FreeQuery();
					}
				}
				Mouse.OverrideCursor = null;
			}
			catch (Exception ex)
			{
				Mouse.OverrideCursor = null;
				DialogService.ShowMessage(this, localized.Localize(StringTable.akd(-598019215)), ex.Message, MessageIcon.MsgError);
				result = false;
			}
			return result;
		}

		/// <summary>   Changes the check state of all items. </summary>
		///
		/// <param name="list">     The list that shows the items. </param>
		/// <param name="items">    The items to change. </param>
		/// <param name="action">   Whether to toggle, check or uncheck. </param>
		public void SetCheckState(ListView list, ObservableCollection<FieldDescriptor> items, CheckAction action)
		{
			foreach (FieldDescriptor item in items)
			{
				if (action == CheckAction.Toggle)
				{
					item.Checked = !item.Checked;
				}
				else if (action == CheckAction.Check)
				{
					item.Checked = true;
				}
				else if (action == CheckAction.Uncheck)
				{
					item.Checked = false;
				}
			}
			list.Items.Refresh();
		}

		/// <summary>   Event handler. Called by InvertSelectionButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void InvertSelectionButton_Click(object sender, RoutedEventArgs e)
		{
			SetCheckState(TablesList, selectedTables, CheckAction.Toggle);
		}

		/// <summary>   Event handler. Called by SelectAllButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void SelectAllButton_Click(object sender, RoutedEventArgs e)
		{
			SetCheckState(TablesList, selectedTables, CheckAction.Check);
		}

		/// <summary>   Event handler. Called by SelectNoneButton for click events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Routed event information. </param>
		private void SelectNoneButton_Click(object sender, RoutedEventArgs e)
		{
			SetCheckState(TablesList, selectedTables, CheckAction.Uncheck);
		}

		/// <summary>   Event handler. Called by FormatSelector for selection changed events. </summary>
		///
		/// <param name="sender">   Source of the event. </param>
		/// <param name="e">        Selection changed event information. </param>
		private void FormatSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			LookupItem format = (LookupItem)FormatSelector.SelectedItem;
			BrowseFileButton.IsEnabled = (FileBox.IsEnabled = (format.Item == StringTable.akd(-598080247) || format.Item == StringTable.akd(-598142157) || format.Item == StringTable.akd(-598028301)));
			PasswordBox passwordBox = PasswordInput;
			TextBox textBox = UserBox;
			bool enabled;
			DatabaseBox.IsEnabled = (enabled = (ServerBox.IsEnabled = (format.Item == StringTable.akd(-598079708) || format.Item == StringTable.akd(-598030080))));
			passwordBox.IsEnabled = (textBox.IsEnabled = enabled);
			BrowseDirectoryButton.IsEnabled = (DirectoryBox.IsEnabled = (format.Item == StringTable.akd(-598028404) || format.Item == StringTable.akd(-598030025)));
		}
	}

	/// <summary>   Dialog that adds, edits or deletes a record with key, code, description and note. </summary>
	public sealed partial class RecordEditWindow32 : BaseWindow
	{

		/// <summary>   (Immutable) the view that holds the records. </summary>
		private readonly QueryView parentView;

		/// <summary>   The controller of the form fields. </summary>
		private FormController form;

		/// <summary>   (Immutable) true when the dialog was opened for an existing view. </summary>
		private readonly bool hasParent;

		/// <summary>   (Immutable) the helper used for value conversions. </summary>
		private readonly CommonHelpers helpers = new CommonHelpers();

		/// <summary>   (Immutable) the shared connection. </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));

		/// <summary>   (Immutable) the localized strings. </summary>
		private readonly LocalizedStrings localized = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));

		/// <summary>   (Immutable) the data lookup. </summary>
		private readonly DataLookup lookup = new DataLookup();

		/// <summary>   (Immutable) the record saved by this dialog. </summary>
		private readonly IdentityHolder savedRecord = new IdentityHolder();

		/// <summary>   Initializes a new instance of the <see cref="T:App.Records.RecordEditWindow32"/> class. </summary>
		///
		/// <param name="view">   The view that holds the records, or null to add a new one. </param>
		public RecordEditWindow32(QueryView view)
		{
			InitializeComponent();
			if (view != null)
			{
				parentView = view;
				hasParent = true;
			}
			else
			{
				parentView = new QueryView(this, localized.Localize(StringTable.akd(-598090141)))
				{
					PendingAction = EditMode.New
				};
				hasParent = false;
			}
			LoadRecord(parentView);
		}

		/// <summary>   Fills the form from the selected record. </summary>
		///
		/// <param name="view">   The view to load from. </param>
		private void LoadRecord(QueryView view)
		{
			string key;
			string code;
			string[] modeTitles = new string[]
			{
				localized.Localize(StringTable.akd(-598084967)),
				localized.Localize(StringTable.akd(-598084972)),
				localized.Localize(StringTable.akd(-598084957))
			};
			if (view.PendingAction == EditMode.New)
			{
				key = string.Empty;
				code = string.Empty;
			}
			else
			{
				key = view.GetSelectedValue(StringTable.akd(-598121586));
				code = view.GetSelectedValue(StringTable.akd(-598121572));
			}
			Title = view.GetTitle() + StringTable.akd(-598194988) + modeTitles[(int)view.PendingAction];
			form = new FormController
			{
				btn = StringTable.akd(-598121483),
				btw = this,
				bua = new LoadHandler(InitializeState),
				buf = view.PendingAction,
				btz = new SaveHandler(SaveRecord),
				bub = ExtraOptionControl,
				buc = SaveButton
			};
			form.bud.Add(form.CreateField(StringTable.akd(-598121586), key, new ValidationHandler(form.AlwaysValid), KeyLabel, KeyBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598121572), code, new ValidationHandler(form.ValidateRequired), CodeLabel, CodeBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598121558), (view.PendingAction == EditMode.New) ? string.Empty : view.GetSelectedValue(StringTable.akd(-598121558)), new ValidationHandler(form.AlwaysValid), DescriptionLabel, DescriptionBox, null, null));
			form.bud.Add(form.CreateField(StringTable.akd(-598121544), (view.PendingAction == EditMode.New) ? string.Empty : view.GetSelectedValue(StringTable.akd(-598121544)), new ValidationHandler(form.ValidateRequired), NoteLabel, NoteBox, null, null));
			form.Initialize();
		}

		/// <summary>   Inserts, updates or deletes the record. </summary>
		///
		/// <returns>   True if it succeeds, false if it fails. </returns>
		private bool SaveRecord()
		{
			string name = StringTable.akd(-598090116);
			List<QueryParameter> list = new List<QueryParameter>();
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598121586),
				Value = helpers.LocalizeDecimalSeparator(KeyBox.Text)
			});
			list.Add(new QueryParameter
			{
				Name = StringTable.akd(-598121572),
				Value = helpers.LocalizeDecimalSeparator(CodeBox.Text)
			});
			List<QueryParameter> pars = list;
			MyQuery query = connection.AddQuery(StringTable.akd(-598090222) + name, pars, true);
			DbTransaction transaction = connection.BeginTransaction();
			query.ClearFieldsInfo();
			if (form.buf == EditMode.New)
			{
				query.FieldPut(StringTable.akd(-598121586), helpers.LocalizeDecimalSeparator(KeyBox.Text));
				query.FieldPut(StringTable.akd(-598121572), helpers.LocalizeDecimalSeparator(CodeBox.Text));
			}
			query.FieldPut(StringTable.akd(-598121558), helpers.LocalizeDecimalSeparator(DescriptionBox.Text));
			query.FieldPut(StringTable.akd(-598121544), helpers.LocalizeDecimalSeparator(NoteBox.Text));
			int num;
			if (form.buf == EditMode.New)
			{
				num = query.Insert(form.btn, transaction);
			}
			else if (form.buf == EditMode.Edit)
			{
				num = query.Update(form.btn, name, pars, transaction);
			}
			else
			{
				num = query.Delete(form.btn, name, pars, transaction);
			}
			bool result;
			if (num >= 0)
			{
				parentView.NeedsRefresh = connection.Commit(transaction);
				if (!parentView.NeedsRefresh)
				{
					num = -1;
				}
				else if (!hasParent && parentView.PendingAction == EditMode.New)
				{
					savedRecord.Id = helpers.LocalizeDecimalSeparator(KeyBox.Text);
					savedRecord.SetTag(helpers.LocalizeDecimalSeparator(CodeBox.Text));
					parentView.NeedsRefresh = hasParent;
				}
				else
				{
					parentView.RefreshGrid();
				}
				result = num >= 0;
			}
			else
			{
				connection.Rollback(transaction);
				result = false;
			}
			query.FreeQuery();
			return result;
		}

		/// <summary>   Locks the fields that may not be changed in the current mode. </summary>
		///
		/// <returns>   Always true. </returns>
		private bool InitializeState()
		{
			if (form.buf == EditMode.Edit || form.buf == EditMode.Delete)
			{
				form.bud[form.IndexOf(StringTable.akd(-598121586))].Editor.IsEnabled = false;
				form.bud[form.IndexOf(StringTable.akd(-598121572))].Editor.IsEnabled = false;
				if (form.buf == EditMode.Delete)
				{
					foreach (InputField field in form.bud)
					{
						field.Editor.IsEnabled = false;
					}
				}
			}
			return true;
		}

		/// <summary>   Gets the record saved by this dialog. </summary>
		///
		/// <returns>   The saved record. </returns>
		public IdentityHolder GetSavedRecord()
		{
			return savedRecord;
		}
	}
}
