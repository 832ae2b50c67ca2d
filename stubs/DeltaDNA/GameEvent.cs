// Stand-in for the DeltaDNA analytics SDK's GameEvent: an event name with its parameters.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class GameEvent
    {
        public GameEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public GameEvent AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }
    }
}
