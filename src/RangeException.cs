/// <summary>
/// Exception under AppFailureException that can also carry a low and a high bound.
/// </summary>
public class RangeException : AppFailureException
{
	/// <summary>
	/// Only the bounds constructor sets these fields; otherwise both stay zero.
	/// </summary>
	public int Low;
	public int High;

	public RangeException(string message, int low, int high) : base(message)
	{
		this.Low = low;
		this.High = high;
	}

	public RangeException(string message, System.Exception innerException) : base(message, innerException)
	{
	}

	public RangeException(string message) : base(message)
	{
	}
}
