/*
 * Game request with the keep_alive action whose connection type is chosen per instance and which
 * has no model data type.
 */
using System;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Backend
{
    public class KeepAlive : GameRequest
    {
        public const string Action = "keep_alive";

        private const string keepAliveUUIDKey = "uuid";

        private ConnectionType connectionType;

        public KeepAlive(ConnectionType type, Action<Response> response) : base(response)
        {
            this.connectionType = type;
        }

        public override Type ModelDataType { get { return null; } }
        public override string ActionName { get { return KeepAlive.Action; } }

        public override ConnectionType ConnectionType { get { return this.connectionType; } }

        public void AddUUID(string uuid)
        {
            // ApiParameters.Add throws ArgumentException if a uuid is already present, so
            // RemoveUUID must be called before adding a new one.
            this.ApiParameters.Add(keepAliveUUIDKey, uuid);
        }

        public void RemoveUUID()
        {
            this.ApiParameters.Remove(keepAliveUUIDKey);
        }
    }
}
