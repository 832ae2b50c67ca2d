/*
 * Bit flags for analytics services, where All sets every bit.
 */
using System;

namespace TaltaTix.Analytics
{
    [Flags]
    public enum AnalyticsType
    {
        DeltaDNA = 1 << 0,
        All = ~0
    }
}
