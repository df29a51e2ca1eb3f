/*
 * Base application exception that only forwards its message and inner exception to
 * ApplicationException.
 */
using System;

public class ApplicationFailure : ApplicationException
{
	public ApplicationFailure(string message, Exception innerException) : base(message, innerException)
	{
	}

	public ApplicationFailure(string message) : base(message)
	{
	}
}
