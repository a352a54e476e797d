using System.Windows.Controls;
using System.Windows.Input;

public sealed class ShortcutBinding2
{
	public Key key;

	public KeyHandler handler;

	public Context context;

	public Button trigger;

	public ShortcutBinding2()
	{
	}
}
