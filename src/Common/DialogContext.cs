using System.Windows;

/// <summary>An open window as the main window's window list shows it: its title, caption and the window itself.</summary>
public sealed class DialogContext
{
    private string title;
    private Window ownerWindow;

    public string Desc { get; set; }

    public void SetTitle(string value) { title = value; }

    public string GetTitle() { return title; }

    public void SetOwnerWindow(Window window) { ownerWindow = window; }

    public Window GetOwnerWindow() { return ownerWindow; }
}
