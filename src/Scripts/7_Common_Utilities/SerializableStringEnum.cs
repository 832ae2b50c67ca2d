/*
 * Keeps only the member's string so Unity can serialize it; ToEnum looks the member up again, and
 * the operators compare by that string.
 */
using System;
using UnityEngine;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Serializable holder of a <see cref="TAStringEnum{T}"/> member, stored by its string value.
    /// </summary>
    [Serializable]
    public class SerializableStringEnum<T> where T : TAStringEnum<T>
    {
        [SerializeField]
        private string value;

        public SerializableStringEnum(TAStringEnum stringEnum)
        {
            value = stringEnum == null ? null : stringEnum.Value;
        }

        public T ToEnum()
        {
            // Null when the stored string is null or names no member of T.
            return TAStringEnum<T>.FromString(value);
        }

        public static bool operator ==(SerializableStringEnum<T> serialized, T member)
        {
            // Both sides reduce to their string or to null, so a null holder equals a null member.
            return (ReferenceEquals(serialized, null) ? null : serialized.value) == (member == null ? null : member.Value);
        }

        public static bool operator !=(SerializableStringEnum<T> serialized, T member)
        {
            return !(serialized == member);
        }
    }
}
