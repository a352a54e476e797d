using System;

/// <summary>
/// Thrown when a cipher's input or output buffer is too short for the data.
/// </summary>
internal class DataLengthException : Exception
{
    public DataLengthException()
    {
    }

    public DataLengthException(string message) : base(message)
    {
    }
}
