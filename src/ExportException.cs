/*
 * Derives from AppException with three constructors, each passing its message and inner exception
 * straight to the base.
 */
using System;

sealed class ExportException : AppException
{
    public ExportException()
    {
    }

    public ExportException(string message) : base(message)
    {
    }

    public ExportException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
