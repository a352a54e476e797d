using System;

// A period of a report: its first and last day.
public sealed class DateRecord
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
