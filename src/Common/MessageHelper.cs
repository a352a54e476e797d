using System.Windows;

/// <summary>Message and yes/no boxes of the data layer (connection and export errors, questions).</summary>
public static class MessageHelper
{
    public static void ShowMessage(Window owner, string title, string message, MessageIcon icon)
    {
        MessageBox.Show(owner, message, title, MessageBoxButton.OK, ToImage(icon));
    }

    /// <summary>True when the user answers yes.</summary>
    public static bool ConfirmMessage(Window owner, string title, string message, MessageIcon icon)
    {
        return MessageBox.Show(owner, message, title, MessageBoxButton.YesNo, ToImage(icon)) == MessageBoxResult.Yes;
    }

    private static MessageBoxImage ToImage(MessageIcon icon)
    {
        switch (icon)
        {
            case MessageIcon.Information: return MessageBoxImage.Information;
            case MessageIcon.Question: return MessageBoxImage.Question;
            case MessageIcon.Warning: return MessageBoxImage.Warning;
            case MessageIcon.Error: return MessageBoxImage.Error;
            default: return MessageBoxImage.None;
        }
    }
}
