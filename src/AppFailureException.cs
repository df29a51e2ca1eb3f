/*
 * Application-level exception that carries a message and can wrap the exception that caused it.
 */
using System;

public class AppFailureException : ApplicationException
{
    public AppFailureException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public AppFailureException(string message)
        : base(message)
    {
    }
}
