using System; // EventArgs
using System.Windows; // Window

namespace App.Records
{
    public class BaseWindow : Window
    {
        // Use the default style defined for this window type
        static BaseWindow()
        {
            // Without this override WPF would apply the plain Window style instead of a style
            // keyed to BaseWindow.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        public BaseWindow()
        {
        }

        // Register the window in the window menu
        protected override void OnSourceInitialized(EventArgs b)
        {
            CommonHelpers.AddMenuItem(string.Empty, this.Title, this);
            base.OnSourceInitialized(b);
        }

        // Remove the window from the window menu and return focus to the owner
        protected override void OnClosed(EventArgs b)
        {
            // Removal is given the same empty string, Title and window that OnSourceInitialized
            // registered with.
            DialogContext e = new DialogContext();
            e.SetTitle(string.Empty);
            e.Desc = this.Title;
            e.SetOwnerWindow(this);
            CommonHelpers.RemoveMenuItem(e);

            // Focus is handed back to the owner only when one was set.
            if (this.Owner != null)
                this.Owner.Focus();
            base.OnClosed(b);
        }
    }

}
