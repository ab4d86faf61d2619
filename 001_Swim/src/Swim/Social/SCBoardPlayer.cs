/*
 * Wraps one native board player record with an account id, position, score value and timestamp.
 * Each property passes straight through to a native getter or setter on this handle, so values are
 * never cached on the managed side. Instances fetched through
 * DataArray<SCBoardPlayer>.GetArrayElementCopy are built with the parameterless constructor and
 * then given their handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public class SCBoardPlayer : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardPlayer_SetAccountId(SCBoardPlayer Handle, UInt32 AccountId);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCBoardPlayer_GetAccountId(SCBoardPlayer Handle);
        public UInt32 AccountId
        {
            get
            {
                return Native_SCBoardPlayer_GetAccountId(this);
            }
            set
            {
                Native_SCBoardPlayer_SetAccountId(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardPlayer_SetPosition(SCBoardPlayer Handle, UInt32 Position);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCBoardPlayer_GetPosition(SCBoardPlayer Handle);
        /// <summary>
        /// Position is unsigned, so it cannot carry the negative values that the Int32 positions of
        /// SCAddScoreData can.
        /// </summary>
        public UInt32 Position
        {
            get
            {
                return Native_SCBoardPlayer_GetPosition(this);
            }
            set
            {
                Native_SCBoardPlayer_SetPosition(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardPlayer_SetScoreValue(SCBoardPlayer Handle, UInt32 ScoreValue);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCBoardPlayer_GetScoreValue(SCBoardPlayer Handle);
        public UInt32 ScoreValue
        {
            get
            {
                return Native_SCBoardPlayer_GetScoreValue(this);
            }
            set
            {
                Native_SCBoardPlayer_SetScoreValue(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardPlayer_SetTimeStamp(SCBoardPlayer Handle,UInt64 TimeStamp);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt64 Native_SCBoardPlayer_GetTimeStamp(SCBoardPlayer Handle);
        /// <summary>
        /// TimeStamp is an unsigned 64-bit value, passed through exactly as the native side stores
        /// it.
        /// </summary>
        public UInt64 TimeStamp
        {
            get
            {
                return Native_SCBoardPlayer_GetTimeStamp(this);
            }
            set
            {
                Native_SCBoardPlayer_SetTimeStamp(this, value);
            }
        }

        /// <summary>
        /// The IntPtr constructor takes ownership of the pointer, so disposing this wrapper calls
        /// Native_ReleaseHandle on it.
        /// </summary>
        public SCBoardPlayer(IntPtr RawHandle) : base(RawHandle) { }
        public SCBoardPlayer() { }
    }
}
