using System;
using UnityEngine;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Shows a serialized field in the inspector without letting it be edited (editor only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
