using System;

namespace Structure
{
	/// <summary>
	/// An error a repair tool met, with what it was doing.
	/// </summary>
	public class ErrorItem
	{
		public Exception Exception { get; private set; }
		public string Message { get; private set; }

		public ErrorItem(Exception exception, string message)
		{
			Exception = exception;
			Message = message;
		}
	}
}
