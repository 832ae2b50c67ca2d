/*
 * Shared base for every response type: the raw text, status code, action name, server time and
 * error message.
 */
namespace TaltaTix.Backend
{
	public abstract class Response : Message
	{
		public string Raw { get; protected set; }
		public long ElapsedTimeMS { get; set; }
		public int StatusCode { get; protected set; }
		public string ActionName { get; protected set; }
		public long ServerTime { get; protected set; }
		public string ExceptionMessage { get; protected set; }
		public abstract bool IsSuccess { get; }
	}
}
