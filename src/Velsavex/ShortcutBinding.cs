/*
 * Plain holder pairing a label, a key, a button and an ActionCommand, with no behaviour.
 */
global using ShortcutBinding = Velsavex.ShortcutBinding;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velsavex
{
    public sealed class ShortcutBinding
    {
        public string Label;

        public Key TriggerKey;
        public Button TriggerButton;
        public ActionCommand Command;
    }
}
