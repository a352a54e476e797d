/*
 * Main window of a records application that lists open dialogs and arranges their owner windows.
 * The constructor publishes the window and its controls through CommonHelpers shared values so
 * other code can reach them. Right-clicking the window icon rebuilds a context menu from
 * CommonHelpers.GetMenuItems, and its items route to the activate, cascade, tile and close-all
 * handlers. Loading runs the login flow before setting the title and placement, and the placement
 * handed to WindowPlacement.cvj on closing is read back on the next load. Function keys F1 to F8
 * look up a command number and pass it to MenuBuilder.RunCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace App.Records
{
	public sealed partial class MainWindow2 : Window
	{
		public MainWindow2()
		{
			this.InitializeComponent();
			// InitializeComponent must run first, because the named controls registered below are
			// only assigned by it.
			this.Prepare();
			CommonHelpers.SetSharedValue("PartName", this);
			CommonHelpers.SetSharedValue("MenuName1", this.MainMenu);
			CommonHelpers.SetSharedValue("MenuName2", this.MainToolBar);
			CommonHelpers.SetSharedValue("MenuName3", this.WindowIcon);
			CommonHelpers.SetSharedValue("MenuNameRow1", this.StatusText);
			CommonHelpers.SetSharedValue("MenuNameRow2", this.FooterText);
			CommonHelpers.SetSharedValue("LabelExit", StringTable.akd(-598064930));
		}

		private void Prepare()
		{
		}

		private void OnWindowIconRightClick(object sender, MouseButtonEventArgs e)
		{
			MenuItem menuItem = null;
			MenuItem menuItem2 = null;
			// The shared value read here becomes the LocalizedStrings argument; the same call
			// pattern is used by every handler that localizes text.
			LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			List<DialogContext> windows = CommonHelpers.GetMenuItems();
			// The menu is replaced on every right-click, so it always reflects the dialogs open at
			// that moment.
			this.WindowIcon.ContextMenu = new ContextMenu();
			MenuItem menuItem3;
			Image image;
			Image image2;
			Image image3;
			Image image4;
			// One entry per open dialog. Tag holds the dialog so ActivateWindow can find its
			// window again. The icon URI comes from the owner window's Icon, so an owner window
			// without an Icon throws here.
			foreach (DialogContext dialog in windows)
			{
				menuItem2 = new MenuItem();
				menuItem2.Header = dialog.Desc;
				menuItem2.Tag = dialog;
				Image image5 = new Image();
				image5.Source = new BitmapImage(new Uri(dialog.GetOwnerWindow().Icon.ToString(), UriKind.Absolute));
				menuItem2.Icon = image5;
				menuItem2.Click += this.ActivateWindow;
				this.WindowIcon.ContextMenu.Items.Add(menuItem2);
			}
			// Parent item whose submenu holds the cascade, tile and close-all commands; it is
			// added after all dialog entries.
			menuItem = new MenuItem
			{
				Header = strings.Localize(StringTable.akd(-598064917))
			};
			image = new Image
			{
				Source = new BitmapImage(new Uri(StringTable.akd(-598064911), UriKind.Absolute))
			};
			menuItem.Icon = image;
			menuItem3 = new MenuItem();
			menuItem3.Header = strings.Localize(StringTable.akd(-598064992));
			image2 = new Image
			{
				Source = new BitmapImage(new Uri(StringTable.akd(-598064970), UriKind.Absolute))
			};
			menuItem3.Icon = image2;
			menuItem3.Click += this.CascadeWindows;
			menuItem.Items.Add(menuItem3);
			MenuItem menuItem4 = new MenuItem
			{
				Header = strings.Localize(StringTable.akd(-598057092))
			};
			image3 = new Image
			{
				Source = new BitmapImage(new Uri(StringTable.akd(-598057215), UriKind.Absolute))
			};
			menuItem4.Icon = image3;
			menuItem4.Click += this.TileWindows;
			menuItem.Items.Add(menuItem4);
			MenuItem menuItem5 = new MenuItem
			{
				Header = strings.Localize(StringTable.akd(-598057166))
			};
			image4 = new Image
			{
				Source = new BitmapImage(new Uri(StringTable.akd(-598057018), UriKind.Absolute))
			};
			menuItem5.Icon = image4;
			menuItem5.Click += this.CloseAllWindows;
			menuItem.Items.Add(menuItem5);
			this.WindowIcon.ContextMenu.Items.Add(menuItem);
		}

		private void CloseAllWindows(object sender, RoutedEventArgs e)
		{
			List<DialogContext> windows = CommonHelpers.GetMenuItems();
			// Closes windows from a separate list, so the list returned by GetMenuItems is never
			// enumerated while windows close.
			List<DialogContext> list = new List<DialogContext>();
			foreach (DialogContext dialog in windows)
			{
				list.Add(dialog);
			}
			foreach (DialogContext dialog2 in list)
			{
				dialog2.GetOwnerWindow().Close();
			}
		}

		private void TileWindows(object sender, RoutedEventArgs e)
		{
			List<DialogContext> windows = CommonHelpers.GetMenuItems();
			int num = 0;
			int num2;
			int num3 = 0;
			// Chooses the smallest square grid that fits the count: 0 to 2 gives 2 columns by 1
			// row, 5 to 9 gives 3 by 3. With more than 36 windows num stays 0 and nothing is
			// moved.
			if (windows.Count<DialogContext>() <= 2)
			{
				num = 2;
				num3 = 1;
			}
			else if (windows.Count<DialogContext>() > 2 && windows.Count<DialogContext>() <= 4)
			{
				num = 2;
				num3 = 2;
			}
			else if (windows.Count<DialogContext>() > 4 && windows.Count<DialogContext>() <= 9)
			{
				num = 3;
				num3 = 3;
			}
			else if (windows.Count<DialogContext>() > 9 && windows.Count<DialogContext>() <= 16)
			{
				num = 4;
				num3 = 4;
			}
			else if (windows.Count<DialogContext>() > 16 && windows.Count<DialogContext>() <= 25)
			{
				num = 5;
				num3 = 5;
			}
			else if (windows.Count<DialogContext>() > 25 && windows.Count<DialogContext>() <= 36)
			{
				num = 6;
				num3 = 6;
			}
			if (num != 0)
			{
				int num9 = 0;
				int num4 = 0;
				int num5 = 0;
				// Margin of 100 pixels: half of it offsets every cell, and the whole margin is
				// taken from the screen size before dividing it into cells.
				int num6 = 100;
				int num7 = (int)((SystemParameters.PrimaryScreenWidth - (double)num6) / (double)num);
				int num8 = (int)((SystemParameters.PrimaryScreenHeight - (double)num6) / (double)num3);
				// Example on a 1920x1080 screen with 5 windows: cells are (1920-100)/3 = 606 wide
				// and (1080-100)/3 = 326 high. Lefts are 50, 656 and 1262, then num9 reaches 3, so
				// the row resets to left 50 and top 376.
				for (num2 = 0; num2 < windows.Count; num2++)
				{
					windows[num2].GetOwnerWindow().Left = (double)(num4 + num6 / 2);
					windows[num2].GetOwnerWindow().Top = (double)(num5 + num6 / 2);
					// Windows with NoResize are only moved, keeping their own size.
					if (windows[num2].GetOwnerWindow().ResizeMode != ResizeMode.NoResize)
					{
						windows[num2].GetOwnerWindow().Width = (double)num7;
						windows[num2].GetOwnerWindow().Height = (double)num8;
					}
					num9++;
					if (num == num9)
					{
						num4 = 0;
						num5 += num8;
						num9 = 0;
					}
					else
					{
						num4 += num7;
					}
				}
			}
		}

		private void CascadeWindows(object sender, RoutedEventArgs e)
		{
			// Cascade starts at 40,60 and steps 30 pixels in both directions. Left wraps back to
			// 40 past three quarters of the screen width, and top wraps past half the height. On a
			// 1080-high screen, the top of the 17th window is 540; the next step gives 570, which
			// resets to 40.
			int num = 40;
			int num2 = 60;
			int num3 = 30;
			int num4 = (int)(SystemParameters.PrimaryScreenWidth / 4.0 * 3.0);
			int num5 = (int)(SystemParameters.PrimaryScreenHeight / 2.0);
			Window window = null;
			foreach (DialogContext dialog in CommonHelpers.GetMenuItems())
			{
				dialog.GetOwnerWindow().Left = (double)num;
				dialog.GetOwnerWindow().Top = (double)num2;
				num += num3;
				num2 += num3;
				if (num > num4)
				{
					num = 40;
				}
				if (num2 > num5)
				{
					num2 = 40;
				}
				window = dialog.GetOwnerWindow();
			}
			// Only the last window placed is focused, and only when at least one dialog existed.
			if (window != null)
			{
				window.Focus();
			}
		}

		private void ActivateWindow(object sender, RoutedEventArgs e)
		{
			((DialogContext)((MenuItem)sender).Tag).GetOwnerWindow().Activate();
		}

		private async void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			LoginController login = new LoginController(this);
			// Login is awaited before anything below reads the shared values it may set.
			await login.LaunchAsync();
			LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			base.Title = string.Concat(new string[]
			{
				strings.Localize(StringTable.akd(-598195034)),
				" - ",
				(string)CommonHelpers.GetSharedValue(StringTable.akd(-598084350))
			});
			ReportBuilder reports = new ReportBuilder();
			CommonHelpers helpers = new CommonHelpers();
			if (reports.SaveEntry("ProductDefaultWindow", null, null, null) == "1")
			{
				int left = 0;
				int top = 0;
				int width = 0;
				int height = 0;
				WindowPlacement.cvj(StringTable.akd(-598088933), ref left, ref top, ref width, ref height);
				// A stored left and top of both 0 means maximized, matching the zeros written by
				// OnWindowClosing when the window closes maximized.
				if (left == 0 && top == 0)
				{
					base.WindowState = WindowState.Maximized;
				}
				else
				{
					base.Left = (double)left;
					base.Top = (double)top;
					base.Width = (double)width;
					base.Height = (double)height;
				}
			}
			else
			{
				// Without the "1" setting the window always opens maximized and the stored
				// placement is ignored.
				base.WindowState = WindowState.Maximized;
			}
			if (await login.IsUpdateAvailableAsync())
			{
				await login.ShowPromptAsync(this, string.Empty);
			}
			// A ProductStatusSure value that parses to 0 leads to constructing a SettingsWindow.
			if (helpers.ParseIntOrZero(reports.SaveEntry("ProductStatusSure", null, null, null)) == 0)
			{
				new SettingsWindow((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)), string.Empty, string.Empty, string.Empty, 0);
			}
		}

		private void OnWindowClosing(object sender, CancelEventArgs e)
		{
			ReportBuilder reports = new ReportBuilder();
			LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
			reports.InsertLogEntry(strings.Localize(StringTable.akd(-598057078)), null);
			// When the window is maximized, 0 is written for left and top, while width and height
			// are still written from the current size.
			WindowPlacement.cvj(StringTable.akd(-598088933), (base.WindowState == WindowState.Maximized) ? 0 : ((int)base.Left), (base.WindowState == WindowState.Maximized) ? 0 : ((int)base.Top), (int)base.Width, (int)base.Height);
		}

		private void OnWindowKeyDown(object sender, KeyEventArgs e)
		{
			ReportBuilder reports = new ReportBuilder();
			CommonHelpers helpers = new CommonHelpers();
			string text = string.Empty;
			if (e.Key == Key.F1)
			{
				// Each function key from F1 to F8 reads its own entry by key name. The result is
				// the command number used at the end; other keys leave text empty and run nothing.
				text = reports.SaveEntry("F1", null, null, null);
			}
			else if (e.Key == Key.F2)
			{
				text = reports.SaveEntry("F2", null, null, null);
			}
			else if (e.Key == Key.F3)
			{
				text = reports.SaveEntry("F3", null, null, null);
			}
			else if (e.Key == Key.F4)
			{
				text = reports.SaveEntry("F4", null, null, null);
			}
			else if (e.Key == Key.F5)
			{
				text = reports.SaveEntry("F5", null, null, null);
			}
			else if (e.Key == Key.F6)
			{
				text = reports.SaveEntry("F6", null, null, null);
			}
			else if (e.Key == Key.F7)
			{
				text = reports.SaveEntry("F7", null, null, null);
			}
			else if (e.Key == Key.F8)
			{
				text = reports.SaveEntry("F8", null, null, null);
			}
			else if (e.Key == Key.Escape)
			{
				LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
				// Escape ends the whole process with exit code 0, but only after the user
				// confirms.
				if (DialogService.ConfirmMessage(this, strings.Localize(StringTable.akd(-598162429)), strings.Localize(StringTable.akd(-598057059)), MessageIcon.Question))
				{
					Environment.Exit(0);
				}
			}
			if (text != string.Empty)
			{
				// The key's text is converted with ParseIntOrZero and passed, together with three
				// shared values, to MenuBuilder.RunCommand.
				MenuBuilder.RunCommand((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187931)), (List<MenuBuilder.MenuEntry>)CommonHelpers.GetSharedValue(StringTable.akd(-598057043)), helpers.ParseIntOrZero(text), (bool)CommonHelpers.GetSharedValue(StringTable.akd(-598088202)));
			}
		}
	}
}
