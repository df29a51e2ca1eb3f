/// <summary>
/// ApplicationFailure subtype that passes its message and optional inner exception to the base.
/// </summary>
public class ValidationException : ApplicationFailure
{
	public ValidationException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public ValidationException(string message) : base(message)
	{
	}
}
