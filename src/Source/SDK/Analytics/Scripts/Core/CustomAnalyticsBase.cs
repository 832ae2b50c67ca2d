/*
 * Wraps an existing provider so subclasses can add data before forwarding; each overridden call
 * here passes straight to BaseAnalytic. The wrapper must be set up through
 * Initialize(AnalyticsBase), as AnalyticsManager.RegisterCustomAnalytics does, because the
 * settings overload always throws. Until that call BaseAnalytic is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Analytics
{
    public abstract class CustomAnalyticsBase : AnalyticsBase
    {
        protected AnalyticsBase BaseAnalytic { get; private set; }

        private bool initialized;

        public void Initialize(AnalyticsBase baseAnalytic)
        {
            // Meant to be set once; a second call would swap the wrapped provider.
            Debug.Assert(!initialized, "Re-initialization should not happen");

            BaseAnalytic = baseAnalytic;

            initialized = true;
        }

        /// This is not supported for custom analytics, cannot use this.
        public sealed override void Initialize(AnalyticsSettings settings)
        {
            // Sealed, so subclasses cannot restore settings-based initialization. The manager only
            // initializes entries of its base provider map.
            throw new NotSupportedException("This should not be called on CustomAnalyticsBase");
        }

        /// Log event, but with added data.
        public override void LogEvent(string eventName, Dictionary<string, object> eventData)
        {
            BaseAnalytic.LogEvent(eventName, eventData);
        }

        /// Set user attribute with added user data
        public override void SetUserAttribute(AnalyticsUserAttribute userAttribute)
        {
            BaseAnalytic.SetUserAttribute(userAttribute);
        }

        public override void LogAppLaunch()
        {
            BaseAnalytic.LogAppLaunch();
        }
    }
}
