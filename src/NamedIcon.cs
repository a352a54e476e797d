/*
 * Pairs a name with a WPF Image, with the image kept behind GetIcon and SetIcon.
 */
using System.Windows.Controls;

public sealed class NamedIcon {
        private string name;
        private Image icon;
        public string Name { get { return this.name; } set { this.name = value; } }
        public Image GetIcon() { return this.icon; }
        public void SetIcon(Image value) { this.icon = value; }
}
