/*
 * Observable collection of InputField items, with no public members of its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public sealed class FieldList : ObservableCollection<InputField>
{
	private readonly List<InputField> items = new List<InputField>();
}
