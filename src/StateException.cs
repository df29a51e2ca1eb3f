/// <summary>
/// Exception under AppFailureException that forwards its message and optional inner exception.
/// </summary>
public class StateException : AppFailureException
{
	public StateException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public StateException(string message) : base(message)
	{
	}
}
