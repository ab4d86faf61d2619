/*
 * Base for wrappers around native arrays. The array handle itself is passed to the native length,
 * element-handle and copy functions, which subclasses such as DataArray<T> call.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public abstract class BaseDataArray : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        protected static extern int Native_GetArrayLength(BaseDataArray ArrayHandle);

        [DllImport("SocialSDKWrapper")]
        protected static extern IntPtr Native_CreateArrayElementHandle(BaseDataArray ArrayHandle, Int32 ArrayIndex);

        [DllImport("SocialSDKWrapper")]
        protected static extern bool Native_CopyElementToArray(BaseDataArray ArrayHandle, BaseData ElementHandle);


        protected BaseDataArray(IntPtr RawHandle) : base(RawHandle)
        { }

        /// <summary>
        /// Length is not cached, so every read asks the native array again.
        /// </summary>
        public int Length
        {
            get
            {
                return Native_GetArrayLength(this);
            }
        }
    }
}
