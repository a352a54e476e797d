/*
 * Holds a timestamp, a name and a note. Name is a property, while the other two use same-named
 * getter and setter methods. Nothing is validated, and the timestamp stays DateTime.MinValue until
 * it is set.
 */
using System;

sealed class ExportRecord
{
    DateTime timestamp;
    string name;
    string note;

    public ExportRecord()
    {
        
    }

    public DateTime Timestamp()
    {
        return timestamp;
    }

    public void Timestamp(DateTime value)
    {
        timestamp = value;
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string Note()
    {
        return note; 
    }

    public void Note(string value)
    {
        note = value;
    }
}
