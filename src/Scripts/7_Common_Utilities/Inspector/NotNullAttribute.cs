using System;
using UnityEngine;

namespace TaltaTix.Utilities.Inspector
{
    /// <summary>
    /// Marks a serialized reference that must be assigned in the inspector (checked by the editor only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NotNullAttribute : PropertyAttribute
    {
        /// <summary>The reference may stay empty on the prefab itself and is assigned on its instances.</summary>
        public bool IgnorePrefab { get; set; }
    }
}
