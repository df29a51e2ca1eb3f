	/*
	 * Application exception whose two constructors pass the message, and optionally a cause,
	 * unchanged to ApplicationException.
	 */
	using System;
using System.Windows;

public class AppFaultException : ApplicationException
{
	public AppFaultException(String message, Exception innerException)
		: base(message, innerException)
	{
	}

	public AppFaultException(String message)
		: base(message)
	{
	}
}
