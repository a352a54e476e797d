/*
 * Builds a WPF menu and toolbar from database rows for the code passed as iZaikoCode.
 * SET_MenuItems runs the queries, collects one MenuEntry per row and stores a picture folder and
 * picture path as shared values. BuildMenus then publishes the list as a shared value, and
 * SET_Menus and SET_ToolItems turn it into controls. Each clickable control carries its entry's Id
 * in Tag, and the click handlers read settings back from shared values and call RunCommand.
 * RunCommand re-checks Kind and dispatches on Signature through FunctionRegistry. An entry is
 * shown only when Kind has 'I' at index 3 or 4.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Shared;

/// <summary>
/// ﾒﾆｭｰ／ﾂｰﾙﾊﾞｰ初期化ｸﾗｽ
/// </summary>
internal sealed class MenuBuilder
{
	/// <summary>
	/// One menu row. Code places the entry in the tree, Prefix supplies two characters of its
	/// children's key, and an empty Signature marks a submenu header. Kind must be at least four
	/// characters long, and five when index 3 is not 'I'.
	/// </summary>
	public struct MenuEntry
	{
		public string Code;
		public string Title;
		public string Prefix;
		public string Signature;
		public int Id;
		public string IconPath;
		public string ImagePath;
		public string Kind;
	}

	private readonly CommonHelpers helpers = new CommonHelpers();

	private ReportBuilder reportBuilder = new ReportBuilder();

	public MenuBuilder()
	{
	}

	/// <summary>
	/// ﾒﾆｭｰ初期化
	/// </summary>
	/// <param name="iZaikoCode">在庫ｺｰﾄﾞ</param>
	/// <param name="vMn">ﾒﾆｭｰ</param>
	/// <param name="vTb">ﾂｰﾙﾊﾞｰ</param>
	public void BuildMenus(string iZaikoCode, System.Windows.Controls.Menu vMn, ToolBar vTb)
	{
		List<System.Windows.Controls.MenuItem> mnMenus = new List<System.Windows.Controls.MenuItem>();
		List<MenuEntry> MenusItems = new List<MenuEntry>();
		SET_MenuItems(iZaikoCode, MenusItems);
		// The click handlers read the list back under this same key, so clicks work only after
		// BuildMenus has run.
		CommonHelpers.SetSharedValue(StringTable.Get(-598057043), MenusItems);
		SET_Menus(vMn, mnMenus, MenusItems);  // ﾒﾆｭｰ初期化
		vMn.ItemsSource = mnMenus;
		SET_ToolItems(MenusItems, vTb);  // ﾂｰﾙﾊﾞｰ初期化
	}

	/// <summary>
	/// ﾂｰﾙﾊﾞｰ初期化
	/// </summary>
	/// <param name="MenusItems">MenuEntry格納ﾘｽﾄ</param>
	/// <param name="vTb">ﾂｰﾙﾊﾞｰ</param>
	private void SET_ToolItems(List<MenuEntry> MenusItems, ToolBar vTb)
	{
		// xc rises only when a button is actually created, so button names stay consecutive even
		// when entries are skipped.
		int xc = 0;
		List<System.Windows.Controls.Button> btnMenus = new List<System.Windows.Controls.Button>();
		string pic_temp = "";
		for (int i = 0; i < MenusItems.Count; i++)
		{
			if (MenusItems[i].Kind[3] == 'I' || MenusItems[i].Kind[4] == 'I')
			{
				// ImagePath is empty unless the row had an image field, in which case it is the
				// picture folder plus that name.
				if (MenusItems[i].ImagePath.Length != 0)
				{
					pic_temp = MenusItems[i].ImagePath;
					if (System.IO.File.Exists(pic_temp))
					{
						// A picture that fails to load is skipped silently: no button is added and
						// xc does not increase.
						try
						{
							System.Windows.Controls.Image img = new System.Windows.Controls.Image();
							img.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(pic_temp));
							img.ToolTip = MenusItems[i].Title;
							System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel
							{
								Orientation = System.Windows.Controls.Orientation.Horizontal,
								Margin = new System.Windows.Thickness(1.0)
							};
							sp.Children.Add(img);
							System.Windows.Controls.Button btn = new System.Windows.Controls.Button
							{
								Content = sp,
								MinWidth = 10.0,
								MinHeight = 10.0,
								Tag = MenusItems[i].Id
							};
							btn.Click += OnToolbarButtonClick;
							btn.Name = StringTable.Get(-598078889) + xc.ToString();
							btnMenus.Add(btn);
							xc++;
						}
						catch
						{
						}
					}
				}
			}
		}
		vTb.ItemsSource = btnMenus;
	}

	/// <summary>
	/// MenuEntry格納ﾘｽﾄ初期化
	/// </summary>
	/// <param name="iZaikoCode">在庫ｺｰﾄﾞ</param>
	/// <param name="MenusItems">MenuEntry格納ﾘｽﾄ</param>
	private static void SET_MenuItems(string iZaikoCode, List<MenuEntry> MenusItems)
	{
		// Any failure shows its message and stops the load. Entries added before the failure stay
		// in the list and are still built into controls.
		try
		{
			string bif = string.Empty;
			string pic;
			string pic_temp;
			MyConnect sqlCon = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
			string techQueryName = StringTable.Get(-598146176);
			string menuQueryName = StringTable.Get(-598064432);
			string pathQueryName = StringTable.Get(-598145292);
			List<QueryParameter> prm = new List<QueryParameter>();
			QueryParameter zaikoParam = new QueryParameter();
			zaikoParam.Name = StringTable.Get(-598187948);
			zaikoParam.Value = iZaikoCode;
			prm.Add(zaikoParam);
			// Both queries take the same single parameter. The first yields the menu rows and the
			// second yields the folder settings.
			MyQuery cQuery = sqlCon.AddQuery(menuQueryName, prm, true);
			MyQuery efQuery = sqlCon.AddQuery(pathQueryName, prm, true);
			if (efQuery.Status)
			{
				ReportBuilder kanri = new ReportBuilder();
				// randomBack is true when the stored setting differs from a fixed value, and it
				// decides whether a random picture is chosen below.
				bool randomBack = kanri.SaveEntry(StringTable.Get(-598078875), null, null, null) != StringTable.Get(-598183900);
				bif = efQuery.FieldGet(StringTable.Get(-598145576)).Trim();
				// A folder starting with a fixed marker is resolved against the executable's own
				// folder, and its first two characters are dropped when they match a second
				// marker. An empty folder field makes Substring throw, which ends in the catch.
				if (bif.Substring(0, 1) == StringTable.Get(-598184861))
				{
					bif = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + StringTable.Get(-598205223) + ((bif.Substring(0, 2) == StringTable.Get(-598205234)) ? bif.Substring(2) : bif);
				}
				// A separator is appended unless the folder already ends with a backslash, so the
				// subfolder field joins on correctly.
				if (bif[bif.Length - 1] != '\\')
				{
					bif += StringTable.Get(-598205223);
				}
				bif = bif + efQuery.FieldGet(StringTable.Get(-598145589)).Trim() + StringTable.Get(-598205223);
				if (randomBack)
				{
					// An empty configured folder falls back to the user's Pictures folder. A
					// folder that does not exist makes GetFiles throw.
					string path = kanri.SaveEntry(StringTable.Get(-598082716), null, null, null).Trim();
					if (path == string.Empty)
					{
						path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
					}
					string[] fils = System.IO.Directory.GetFiles(path, StringTable.Get(-598078860));
					if (fils.Length != 0)
					{
						// Next(n) returns a value from 0 to n - 1, so the result is a valid index
						// into fils.
						int mx = new System.Random().Next(fils.Length);
						pic = (pic_temp = fils[mx]);
					}
					else
					{
						pic_temp = StringTable.Get(-598078976);
						pic = bif + pic_temp;
					}
				}
				else
				{
					pic_temp = StringTable.Get(-598078976);
					pic = bif + pic_temp;
				}
				CommonHelpers.SetSharedValue(StringTable.Get(-598064550), bif);
				// If the chosen picture is missing, a second fixed file in bif is tried; if that
				// is missing too, an empty path is stored.
				if (System.IO.File.Exists(pic))
				{
					CommonHelpers.SetSharedValue(StringTable.Get(-598088663), pic);
				}
				else
				{
					pic = bif + StringTable.Get(-598078957);
					if (System.IO.File.Exists(pic))
					{
						CommonHelpers.SetSharedValue(StringTable.Get(-598088663), pic);
					}
					else
					{
						CommonHelpers.SetSharedValue(StringTable.Get(-598088663), string.Empty);
					}
				}
			}
			efQuery.FreeQuery();
			// Builds one MenuEntry per menu row. Each pass ends with Skip, and the loop ends when
			// Status turns false.
			while (cQuery.Status)
			{
				MenuEntry Item = new MenuEntry
				{
					Code = cQuery.FieldGet(StringTable.Get(-598062507)).Trim()
				};
				// The last '&' is removed from the title, so "&File" becomes "File".
				int u = cQuery.FieldGet(StringTable.Get(-598144986)).LastIndexOf('&');
				if (u != -1)
				{
					Item.Title = cQuery.FieldGet(StringTable.Get(-598144986)).Trim().Remove(u, 1);
				}
				else
				{
					Item.Title = cQuery.FieldGet(StringTable.Get(-598144986)).Trim();
				}
				Item.Prefix = cQuery.FieldGet(StringTable.Get(-598064486)).Trim();
				Item.Signature = cQuery.FieldGet(StringTable.Get(-598062578)).Trim();
				// A non-numeric Id makes int.Parse throw, which stops the whole load in the catch.
				Item.Id = int.Parse(cQuery.FieldGet(StringTable.Get(-598144983)).ToString());
				Item.IconPath = string.Empty;
				Item.ImagePath = string.Empty;
				// Icon and image names are prefixed with bif, which stays empty when the folder
				// query returned no row.
				if (cQuery.FieldGet(StringTable.Get(-598059350)).Length != 0)
				{
					Item.IconPath = bif + cQuery.FieldGet(StringTable.Get(-598059350)).Trim();
				}
				if (cQuery.FieldGet(StringTable.Get(-598059340)).Length != 0)
				{
					Item.ImagePath = bif + cQuery.FieldGet(StringTable.Get(-598059340)).Trim();
				}
				// prm is reused for a per-row query keyed by the code and this row's Id. Its first
				// row supplies Kind; otherwise a fixed default is used.
				prm.Clear();
				QueryParameter actParam = new QueryParameter();
				actParam.Name = StringTable.Get(-598146287);
				actParam.Value = iZaikoCode;
				prm.Add(actParam);
				QueryParameter menuNoParam = new QueryParameter();
				menuNoParam.Name = StringTable.Get(-598146061);
				menuNoParam.Value = cQuery.FieldGet(StringTable.Get(-598144983));
				prm.Add(menuNoParam);
				MyQuery dQuery = sqlCon.AddQuery(techQueryName, prm, true);
				if (dQuery.Status)
				{
					Item.Kind = dQuery.FieldGet(StringTable.Get(-598146078));
				}
				else
				{
					Item.Kind = StringTable.Get(-598146494);
				}
				dQuery.FreeQuery();
				MenusItems.Add(Item);
				cQuery.Skip();
			}
			cQuery.FreeQuery();
			sqlCon.FreeResource();
		}
		catch (System.Exception ex)
		{
			System.Windows.MessageBox.Show(ex.Message);
		}
	}

	/// <summary>
	/// ﾒﾆｭｰ初期化
	/// </summary>
	/// <param name="vMn">ﾒﾆｭｰ</param>
	/// <param name="mnMenus">MenuItem格納ﾘｽﾄ</param>
	/// <param name="MenusItems">MenuEntry格納ﾘｽﾄ</param>
	private void SET_Menus(System.Windows.Controls.Menu vMn, List<System.Windows.Controls.MenuItem> mnMenus, List<MenuEntry> MenusItems)
	{
		// gcVtemp tracks nesting depth. It starts at 1, and SET_MenusChild raises it on entry and
		// lowers it on exit.
		int gcVtemp = 1;
		string cTechtemp = string.Empty;
		// Only the leading run of rows whose Code equals a fixed top-level code is read. The loop
		// stops at the first other row, so top-level rows must come first in the list.
		for (int i = 0; i < MenusItems.Count && MenusItems[i].Code.CompareTo(StringTable.Get(-598078942)) == 0; i++)
		{
			if (MenusItems[i].Signature.Length == 0)
			{
				if (MenusItems[i].Kind[3] == 'I' || MenusItems[i].Kind[4] == 'I')
				{
					// The children's key keeps the first two characters of Code, puts the first
					// two of Prefix at positions 2 and 3, and keeps the rest: Code "ABCDEF" with
					// Prefix "GH" gives "ABGHEF".
					cTechtemp = MenusItems[i].Code.Substring(0, 2) + MenusItems[i].Prefix.Substring(0, 2) + MenusItems[i].Code.Substring(4);
					System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
					{
						Header = MenusItems[i].Title
					};
					if (MenusItems[i].IconPath.Length != 0 && System.IO.File.Exists(MenusItems[i].IconPath))
					{
						mi.Icon = LoadMenuIcon(MenusItems[i].IconPath);
					}
					SET_MenusChild(MenusItems, mi, cTechtemp, ref gcVtemp);  // 子ﾒﾆｭｰ初期化
					mnMenus.Add(mi);
				}
			}
			else if (MenusItems[i].Kind[3] == 'I' || MenusItems[i].Kind[4] == 'I')
			{
				System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
				{
					Header = MenusItems[i].Title
				};
				if (MenusItems[i].IconPath.Length != 0 && System.IO.File.Exists(MenusItems[i].IconPath))
				{
					mi.Icon = LoadMenuIcon(MenusItems[i].IconPath);
				}
				// Tag holds the Id that OnMenuItemClick passes to RunCommand.
				mi.Click += OnMenuItemClick;
				mi.Tag = MenusItems[i].Id;
				mnMenus.Add(mi);
			}
		}
	}

	private void SET_MenusChild(List<MenuEntry> MenusItems, System.Windows.Controls.MenuItem mi, string cTechtemp, ref int gcVtemp)
	{
		// Depth rises first, so at depth g the key replaces characters 2g and 2g+1 of Code with
		// Prefix. At g = 2, Code "ABCDEF" and Prefix "XY" give "ABCDXY". Code must be at least 2g
		// + 2 characters long.
		gcVtemp++;
		int vhti;
		// Children are the consecutive rows starting at the first one whose Code equals the key,
		// so all rows of one group must be adjacent.
		int imx = GetChildIndex(MenusItems, cTechtemp);  // 同一GrpIDのﾘｽﾄ上最初の1つ
		for (vhti = imx; vhti < MenusItems.Count && MenusItems[vhti].Code.CompareTo(cTechtemp) == 0; vhti++)
		{
			if (MenusItems[vhti].Signature.Length == 0)
			{
				if (MenusItems[vhti].Kind[3] == 'I' || MenusItems[vhti].Kind[4] == 'I')
				{
					string ttxt = MenusItems[vhti].Code.Substring(0, gcVtemp * 2);
					ttxt += MenusItems[vhti].Prefix.Substring(0, 2);
					ttxt += MenusItems[vhti].Code.Substring(gcVtemp * 2 + 2);
					System.Windows.Controls.MenuItem mic = new System.Windows.Controls.MenuItem
					{
						Header = MenusItems[vhti].Title
					};
					if (MenusItems[vhti].IconPath.Length != 0 && System.IO.File.Exists(MenusItems[vhti].IconPath))
					{
						mic.Icon = LoadMenuIcon(MenusItems[vhti].IconPath);
					}
					mi.Items.Add(mic);
					SET_MenusChild(MenusItems, mic, ttxt, ref gcVtemp);  // ﾒﾆｭｰ初期化再帰的
				}
			}
			else if (MenusItems[vhti].Kind[3] == 'I' || MenusItems[vhti].Kind[4] == 'I')
			{
				System.Windows.Controls.MenuItem mic = new System.Windows.Controls.MenuItem
				{
					Header = MenusItems[vhti].Title
				};
				if (MenusItems[vhti].IconPath.Length != 0 && System.IO.File.Exists(MenusItems[vhti].IconPath))
				{
					mic.Icon = LoadMenuIcon(MenusItems[vhti].IconPath);
				}
				mic.Click += OnMenuItemClick;
				mic.Tag = MenusItems[vhti].Id;
				mi.Items.Add(mic);
			}
		}
		// Restores the caller's depth once this level is finished.
		gcVtemp--;
	}

	/// <summary>
	/// Returns Count when no row matches, which leaves the submenu empty.
	/// </summary>
	private int GetChildIndex(List<MenuEntry> MenusItems, string cTechtemp)
	{
		int imx = 0;
		while (imx < MenusItems.Count && MenusItems[imx].Code.CompareTo(cTechtemp) != 0)
		{
			imx++;
		}

		return imx;
	}

	private static System.Windows.Controls.Image LoadMenuIcon(string path)
	{
		System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
		bmp.BeginInit();
		// OnLoad, set between BeginInit and EndInit, makes the file be read at EndInit so it is
		// not held open afterwards.
		bmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
		bmp.UriSource = new System.Uri(path);
		bmp.EndInit();
		return new System.Windows.Controls.Image { Source = bmp };
	}

	/// <summary>
	/// 共通ﾒﾆｭｰ動作Routine
	/// </summary>
	public void OnMenuItemClick(object sender, System.EventArgs e)
	{
		// Tag is the boxed Id set when the item was built. The code, the list and the refresh flag
		// must already be stored as shared values.
		int mn = (int)((System.Windows.Controls.MenuItem)sender).Tag;
		RunCommand(
			(string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)),
			(List<MenuEntry>)CommonHelpers.GetSharedValue(StringTable.Get(-598057043)),
			mn,
			(bool)CommonHelpers.GetSharedValue(StringTable.Get(-598088202)));
	}

	/// <summary>
	/// ﾂｰﾙﾊﾞｰ動作Routine
	/// </summary>
	public void OnToolbarButtonClick(object sender, System.EventArgs e)
	{
		int mn = (int)((System.Windows.Controls.Button)sender).Tag;
		RunCommand(
			(string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)),
			(List<MenuEntry>)CommonHelpers.GetSharedValue(StringTable.Get(-598057043)),
			mn,
			(bool)CommonHelpers.GetSharedValue(StringTable.Get(-598088202)));
	}

	/// <summary>
	/// 共通ﾒﾆｭｰ動作Routine
	/// </summary>
	/// <param name="iZaikoCode">在庫ｺｰﾄﾞ</param>
	/// <param name="MenusItems">MenuEntry格納ﾘｽﾄ</param>
	/// <param name="mn">ﾒﾆｭｰNo</param>
	/// <param name="bRefresh">使用技法再取得ﾌﾗｸﾞ</param>
	public static void RunCommand(string iZaikoCode, List<MenuEntry> MenusItems, int mn, bool bRefresh)
	{
		int i;
		// A shared value is cleared before each command runs.
		CommonHelpers.SetSharedValue(StringTable.Get(-598078923), string.Empty);
		MyConnect sqlCon = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
		ReportBuilder kansu = new ReportBuilder();
		CommonHelpers conv = new CommonHelpers();
		// With bRefresh set, Kind is fetched again for this Id, so a change in the database is
		// seen; otherwise a fixed string is checked instead.
		string ckb = bRefresh ? kansu.FindField(sqlCon, iZaikoCode, mn.ToString()) : StringTable.Get(-598093717);
		if (ckb[3] != 'I' && ckb[4] != 'I')
		{
			DialogService.ShowMessage(System.Windows.Application.Current.MainWindow, StringTable.Get(-598078783), StringTable.Get(-598078755), MessageIcon.Error);
			return;
		}
		// Linear search for the first entry with this Id; if no entry matches, nothing runs.
		for (i = 0; i < MenusItems.Count && MenusItems[i].Id != mn; i++)
		{
		}
		if (i < MenusItems.Count)
		{
			string cFuncName = string.Empty;
			string cArgmnt = string.Empty;
			string cComAct = string.Empty;
			int ix = 0;
			// Signature is parsed as action(name,argument): the text before '(' is the action, the
			// text up to ')' or ',' is the name, and the text up to the next ')' or ',' is the
			// argument. "run(Edit,2)" gives RUN, Edit and 2. Without a '(', the name and argument
			// are empty.
			int cSaize = MenusItems[i].Signature.Length;
			while (ix < cSaize && MenusItems[i].Signature[ix] != '(')
			{
				cComAct += MenusItems[i].Signature[ix];
				ix++;
			}
			ix++;
			if (ix < cSaize)
			{
				while (ix < cSaize && MenusItems[i].Signature[ix] != ')' && MenusItems[i].Signature[ix] != ',')
				{
					cFuncName += MenusItems[i].Signature[ix];
					ix++;
				}
				if (ix < cSaize)
				{
					ix++;
					while (ix < cSaize && MenusItems[i].Signature[ix] != ')' && MenusItems[i].Signature[ix] != ',')
					{
						cArgmnt += MenusItems[i].Signature[ix];
						ix++;
					}
				}
				else
				{
					cArgmnt = string.Empty;
				}
			}
			else
			{
				cFuncName = string.Empty;
				cArgmnt = string.Empty;
			}
			cComAct = cComAct.Trim().ToUpper();
			cFuncName = cFuncName.Trim();
			cArgmnt = cArgmnt.Trim();
			conv.StripQuotes(ref cFuncName);
			conv.StripQuotes(ref cArgmnt);
			// An action with no registered program returns null, and the click does nothing.
			var runFnc = FunctionRegistry.FindMenuPrg(cComAct);
			runFnc?.Invoke(iZaikoCode, ckb, cFuncName, cArgmnt, mn);
		}
	}
}
