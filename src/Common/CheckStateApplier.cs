using System.Collections.ObjectModel;
using System.Windows.Controls;

public sealed class CheckStateApplier
{
	public CheckStateApplier()
	{
	}

	public static void ApplyCheckState(ListView listView, ObservableCollection<ProbeResult> items, CheckAction action)
	{
		if (items != null)
		{
			foreach (ProbeResult item in items)
			{
				if (action == CheckAction.Toggle)
				{
					item.Checked = !item.Checked;
				}
				else if (action == CheckAction.CheckAll)
				{
					item.Checked = true;
				}
				else if (action == CheckAction.UncheckAll)
				{
					item.Checked = false;
				}
			}
			listView.Items.Refresh();
		}
	}
}
