using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

// One month line of a yearly record in the record editor's list: its key and name, month, the
// seven values of the month, the visible, locked and enabled marks and the selection code. It
// tells the list when a value changes, so that an edited line shows its new values.
public sealed class RecordItem : INotifyPropertyChanged
{
    private bool isChecked;
    private string keyCode;
    private string name;
    private string index;
    private string monthName;
    private string category;
    private string slotOne;
    private string slotTwo;
    private string slotThree;
    private string slotFour;
    private string slotFive;
    private string slotSix;
    private string slotSeven;
    private bool visible;
    private string reference;
    private string remark;
    private bool locked;
    private bool enabled;
    private string selectionCode;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool Checked { get => isChecked; set => Set(ref isChecked, value); }
    public string KeyCode { get => keyCode; set => Set(ref keyCode, value); }
    public string Name { get => name; set => Set(ref name, value); }
    public string Index { get => index; set => Set(ref index, value); }
    public string MonthName { get => monthName; set => Set(ref monthName, value); }
    public string Category { get => category; set => Set(ref category, value); }
    public string SlotOne { get => slotOne; set => Set(ref slotOne, value); }
    public string SlotTwo { get => slotTwo; set => Set(ref slotTwo, value); }
    public string SlotThree { get => slotThree; set => Set(ref slotThree, value); }
    public string SlotFour { get => slotFour; set => Set(ref slotFour, value); }
    public string SlotFive { get => slotFive; set => Set(ref slotFive, value); }
    public string SlotSix { get => slotSix; set => Set(ref slotSix, value); }
    public string SlotSeven { get => slotSeven; set => Set(ref slotSeven, value); }
    public bool Visible { get => visible; set => Set(ref visible, value); }
    public string Reference { get => reference; set => Set(ref reference, value); }
    public string Remark { get => remark; set => Set(ref remark, value); }
    public bool Locked { get => locked; set => Set(ref locked, value); }
    public bool Enabled { get => enabled; set => Set(ref enabled, value); }
    public string SelectionCode { get => selectionCode; set => Set(ref selectionCode, value); }

    public string GetIndexText() => Index;

    private void Set<T>(ref T field, T value, [CallerMemberName] string property = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
