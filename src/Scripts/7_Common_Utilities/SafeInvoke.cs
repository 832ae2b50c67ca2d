using System;
using UnityEngine;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Runs side work (analytics, sounds) so that its failure is logged instead of breaking the caller.
    /// </summary>
    public static class SafeInvoke
    {
        public static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static T InvokeWithResult<T>(Func<T> func, T defaultValue)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return defaultValue;
            }
        }
    }
}
