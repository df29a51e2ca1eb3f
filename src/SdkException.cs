/*
 * Application exception carrying a message and, optionally, the exception that caused it.
 */
using System;
using System.Runtime.ConstrainedExecution;

public class SdkException : ApplicationException {
	public SdkException(string message) : base(message) {
	}
	public SdkException(string message, Exception inner) : base(message, inner) {
	}
}
