/*
 * Wraps one native board entry whose key, size and direction fields are read and written by native
 * calls. Its players are exposed as a native array wrapped in DataArray<SCBoardPlayer>.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public class SCBoardData : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCBoardData_GetPlayers(SCBoardData InObject);
        /// <summary>
        /// Each call builds a separate DataArray around the pointer the native call returns, and
        /// that wrapper releases the pointer when disposed. Every result therefore needs its own
        /// disposal.
        /// </summary>
        public DataArray<SCBoardPlayer> GetPlayerDataCopy()
        {
            return new DataArray<SCBoardPlayer>(Native_SCBoardData_GetPlayers(this));
        }

        /// <summary>
        /// The parameterless constructor meets DataArray's new() constraint, which lets SCBoardData
        /// be the element type of the array from GetBoardsCopy.
        /// </summary>
        public SCBoardData(IntPtr RawHandle) : base(RawHandle) { }
        public SCBoardData() { }

        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardData_SetBoardKey(SCBoardData Handle, UInt32 BoardKey);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCBoardData_GetBoardKey(SCBoardData Handle);
        public UInt32 BoardKey
        {
            get
            {
                return Native_SCBoardData_GetBoardKey(this);
            }
            set
            {
                Native_SCBoardData_SetBoardKey(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardData_SetSize(SCBoardData Handle, UInt32 Size);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCBoardData_GetSize(SCBoardData Handle);
        public UInt32 Size
        {
            get
            {
                return Native_SCBoardData_GetSize(this);
            }
            set
            {
                Native_SCBoardData_SetSize(this, value);
            }
        }
        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCBoardData_SetDirection(SCBoardData Handle, byte Direction);
        [DllImport("SocialSDKWrapper")]
        private static extern byte Native_SCBoardData_GetDirection(SCBoardData Handle);
        /// <summary>
        /// Direction is a raw byte from native code, and this class does not interpret it.
        /// </summary>
        public byte Direction
        {
            get
            {
                return Native_SCBoardData_GetDirection(this);
            }
            set
            {
                Native_SCBoardData_SetDirection(this, value);
            }

        }
    }
}
