/*
 * Routes analytics calls to one provider object per AnalyticsType. The singleton's constructor
 * registers the DeltaDNA provider. Initialize hands the settings to every registered provider
 * once. LogEvent and SetUserAttribute then fan each call out over the registered types. A custom
 * analytic can be registered on top of a provider type; from then on GetAnalytics returns that
 * wrapper for the type, so later calls pass through it while it forwards to the provider it wraps.
 * An optional group filter decides, per event name, which types receive LogEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.Analytics
{
    internal class AnalyticsManager : Singleton<AnalyticsManager>
    {
        public event System.Action Initialized;

        private bool isInitialized;

        private AnalyticsGroupFilterBase filter;

        /// <summary>
        /// Providers keyed by their own GetAnalyticsType. AddAnalytics uses Dictionary.Add, so a
        /// second provider of the same type throws.
        /// </summary>
        private Dictionary<AnalyticsType, AnalyticsBase> analytics = new Dictionary<AnalyticsType, AnalyticsBase>();
        /// <summary>
        /// Wrappers keyed by type. An entry here shadows the provider of the same type in
        /// GetAnalytics.
        /// </summary>
        private Dictionary<AnalyticsType, CustomAnalyticsBase> customAnalytics = new Dictionary<AnalyticsType, CustomAnalyticsBase>();

        public AnalyticsManager()
        {
            AddPlatformAnalytics();
        }

        public void Initialize(AnalyticsSettings settings)
        {
            // Repeated calls return here, so settings passed in a later call are ignored and
            // Initialized is raised at most once.
            if (isInitialized)
            {
                return;
            }

            // Only the base providers are initialized with settings. Custom wrappers throw from
            // that overload and are set up through RegisterCustomAnalytics instead.
            foreach (var keyValuePair in analytics)
            {
                var analytic = keyValuePair.Value;
                analytic.Initialize(settings);
            }

            isInitialized = true;

            if (Initialized != null)
            {
                Initialized();
            }
        }

        public void RegisterCustomAnalytics(CustomAnalyticsBase analytic)
        {
            var baseAnalytic = GetAnalytics(analytic.GetAnalyticsType());

            // The lookup already prefers custom wrappers, so registering a second custom analytic
            // for the same type trips the second assert below.
            Debug.Assert(baseAnalytic != null, "Registering custom analytic for unsupported analytic type");
            Debug.Assert(!(baseAnalytic is CustomAnalyticsBase), "Base analytic should not be CustomAnalyticsBase");

            analytic.Initialize(baseAnalytic);
            // Indexer assignment replaces any earlier wrapper stored for this type.
            customAnalytics[analytic.GetAnalyticsType()] = analytic;
        }

        public void LogEvent(string eventName, Dictionary<string, object> eventData = null)
        {
            var acceptableType = GetAcceptableType(eventName);
            foreach (var keyValuePair in analytics)
            {
                var currentType = keyValuePair.Key;
                // Each registered type is tested against the flags for this event. A filter result
                // that leaves out DeltaDNA skips that provider for this event only.
                if (acceptableType.HasFlags(currentType))
                {
                    // Dispatching through GetAnalytics lets a registered custom wrapper receive
                    // the event instead of the bare provider.
                    GetAnalytics(currentType).LogEvent(eventName, eventData);
                }
            }
        }

        public void SetUserAttribute(AnalyticsUserAttribute userAttribute)
        {
            // Unlike LogEvent, no filter applies here: every registered type receives the
            // attribute.
            foreach (var keyValuePair in analytics)
            {
                var analyticType = keyValuePair.Key;
                GetAnalytics(analyticType).SetUserAttribute(userAttribute);
            }
        }

        /// <summary>
        /// Takes effect on the next LogEvent. Passing null makes GetAcceptableType return All
        /// again.
        /// </summary>
        public void SetGroupFilter(AnalyticsGroupFilterBase filter)
        {
            this.filter = filter;
        }

        private void AddPlatformAnalytics()
        {
            AddAnalytics(new DeltaDNAAnalytics());
        }

        private void AddAnalytics(AnalyticsBase analytic)
        {
            analytics.Add(analytic.GetAnalyticsType(), analytic);
        }

        private AnalyticsType GetAcceptableType(string eventName)
        {
            if (filter == null)
            {
                return AnalyticsType.All;
            }

            var acceptableType = filter.GetGroups(eventName);

            return acceptableType;
        }

        /// <summary>
        /// Get analytics from specific type. Custom analytics always takes priority over analytics for this lookup.
        /// If both analytic and customAnalytic (eg. DDNA and DDNA Custom) exists for DDNA for example, this will return DDNA Custom Analytics.
        /// </summary>
        /// <returns>The analytics.</returns>
        /// <param name="analyticType">Analytic type.</param>
        private AnalyticsBase GetAnalytics(AnalyticsType analyticType)
        {
            AnalyticsBase analyticsReferenceResult = null;
            CustomAnalyticsBase customAnalytic;
            if (customAnalytics.TryGetValue(analyticType, out customAnalytic))
            {
                analyticsReferenceResult = customAnalytic;
            }
            else
            {
                analytics.TryGetValue(analyticType, out analyticsReferenceResult);
            }

            Debug.Assert(analyticsReferenceResult != null, "Result should never be null");
            return analyticsReferenceResult;
        }
    }
}
