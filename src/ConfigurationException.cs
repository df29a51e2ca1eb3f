/// <summary>
/// ApplicationFailure subtype that only passes its message and optional inner exception on.
/// </summary>
public class ConfigurationException : ApplicationFailure
{
	public ConfigurationException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public ConfigurationException(string message) : base(message)
	{
	}
}
