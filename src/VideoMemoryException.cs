/// <summary>
/// Exception under AppFailureException for a device that has run out of video memory.
/// </summary>
public class VideoMemoryException : AppFailureException
{
	public VideoMemoryException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public VideoMemoryException(string message) : base(message)
	{
	}
}
