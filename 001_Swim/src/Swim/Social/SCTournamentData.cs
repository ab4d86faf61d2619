/*
 * Wraps a native tournament record from the SocialSDKWrapper library behind managed properties and
 * methods, and keeps no tournament fields in managed memory. Every getter and setter forwards to a
 * DllImport entry point and passes this object as the handle, so each read reflects the native
 * state at that moment and each write goes straight to it. String results come back as pointers
 * and are copied with Marshal.PtrToStringAnsi, while string arguments go out as ANSI LPStr. League
 * entries are read by index into SCTournamentLeague snapshots, which can then deserialize their
 * configuration text into a caller-chosen type.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
	public class SCTournamentData : BaseData
	{
		/// <summary>
		/// Wraps an existing native handle supplied by the caller, and hands the pointer unchanged
		/// to BaseData.
		/// </summary>
		public SCTournamentData(IntPtr RawHandle) : base(RawHandle)
		{
		}

		/// <summary>
		/// Leaves handle setup to BaseData's parameterless constructor, and sets nothing
		/// tournament-specific here.
		/// </summary>
		public SCTournamentData() : base()
		{
		}

		#region Leagues Data
		/// <summary>
		/// Queried from native code on each access, with no value cached in managed memory.
		/// </summary>
		public int LeaguesCount {
			get
			{
				return Native_SCTournamentData_GetLeaguesCount(this);
			}
		}

		/// <summary>
		/// Receives the managed wrapper itself as the handle argument, the same pattern used by
		/// every import in this class.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetLeaguesCount")]
		private static extern int Native_SCTournamentData_GetLeaguesCount(SCTournamentData Handle);

		/// <summary>
		/// Detached snapshot of one league: GetLeagueAtIndex fills its fields with plain managed
		/// copies, so later native changes do not reach an existing instance.
		/// </summary>
		public class SCTournamentLeague
		{
			public int Id;
			public int RangeLimit;
			/// <summary>
			/// Raw configuration text copied from native memory, or null when the native call
			/// returned a zero pointer, since PtrToStringAnsi maps IntPtr.Zero to null.
			/// </summary>
			public string Configuration;

			public SCTournamentLeague() { }

			/// <summary>
			/// Deserializes Configuration again on every call, so a caller that needs the object
			/// repeatedly should keep the result; the class constraint limits T to reference types.
			/// </summary>
			public T GetConfigAsObject<T>() where T : class
			{
				return Utils.DeserializeData<T>(Configuration);
			}
		}

		public SCTournamentLeague GetLeagueAtIndex(int Index)
		{
			// Both locals need a value before they can be passed by ref; -1 is only a placeholder,
			// because they are read back only when the native call returns true.
			int Id = -1;
			int RangeLimit = -1;

			// Fills Id and RangeLimit in place through the ref arguments, and the bool result
			// decides whether a league is built at all.
			bool Result = Native_SCTournamentData_GetLeagueAtIndex(this, Index, ref Id, ref RangeLimit);
			if (Result)
			{
				SCTournamentLeague League = new SCTournamentLeague();
				League.Id = Id;
				League.RangeLimit = RangeLimit;
				// A second native call with the same Index fetches the configuration text, so it
				// runs only after the first call succeeded.
				League.Configuration = Marshal.PtrToStringAnsi(Native_SCTournamentData_GetLeagueConfigAtIndex(this, Index));

				return League;
			}
			// A false native result yields null rather than an exception, so callers must
			// null-check the result for each index.
			return null;
		}

		/// <summary>
		/// The bool return uses default interop marshaling, which reads a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetLeagueAtIndex")]
		private static extern bool Native_SCTournamentData_GetLeagueAtIndex(SCTournamentData Handle, int Index, ref int LeagueID, ref int RangeLimit);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetLeagueConfigAtIndex")]
		private static extern IntPtr Native_SCTournamentData_GetLeagueConfigAtIndex(SCTournamentData Handle, int Index);

		#endregion

		#region Config
		/// <summary>
		/// Key is marshaled as a null-terminated ANSI string, so characters outside the system ANSI
		/// code page may not reach native code intact.
		/// </summary>
		public bool HasConfigKey(string Key)
		{
			return Native_SCTournamentData_HasConfigKey(this, Key);
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_HasConfigKey")]
		private static extern bool Native_SCTournamentData_HasConfigKey(SCTournamentData Handle, [MarshalAs(UnmanagedType.LPStr)] string Key);

		/// <summary>
		/// Copies the native string into a new managed one, and a zero pointer from native code
		/// comes back as null.
		/// </summary>
		public string GetConfigValue(string Key)
		{
			return Marshal.PtrToStringAnsi(Native_SCTournamentData_GetConfigValue(this, Key));
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetConfigValue")]
		private static extern IntPtr Native_SCTournamentData_GetConfigValue(SCTournamentData Handle, [MarshalAs(UnmanagedType.LPStr)] string Key);

		#endregion

		#region Id
		/// <summary>
		/// Setter and getter each make one native call per access, so assigning and reading back is
		/// two round trips, with no managed-side validation.
		/// </summary>
		public int Id {
			set
			{
				Native_SCTournamentData_SetId(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetId(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetId")]
		private static extern void Native_SCTournamentData_SetId(SCTournamentData Handle, int Id);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetId")]
		private static extern int Native_SCTournamentData_GetId(SCTournamentData Handle);

		#endregion

		#region RoomId
		/// <summary>
		/// Same pass-through pattern as Id: the int goes to native code unchanged, with no range
		/// check here.
		/// </summary>
		public int RoomId {
			set
			{
				Native_SCTournamentData_SetRoomId(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRoomId(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRoomId")]
		private static extern void Native_SCTournamentData_SetRoomId(SCTournamentData Handle, int RoomId);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRoomId")]
		private static extern int Native_SCTournamentData_GetRoomId(SCTournamentData Handle);

		#endregion

		#region LeagueId
		public int LeagueId {
			set
			{
				Native_SCTournamentData_SetLeagueId(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetLeagueId(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetLeagueId")]
		private static extern void Native_SCTournamentData_SetLeagueId(SCTournamentData Handle, int LeagueId);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetLeagueId")]
		private static extern int Native_SCTournamentData_GetLeagueId(SCTournamentData Handle);

		#endregion

		#region BoardId
		public int BoardId {
			set
			{
				Native_SCTournamentData_SetBoardId(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetBoardId(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetBoardId")]
		private static extern void Native_SCTournamentData_SetBoardId(SCTournamentData Handle, int BoardId);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetBoardId")]
		private static extern int Native_SCTournamentData_GetBoardId(SCTournamentData Handle);

		#endregion

		#region Name
		/// <summary>
		/// Writes pass through Utils.NotNullString before ANSI marshaling, and reads copy the
		/// native pointer with PtrToStringAnsi, so the getter returns null on a zero pointer.
		/// </summary>
		public string Name {
			set
			{
				Native_SCTournamentData_SetName(this, Utils.NotNullString(value));
			}
			get
			{
				return Marshal.PtrToStringAnsi(Native_SCTournamentData_GetName(this));
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetName")]
		private static extern void Native_SCTournamentData_SetName(SCTournamentData Handle, [MarshalAs(UnmanagedType.LPStr)] string Name);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetName")]
		private static extern IntPtr Native_SCTournamentData_GetName(SCTournamentData Handle);

		#endregion

		#region StartTime

		/// <summary>
		/// Times and spans in this class are 64-bit integers passed to and from native code as they
		/// are, with no unit conversion on the managed side.
		/// </summary>
		public long StartTime {
			set
			{
				Native_SCTournamentData_SetStartTime(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetStartTime(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetStartTime")]
		private static extern void Native_SCTournamentData_SetStartTime(SCTournamentData Handle, long StartTime);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetStartTime")]
		private static extern long Native_SCTournamentData_GetStartTime(SCTournamentData Handle);

		#endregion

		#region EndTime

		/// <summary>
		/// Set independently of StartTime, and nothing here checks that EndTime comes after it.
		/// </summary>
		public long EndTime {
			set
			{
				Native_SCTournamentData_SetEndTime(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetEndTime(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetEndTime")]
		private static extern void Native_SCTournamentData_SetEndTime(SCTournamentData Handle, long EndTime);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetEndTime")]
		private static extern long Native_SCTournamentData_GetEndTime(SCTournamentData Handle);

		#endregion

		#region RoomStartTime

		public long RoomStartTime {
			set
			{
				Native_SCTournamentData_SetRoomStartTime(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRoomStartTime(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRoomStartTime")]
		private static extern void Native_SCTournamentData_SetRoomStartTime(SCTournamentData Handle, long RoomStartTime);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRoomStartTime")]
		private static extern long Native_SCTournamentData_GetRoomStartTime(SCTournamentData Handle);

		#endregion

		#region RoomEndTime

		public long RoomEndTime {
			set
			{
				Native_SCTournamentData_SetRoomEndTime(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRoomEndTime(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRoomEndTime")]
		private static extern void Native_SCTournamentData_SetRoomEndTime(SCTournamentData Handle, long RoomEndTime);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRoomEndTime")]
		private static extern long Native_SCTournamentData_GetRoomEndTime(SCTournamentData Handle);

		#endregion

		#region RoomTimeSpan

		/// <summary>
		/// Stored separately from RoomStartTime and RoomEndTime, and nothing here derives this
		/// value from the other two or checks it against them.
		/// </summary>
		public long RoomTimeSpan {
			set
			{
				Native_SCTournamentData_SetRoomTimeSpan(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRoomTimeSpan(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRoomTimeSpan")]
		private static extern void Native_SCTournamentData_SetRoomTimeSpan(SCTournamentData Handle, long RoomTimeSpan);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRoomTimeSpan")]
		private static extern long Native_SCTournamentData_GetRoomTimeSpan(SCTournamentData Handle);

		#endregion

		#region RoomSize

		/// <summary>
		/// No range check is applied here, so zero or negative sizes go to native code as given.
		/// </summary>
		public int RoomSize {
			set
			{
				Native_SCTournamentData_SetRoomSize(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRoomSize(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRoomSize")]
		private static extern void Native_SCTournamentData_SetRoomSize(SCTournamentData Handle, int RoomSize);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRoomSize")]
		private static extern int Native_SCTournamentData_GetRoomSize(SCTournamentData Handle);

		#endregion

		#region TimeBuffer

		/// <summary>
		/// Unlike the long time fields, this value is a 32-bit int on both sides of the call.
		/// </summary>
		public int TimeBuffer {
			set
			{
				Native_SCTournamentData_SetTimeBuffer(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetTimeBuffer(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetTimeBuffer")]
		private static extern void Native_SCTournamentData_SetTimeBuffer(SCTournamentData Handle, int TimeBuffer);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetTimeBuffer")]
		private static extern int Native_SCTournamentData_GetTimeBuffer(SCTournamentData Handle);

		#endregion

		#region RewardExpirationDate

		/// <summary>
		/// Held as a long like the other time values, with no conversion to DateTime here.
		/// </summary>
		public long RewardExpirationDate {
			set
			{
				Native_SCTournamentData_SetRewardExpirationDate(this, value);
			}
			get
			{
				return Native_SCTournamentData_GetRewardExpirationDate(this);
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetRewardExpirationDate")]
		private static extern void Native_SCTournamentData_SetRewardExpirationDate(SCTournamentData Handle, long RewardExpirationDate);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetRewardExpirationDate")]
		private static extern long Native_SCTournamentData_GetRewardExpirationDate(SCTournamentData Handle);

		#endregion
		#region ResourceId
		/// <summary>
		/// Uses the same null-guarded ANSI write and pointer-copy read as Name.
		/// </summary>
		public string ResourceId {
			set
			{
				Native_SCTournamentData_SetResourceId(this, Utils.NotNullString(value));
			}
			get
			{
				return Marshal.PtrToStringAnsi(Native_SCTournamentData_GetResourceId(this));
			}
		}

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_SetResourceId")]
		private static extern void Native_SCTournamentData_SetResourceId(SCTournamentData Handle, [MarshalAs(UnmanagedType.LPStr)] string ResourceId);

		[DllImport("SocialSDKWrapper", EntryPoint = "Native_SCTournamentData_GetResourceId")]
		private static extern IntPtr Native_SCTournamentData_GetResourceId(SCTournamentData Handle);

		#endregion
	}
}
