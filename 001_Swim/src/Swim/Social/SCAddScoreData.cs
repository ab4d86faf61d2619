/*
 * Wraps one native add-score record whose fields live only on the native side. Every property
 * getter and setter is a native call on the handle, so nothing is cached and a set value shows up
 * in the next get at once. Records are made one at a time by Construct from a board key and score.
 * They can also be made as a native array of a given size through ConstructArray, with elements
 * read back through DataArray<SCAddScoreData>.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public class SCAddScoreData : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_CreateSCUAddScoreData(UInt32 BoardKey, UInt32 Score);

        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_CreateSCUAddScoreDataArray(int ArraySize);

        /// <summary>
        /// The IntPtr constructor takes ownership of the pointer. The parameterless constructor,
        /// which DataArray's new() constraint needs, starts with a zero handle until SetHandle
        /// supplies one.
        /// </summary>
        public SCAddScoreData(IntPtr RawHandle) : base(RawHandle) { }
        public SCAddScoreData() { }

        /// <summary>
        /// The returned wrapper owns the new native record and releases it when disposed.
        /// </summary>
        public static SCAddScoreData Construct(UInt32 BoardKey, UInt32 Score)
        {
            return new SCAddScoreData(Native_CreateSCUAddScoreData(BoardKey, Score));
        }
        /// <summary>
        /// The returned DataArray owns the whole array. Elements fetched from it through
        /// GetArrayElementCopy carry handles of their own.
        /// </summary>
        public static DataArray<SCAddScoreData> ConstructArray(int ArraySize)
        {
            return new DataArray<SCAddScoreData>(Native_CreateSCUAddScoreDataArray(ArraySize));
        }

        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetBoardKey(SCAddScoreData Handle, UInt32 BoardKey);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCAddScoreData_GetBoardKey(SCAddScoreData Handle);
        /// <summary>
        /// Passing this to the native accessor marshals the SafeHandle, which stops the handle from
        /// being released while the call runs.
        /// </summary>
        public UInt32 BoardKey
        {
            get
            {
                return Native_SCAddScoreData_GetBoardKey(this);
            }
            set
            {
                Native_SCAddScoreData_SetBoardKey(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetValue(SCAddScoreData Handle, UInt32 Value);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCAddScoreData_GetValue(SCAddScoreData Handle);
        public UInt32 Value
        {
            get
            {
                return Native_SCAddScoreData_GetValue(this);
            }
            set
            {
                Native_SCAddScoreData_SetValue(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetNewPosition(SCAddScoreData Handle, Int32 NewPosition);
        [DllImport("SocialSDKWrapper")]
        private static extern Int32 Native_SCAddScoreData_GetNewPosition(SCAddScoreData Handle);
        /// <summary>
        /// Positions here are signed Int32 values, unlike the unsigned Position of SCBoardPlayer,
        /// so negative values pass through as they are.
        /// </summary>
        public Int32 NewPosition
        {
            get
            {
                return Native_SCAddScoreData_GetNewPosition(this);
            }
            set
            {
                Native_SCAddScoreData_SetNewPosition(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetOldPosition(SCAddScoreData Handle, Int32 OldPosition);
        [DllImport("SocialSDKWrapper")]
        private static extern Int32 Native_SCAddScoreData_GetOldPosition(SCAddScoreData Handle);
        public Int32 OldPosition
        {
            get
            {
                return Native_SCAddScoreData_GetOldPosition(this);
            }
            set
            {
                Native_SCAddScoreData_SetOldPosition(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetTimeStamp(SCAddScoreData Handle, UInt64 TimeStamp);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt64 Native_SCAddScoreData_GetTimeStamp(SCAddScoreData Handle);
        /// <summary>
        /// TimeStamp is a raw unsigned 64-bit value from native code. No unit or epoch is applied
        /// on this side.
        /// </summary>
        public UInt64 TimeStamp
        {
            get
            {
                return Native_SCAddScoreData_GetTimeStamp(this);
            }
            set
            {
                Native_SCAddScoreData_SetTimeStamp(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetUpdated(SCAddScoreData Handle, bool Updated);
        [DllImport("SocialSDKWrapper")]
        private static extern bool Native_SCAddScoreData_GetUpdated(SCAddScoreData Handle);
        /// <summary>
        /// Updated and IsOk are two separate native flags, read and written independently of each
        /// other.
        /// </summary>
        public bool Updated
        {
            get
            {
                return Native_SCAddScoreData_GetUpdated(this);
            }
            set
            {
                Native_SCAddScoreData_SetUpdated(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCAddScoreData_SetIsOk(SCAddScoreData Handle, bool IsOk);
        [DllImport("SocialSDKWrapper")]
        private static extern bool Native_SCAddScoreData_GetIsOk(SCAddScoreData Handle);
        public bool IsOk
        {
            get
            {
                return Native_SCAddScoreData_GetIsOk(this);
            }
            set
            {
                Native_SCAddScoreData_SetIsOk(this, value);
            }
        }
    }
}
