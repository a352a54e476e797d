using System.Collections.Generic;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// The F1 lookup under the name that the second family of editors and reports gives it: picks a
    /// row of the named list (a LookupDialog) and puts the chosen row's fields into the caller's controls.
    /// As a list command (FunctionRegistry) it shows the parameter list over the list's window; the
    /// chosen parameter's key goes into the list's search box.
    /// </summary>
    public sealed class ParameterDialog : LookupDialog
    {
        public ParameterDialog(string name, List<DialogField> fields, DialogMode mode)
            : base(name, fields, mode)
        {
        }

        public ParameterDialog(string name, List<string> names, TextBox target, DialogMode mode)
            : base(name, names, target, mode)
        {
        }

        public static string ShowParameters(QueryView view)
        {
            new ParameterDialog(StringTable.Get(-598085286), new List<string> { StringTable.Get(-598084930) }, view.SearchBox, DialogMode.Owner) { Owner = view.OwnerWindow }.ShowDialog();
            return string.Empty;
        }
    }
}
