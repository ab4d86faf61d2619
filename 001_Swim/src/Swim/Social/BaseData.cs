/*
 * Wraps a pointer owned by the native SocialSDKWrapper library in a SafeHandle, so the pointer is
 * released through Native_ReleaseHandle when the wrapper is disposed or finalized. A zero pointer
 * counts as invalid. Subclasses either receive a pointer when constructed or start empty and get
 * one later through SetHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public abstract class BaseData : SafeHandle
    {
        [DllImport("SocialSDKWrapper")]
        static extern bool Native_ReleaseHandle(IntPtr RawPointer);

        [DllImport("SocialSDKWrapper")]
        static extern int Native_GetAllocatedDataCount();

        protected BaseData(IntPtr RawHandle) : base(IntPtr.Zero, true)
        {
            base.handle = RawHandle;
        }
        protected BaseData() : base(IntPtr.Zero, true)
        {
            base.handle = IntPtr.Zero;
        }
        /// <summary>
        /// Setting handle to zero after the release means a second call does not release the same
        /// pointer again.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            if (!IsInvalid)
            {
                bool Result = Native_ReleaseHandle(handle);
                handle = IntPtr.Zero;
                return Result;
            }
            return true;
        }
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }
        public static int GetAllocatedDataCount()
        {
            return Native_GetAllocatedDataCount();
        }
        /// <summary>
        /// Releases any pointer already held before storing the new one. A wrapper made empty by a
        /// parameterless constructor has nothing to release and simply takes ownership.
        /// </summary>
        internal void SetHandle(IntPtr NewHandle)
        {
            if (!IsInvalid)
            {
                Native_ReleaseHandle(handle);
            }
            handle = NewHandle;
        }
    }
}
