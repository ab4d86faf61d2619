/*
 * Declares the native time queries: a flag from IsTimeActual, a server time that takes a flag, and
 * a local time, each returned as a raw integer.
 */
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
    class NativeTimeFunctions
    {
        [DllImport("SocialSDKWrapper")]
        public static extern bool IsTimeActual();

        [DllImport("SocialSDKWrapper")]
        public static extern ulong GetServerTime(bool EnsureTimeIsActual);

        [DllImport("SocialSDKWrapper")]
        public static extern ulong GetLocalTime();
    }
}
