using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Enum whose members are named by strings (the values the server and the data files use).
    /// </summary>
    [JsonConverter(typeof(TAStringEnumJsonConverter))]
    public abstract class TAStringEnum
    {
        public string Value { get; private set; }

        protected TAStringEnum(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// String enum whose members are the static instances that <typeparamref name="T"/> declares.
    /// </summary>
    public abstract class TAStringEnum<T> : TAStringEnum where T : TAStringEnum<T>
    {
        private static readonly List<T> members = new List<T>();
        private static readonly Dictionary<string, T> lookup = new Dictionary<string, T>();

        protected TAStringEnum(string value) : base(value)
        {
            members.Add((T)this);
            lookup[value] = (T)this;
        }

        /// <summary>All members in declaration order.</summary>
        public static IEnumerable<T> Members
        {
            get
            {
                EnsureMembers();
                return members;
            }
        }

        /// <summary>The member named <paramref name="value"/>, or null when there is none.</summary>
        public static T FromString(string value)
        {
            EnsureMembers();
            T member;
            return value != null && lookup.TryGetValue(value, out member) ? member : null;
        }

        private static void EnsureMembers()
        {
            // Members are T's static fields: make sure they have been created.
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
        }
    }
}
