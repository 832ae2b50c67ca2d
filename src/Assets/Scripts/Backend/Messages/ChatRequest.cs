/*
 * Base for TCP chat messages that carry a plain text string instead of JSON.
 */
using System;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Backend
{
    public abstract class ChatRequest : Request
    {
        /// <summary>
        /// Subclasses must set this before Serialize, which asserts that it is not empty.
        /// </summary>
        protected string message;

        protected ChatRequest(Action<Response> responseCallback) : base(responseCallback)
        {
        }

        public sealed override MessageType Type
        {
            get { return MessageType.ChatRequest; }
        }

        /// <summary>
        /// Defaults to the chat server; MessageCenter uses it to pick the TCP service.
        /// </summary>
        public virtual ConnectionType ConnectionType
        {
            get { return ConnectionType.ChatServer;}
        }

        public sealed override Channel Channel
        {
            get { return Channel.TCP; }
        }

        public override string Serialize(Connection connection)
        {
            Debug.Assert(!string.IsNullOrEmpty(this.message), "Chat message can't be null or empty!");
            return this.message;
        }

        /// <summary>
        /// Every response is accepted for chat requests.
        /// </summary>
        internal override bool ValidateResponse(Response response)
        {
            return true;
        }
    }
}
