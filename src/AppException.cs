/*
 * Same shape as AppFaultException: both constructors forward the message and optional inner
 * exception to ApplicationException.
 */
using System;
using System.Windows;

public class AppException : ApplicationException
{
	public AppException(String message, Exception innerException)
		: base(message, innerException)
	{
	}

	public AppException(String message)
		: base(message)
	{
	}
}
