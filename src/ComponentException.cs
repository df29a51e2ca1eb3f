/// <summary>
/// Exception under AppFailureException that only forwards its message and optional inner exception.
/// </summary>
public class ComponentException : AppFailureException
{
	public ComponentException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public ComponentException(string message) : base(message)
	{
	}
}
