/*
 * A window that fills a rich-text editor with the result of a SaveSetting call when it is built,
 * and on close passes the editor's text back to SaveSetting under the same key. One constructor
 * attaches it to the main window and shows it modelessly, while OpenForOwner shows it modally,
 * centred on the view's owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
	public sealed partial class ConfirmationDialog : BaseWindow
	{
		private string firstValue;

		private string secondValue;

		private string thirdValue;

		private int numberValue;

		private readonly ReportBuilder reportBuilder = new ReportBuilder();

		public ConfirmationDialog(string first, string second, string third, string fourth, int number)
		{
			base.Owner = System.Windows.Application.Current.MainWindow;
			firstValue = first;
			secondValue = second;
			thirdValue = third;
			numberValue = number;
			InitializeComponent();
			DialogService.SetRichText(contentRoot.Editor, reportBuilder.SaveSetting(StringTable.GetString(-598019229), null, null), StringTable.GetString(-598084538));
			Show();
		}

		public ConfirmationDialog(QueryView view)
		{
			base.Owner = view.OwnerWindow;
			InitializeComponent();
			DialogService.SetRichText(contentRoot.Editor, reportBuilder.SaveSetting(StringTable.GetString(-598019229), null, null), StringTable.GetString(-598084538));
		}

		private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Uses the same key the constructors used to fill the editor.
			reportBuilder.SaveSetting(StringTable.GetString(-598019229), DialogService.GetRichText(contentRoot.Editor), null);
			Close();
		}

		public static string OpenForOwner(QueryView view)
		{
			new ConfirmationDialog(view)
			{
				Owner = view.OwnerWindow,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
			}.ShowDialog();
			// Reached only after the modal dialog closes, and always returns an empty string.
			return string.Empty;
		}
	}
}
