/*
 * Wraps a native score-response record that has a UInt32 Id and a list of boards returned as
 * DataArray<SCBoardData>. The Id is read and written through native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social
{
    public class SCGetScoresResponse : BaseData
    {
        [DllImport("SocialSDKWrapper")]
        private static extern IntPtr Native_SCGetScoresResponse_GetBoards(SCGetScoresResponse InObject);
        /// <summary>
        /// Each call wraps the native result in a new DataArray that releases its pointer when
        /// disposed, so every returned array must be disposed.
        /// </summary>
        public DataArray<SCBoardData> GetBoardsCopy()
        {
            return new DataArray<SCBoardData>(Native_SCGetScoresResponse_GetBoards(this));
        }

        [DllImport("SocialSDKWrapper")]
        private static extern void Native_SCGetScoresResponse_SetId(SCGetScoresResponse Handle, UInt32 Id);
        [DllImport("SocialSDKWrapper")]
        private static extern UInt32 Native_SCGetScoresResponse_GetId(SCGetScoresResponse Handle);
        public UInt32 Id
        {
            get
            {
                return Native_SCGetScoresResponse_GetId(this);
            }
            set
            {
                Native_SCGetScoresResponse_SetId(this, value);
            }
        }

        public SCGetScoresResponse(IntPtr RawHandle) : base(RawHandle) { }
        public SCGetScoresResponse() { }
    }
}
