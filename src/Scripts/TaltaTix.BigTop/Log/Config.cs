/*
 * Defines a 32-bit flags enum of log channels with one bit per channel, so channels combine with
 * bitwise OR and are tested with AND.
 */
using System;

namespace TaltaTix.Log
{
    [Flags]
    public enum LogChannel
    {
        None = 0,// 0000000000000000000000000000,

        Backend = 1,// 0000000000000000000000000001,
        Analytics = 2,// 0000000000000000000000000010,
        InAppPurchase = 4,// 0000000000000000000000000100,
        Authentication = 8,// 0000000000000000000000001000,

        FileAndCache = 16,// 0000000000000000000000010000,
        AssetBundle = 32,// 0000000000000000000000100000,

        GameState = 64,// 0000000000000000000001000000,
        GameScene = 128,// 0000000000000000000010000000,

        BuildService = 256,// 0000000000000000000100000000,

        Notification = 512,// 0000000000000000001000000000,

        ResourceManager = 1024,// 0000000000000000010000000000,

        Utility = 2048, // 0000000000000000100000000000
        /// <summary>
        /// From Dialog on, the values keep doubling without binary notes: Dialog is bit 12 and
        /// Sound is bit 13.
        /// </summary>
        Dialog = 4096,
        Sound = 8192,

        /// <summary>
        /// Channel15 and Channel16 take bits 14 and 15, and GameChannel1 to GameChannel16 follow on
        /// bits 16 through 31.
        /// </summary>
        Channel15 = 16384,
        Channel16 = 32768,

        GameChannel1 = 65536,
        GameChannel2 = 131072,
        GameChannel3 = 262144,
        GameChannel4 = 524288,
        GameChannel5 = 1048576,
        GameChannel6 = 2097152,
        GameChannel7 = 4194304,
        GameChannel8 = 8388608,
        GameChannel9 = 16777216,
        GameChannel10 = 33554432,
        GameChannel11 = 67108864,
        GameChannel12 = 134217728,
        GameChannel13 = 268435456,
        GameChannel14 = 536870912,
        GameChannel15 = 1073741824,
        /// <summary>
        /// Bit 31 is the sign bit of the int behind the enum, so this flag is written as
        /// int.MinValue.
        /// </summary>
        GameChannel16 = -2147483648,

        /// <summary>
        /// Inverting None (0) sets every bit, giving -1, so All includes all 32 channels, including
        /// any not named above.
        /// </summary>
        All = ~None
    }

}
