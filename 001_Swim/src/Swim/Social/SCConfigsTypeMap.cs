/*
 * Wraps a native record holding three strings, Config, Type and MD5, and can turn Config into a
 * managed object. Getters copy the native ANSI string into a managed string with
 * Marshal.PtrToStringAnsi. Setters pass the value through Utils.NotNullString before it is
 * marshalled as ANSI.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class SCConfigsTypeMap : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCConfigsTypeMap_SetConfig(SCConfigsTypeMap Handle, [MarshalAs(UnmanagedType.LPStr)] string Config);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCConfigsTypeMap_GetConfig(SCConfigsTypeMap Handle);
        public string Config
        {
            get
            {
                // PtrToStringAnsi returns null when the native getter returns a zero pointer.
                // Otherwise it reads up to the first null byte.
                return Marshal.PtrToStringAnsi(Native_SCConfigsTypeMap_GetConfig(this));
            }
            set
            {
                Native_SCConfigsTypeMap_SetConfig(this, Utils.NotNullString(value));
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCConfigsTypeMap_SetType(SCConfigsTypeMap Handle, [MarshalAs(UnmanagedType.LPStr)] string Type);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCConfigsTypeMap_GetType(SCConfigsTypeMap Handle);
        public string Type
        {
            get
            {
                return Marshal.PtrToStringAnsi(Native_SCConfigsTypeMap_GetType(this));
            }
            set
            {
                Native_SCConfigsTypeMap_SetType(this, Utils.NotNullString(value));
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCConfigsTypeMap_SetMD5(SCConfigsTypeMap Handle, [MarshalAs(UnmanagedType.LPStr)] string MD5);
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCConfigsTypeMap_GetMD5(SCConfigsTypeMap Handle);
        public string MD5
        {
            get
            {
                return Marshal.PtrToStringAnsi(Native_SCConfigsTypeMap_GetMD5(this));
            }
            set
            {
                Native_SCConfigsTypeMap_SetMD5(this, Utils.NotNullString(value));
            }
        }

        /// <summary>
        /// Reads Config from native code on each call and passes that string to
        /// Utils.DeserializeData&lt;T&gt;, so any later change to Config shows in the next result.
        /// </summary>
        public T GetConfigAsObject<T>() where T : class
        {
            return Internal.Utils.DeserializeData<T>(Config);
        }

        /// <summary>
        /// The parameterless constructor leaves the handle zero until SetHandle assigns one.
        /// </summary>
        public SCConfigsTypeMap(IntPtr RawHandle) : base(RawHandle) { }
        public SCConfigsTypeMap() { }

    }
}
