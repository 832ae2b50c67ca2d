/*
 * Wraps a plain log message as a response that always reports success, with status 200, built
 * through Create.
 */
using System;

namespace TaltaTix.Backend
{
	public class DebugResponse : Response
	{
		public override MessageType Type { get { return MessageType.DebugLog; } }
		public override bool IsSuccess { get { return true; } }

		public DebugResponse() { }

		public static DebugResponse Create(string message)
		{
			return new DebugResponse() { StatusCode = 200, Raw = message };
		}
		
	}
}
