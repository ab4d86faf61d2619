/*
 * Wraps a native event record with an Int32 Id, the strings Type, Name and Config, and Int64 start
 * and end times. Every property reads or writes the native record directly, so a wrapper holds
 * only the handle. String getters copy the native ANSI text into a managed string, and string
 * setters pass the value through Utils.NotNullString first. Numeric fields pass through as they
 * are.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class SCEventData : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetId(SCEventData Handle, Int32 Id);
        [DllImport("SocialSDKWrapper")]
        private static extern Int32 Native_SCEventData_GetId(SCEventData Handle);
        /// <summary>
        /// Id is signed, unlike the UInt32 Id of SCGetScoresResponse.
        /// </summary>
        public Int32 Id
        {
            get
            {
                return Native_SCEventData_GetId(this);
            }
            set
            {
                Native_SCEventData_SetId(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetType(SCEventData Handle, [MarshalAs(UnmanagedType.LPStr)] string Type);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCEventData_GetType(SCEventData Handle);
        public string Type
        {
            get
            {
                // Marshal.PtrToStringAnsi gives null for a zero pointer, so code reading Type,
                // Name or Config must handle null.
                return Marshal.PtrToStringAnsi(Native_SCEventData_GetType(this));
            }
            set
            {
                // ANSI marshalling uses the system code page, so characters outside it may not
                // survive the round trip.
                Native_SCEventData_SetType(this, Utils.NotNullString(value));
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetName(SCEventData Handle, [MarshalAs(UnmanagedType.LPStr)] string Name);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCEventData_GetName(SCEventData Handle);
        public string Name
        {
            get
            {
                return Marshal.PtrToStringAnsi(Native_SCEventData_GetName(this));
            }
            set
            {
                Native_SCEventData_SetName(this, Utils.NotNullString(value));
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetConfig(SCEventData Handle, [MarshalAs(UnmanagedType.LPStr)] string Config);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCEventData_GetConfig(SCEventData Handle);
        public string Config
        {
            get
            {
                return Marshal.PtrToStringAnsi(Native_SCEventData_GetConfig(this));
            }
            set
            {
                Native_SCEventData_SetConfig(this, Utils.NotNullString(value));
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetTimeStart(SCEventData Handle, Int64 TimeStart);
        [DllImport("SocialSDKWrapper")]
        private static extern Int64 Native_SCEventData_GetTimeStart(SCEventData Handle);
        /// <summary>
        /// TimeStart and TimeEnd are signed 64-bit values passed through as they are. Nothing here
        /// checks that TimeStart comes before TimeEnd.
        /// </summary>
        public Int64 TimeStart
        {
            get
            {
                return Native_SCEventData_GetTimeStart(this);
            }
            set
            {
                Native_SCEventData_SetTimeStart(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCEventData_SetTimeEnd(SCEventData Handle, Int64 TimeEnd);
        [DllImport("SocialSDKWrapper")]
        private static extern Int64 Native_SCEventData_GetTimeEnd(SCEventData Handle);
        public Int64 TimeEnd
        {
            get
            {
                return Native_SCEventData_GetTimeEnd(this);
            }
            set
            {
                Native_SCEventData_SetTimeEnd(this, value);
            }
        }

        /// <summary>
        /// The IntPtr constructor takes ownership of the pointer. The parameterless constructor
        /// starts with a zero handle, which IsInvalid reports, until SetHandle supplies one.
        /// </summary>
        public SCEventData(IntPtr RawHandle) : base(RawHandle) { }
        public SCEventData() { }
    }
}
