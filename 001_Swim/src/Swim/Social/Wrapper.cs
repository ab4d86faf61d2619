/*
 * Managed wrappers over data objects that live in the native SocialSDKWrapper library, used to
 * build requests and read results for packages, players, network ids, string lists, messages and
 * score queries. Every class derives from BaseData, and a wrapper is built either around a raw
 * IntPtr returned by a native create or copy call, or through its parameterless constructor. The
 * static Construct and ConstructArray methods allocate the native object first and then wrap the
 * returned pointer. Properties forward each get and set to a native accessor, passing the wrapper
 * itself as the handle argument. String getters copy native ANSI text into managed strings, and
 * string setters pass values through Utils.NotNullString before marshaling them as LPStr.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;
using UnityEngine;

namespace Swim.Social
{
	/// <summary>
	/// Wraps a native package record that pairs an account id with a text payload, which
	/// GetPackageAsObject reads back as serialized data.
	/// </summary>
	public class SCPackageData : BaseData
	{
		/// <summary>
		/// Entry points resolved from SocialSDKWrapper; each accessor takes the wrapper object
		/// where the native side expects the record handle.
		/// </summary>
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUPackage();
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUPackageArray(int ArraySize);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPackageData_SetAccountId(SCPackageData Handle, uint AccountId);
		[DllImport("SocialSDKWrapper")] private static extern uint Native_SCPackageData_GetAccountId(SCPackageData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPackageData_SetPackage(SCPackageData Handle, [MarshalAs(UnmanagedType.LPStr)] string Package);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCPackageData_GetPackage(SCPackageData Handle);

		/// <summary>
		/// Adopts a pointer already produced by native code, such as the ones returned by the
		/// create calls below.
		/// </summary>
		public SCPackageData( IntPtr RawHandle ) : base(RawHandle) { }
		public SCPackageData() { }
		
		/// <summary>
		/// Allocates a fresh native package record through Native_CreateSCUPackage and wraps the
		/// returned pointer.
		/// </summary>
		public static SCPackageData Construct()
		{
			return new SCPackageData(Native_CreateSCUPackage());
		}

		/// <summary>
		/// Asks native code for a block of ArraySize package records and wraps that pointer in a
		/// DataArray typed to this record.
		/// </summary>
		public static DataArray<SCPackageData> ConstructArray(int ArraySize)
		{
			return new DataArray<SCPackageData>(Native_CreateSCUPackageArray(ArraySize));
		}

		/// <summary>
		/// Reads Package from native memory and hands the text to Utils.DeserializeData to build a
		/// T. T must be a reference type, and the result for empty or malformed text is decided by
		/// that utility.
		/// </summary>
		public T GetPackageAsObject<T>() where T : class
		{
			string JSON = Package;
			return Utils.DeserializeData<T>( Package );
		}

		public uint AccountId
		{
			get { return Native_SCPackageData_GetAccountId(this); }
			set { Native_SCPackageData_SetAccountId (this, value); }
		}

		public string Package
		{
			// PtrToStringAnsi copies the text into a new managed string, so later changes to the
			// native record do not alter the returned value. A zero pointer yields null.
			get { return Marshal.PtrToStringAnsi(Native_SCPackageData_GetPackage(this)); }
			// The value goes through Utils.NotNullString, then is marshaled as a null-terminated
			// ANSI string.
			set { Native_SCPackageData_SetPackage (this, Utils.NotNullString(value)); }
		}
	}

	/// <summary>
	/// Wraps a native map of players keyed by account id and exposes only a lookup.
	/// </summary>
	public class SCPlayerDataMap : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCUPlayerDataMap_GetCopyWithID(SCPlayerDataMap Players, int AccountID);
		
		public SCPlayerDataMap( IntPtr RawHandle ) : base(RawHandle) {}
		public SCPlayerDataMap() { }

		/// <summary>
		/// Looks up AccountID in the native map and wraps whatever pointer the native copy call
		/// returns in a new SCPlayerData. The id is an int here, while SCPlayerData.AccountId is a
		/// uint.
		/// </summary>
		public SCPlayerData SearchForAccountId(int AccountID)
		{		
			return new SCPlayerData(Native_SCUPlayerDataMap_GetCopyWithID(this, AccountID));
		}
	}

	/// <summary>
	/// Wraps one native player record holding an account id, display name, free-form custom data, a
	/// presence flag, state text and a set of network entries.
	/// </summary>
	public class SCPlayerData : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUPlayerkData();
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_GetNetworksMap(SCPlayerData Handle);
		

		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPlayerData_SetAccountId(SCPlayerData Handle, uint AccountId);
		[DllImport("SocialSDKWrapper")] private static extern uint Native_SCPlayerData_GetAccountId(SCPlayerData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPlayerData_SetPlayerName(SCPlayerData Handle, [MarshalAs(UnmanagedType.LPStr)] string PlayerName);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCPlayerData_GetPlayerName(SCPlayerData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPlayerData_SetCustomData(SCPlayerData Handle, [MarshalAs(UnmanagedType.LPStr)] string CustomData);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCPlayerData_GetCustomData(SCPlayerData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPlayerData_SetIsPresent(SCPlayerData Handle, bool IsPresent);
		[DllImport("SocialSDKWrapper")] private static extern bool Native_SCPlayerData_GetIsPresent(SCPlayerData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCPlayerData_SetState(SCPlayerData Handle, [MarshalAs(UnmanagedType.LPStr)] string State);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCPlayerData_GetState(SCPlayerData Handle);
		
		public SCPlayerData( IntPtr RawHandle ) : base(RawHandle) {}
		public SCPlayerData() { }

		public static SCPlayerData Construct()
		{
			return new SCPlayerData(Native_CreateSCUPlayerkData());
		}

		/// <summary>
		/// Wraps the pointer from Native_GetNetworksMap in a DataArray of SCNetworkData, so a
		/// player's networks are read through the same wrapper type that
		/// SCNetworkData.ConstructArray produces.
		/// </summary>
		public DataArray<SCNetworkData> GetNetworksMapCopy()
		{
			return new DataArray<SCNetworkData> (Native_GetNetworksMap (this));
		}

		public uint AccountId
		{
			get { return Native_SCPlayerData_GetAccountId(this); }
			set { Native_SCPlayerData_SetAccountId (this, value); }
		}

		public string PlayerName
		{
			get { return Marshal.PtrToStringAnsi(Native_SCPlayerData_GetPlayerName(this)); }
			set { Native_SCPlayerData_SetPlayerName (this, Utils.NotNullString(value)); }
		}

		public string CustomData
		{
			get { return Marshal.PtrToStringAnsi(Native_SCPlayerData_GetCustomData(this)); }
			set { Native_SCPlayerData_SetCustomData (this, Utils.NotNullString(value)); }
		}

		/// <summary>
		/// bool crosses the boundary under the default P/Invoke rules for bool, which marshal it as
		/// a four-byte value on the native side.
		/// </summary>
		public bool IsPresent
		{
			get { return Native_SCPlayerData_GetIsPresent(this); }
			set { Native_SCPlayerData_SetIsPresent (this, value); }
		}

		public string State
		{
			get { return Marshal.PtrToStringAnsi(Native_SCPlayerData_GetState(this)); }
			set { Native_SCPlayerData_SetState (this, Utils.NotNullString(value)); }
		}
	}

	/// <summary>
	/// Wraps a native record describing one network link: a byte type code and a text id.
	/// </summary>
	public class SCNetworkData : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUNetworkData();
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUNetworkDataArray( int ArraySize );
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCNetworkData_SetNetworkType(SCNetworkData Handle, byte NetworkType);
		[DllImport("SocialSDKWrapper")] private static extern byte Native_SCNetworkData_GetNetworkType(SCNetworkData Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCNetworkData_SetNetworkId(SCNetworkData Handle, [MarshalAs(UnmanagedType.LPStr)] string NetworkId);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCNetworkData_GetNetworkId(SCNetworkData Handle);
		
		public SCNetworkData( IntPtr RawHandle ) : base(RawHandle) { }
		public SCNetworkData() { }

		public static SCNetworkData Construct()
		{
			return new SCNetworkData(Native_CreateSCUNetworkData());
		}

		public static DataArray<SCNetworkData> ConstructArray( int ArraySize )
		{
			return new DataArray<SCNetworkData>( Native_CreateSCUNetworkDataArray(ArraySize) );
		}

		public byte NetworkType
		{
			get { return Native_SCNetworkData_GetNetworkType(this); }
			set { Native_SCNetworkData_SetNetworkType (this, value); }
		}

		public string NetworkId
		{
			get { return Marshal.PtrToStringAnsi(Native_SCNetworkData_GetNetworkId(this)); }
			set { Native_SCNetworkData_SetNetworkId (this, Utils.NotNullString(value)); }
		}
	}



	/// <summary>
	/// Read-only view over a native list of strings. Its constructor is internal, so outside this
	/// assembly the only public way to get an instance is GetTestStringArray.
	/// </summary>
	public class SCStringArray : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern int Native_GetStringArraySize(SCStringArray ArrayHandle);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_GetStringFromArray(SCStringArray ArrayHandle, int Index);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateTestStringArray();
    
		
    
		internal SCStringArray( IntPtr RawHandle ) : base(RawHandle) { }
    
		/// <summary>
		/// Copies every native string into a managed array by first asking for the count, then
		/// reading indexes 0 up to count minus one. For a count of 3 it fills slots 0, 1 and 2. A
		/// count of zero or below returns null rather than an empty array, so callers must check
		/// for null.
		/// </summary>
		public string[] GetStrings()
		{
			string[] StringArray = null;
      
			int ReadStringCount = Native_GetStringArraySize( this );
			
			if( ReadStringCount > 0 )
			{
				StringArray = new string[Native_GetStringArraySize( this )];
        
				for( int i = 0; i < ReadStringCount; ++i )
				{
					// Each element is copied with PtrToStringAnsi, so a zero pointer at an index
					// leaves null in that slot.
					string iStr = Marshal.PtrToStringAnsi( Native_GetStringFromArray( this, i ) );
					StringArray[i] = iStr;
				}
			}
      
			return StringArray;
		}
    
		public static SCStringArray GetTestStringArray()
		{
			return new SCStringArray(Native_CreateTestStringArray());
		}
	}
	/// <summary>
	/// Wraps a native message record with an id, sender account, title, body, timestamp and
	/// durability flag. It also has helpers that build a native message array.
	/// </summary>
	public class SCMessage : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUMessageDataArray();
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUMessageDataArray_AddMessage(BaseDataArray InArray, [MarshalAs(UnmanagedType.LPStr)] string Topic, [MarshalAs(UnmanagedType.LPStr)] string Body, bool IsDurable);
		
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetId(SCMessage Handle, [MarshalAs(UnmanagedType.LPStr)] string Id);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCMessage_GetId(SCMessage Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetAccountId(SCMessage Handle, uint AccountId);
		[DllImport("SocialSDKWrapper")] private static extern uint Native_SCMessage_GetAccountId(SCMessage Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetTitle(SCMessage Handle, [MarshalAs(UnmanagedType.LPStr)] string Title);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCMessage_GetTitle(SCMessage Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetBody(SCMessage Handle, [MarshalAs(UnmanagedType.LPStr)] string Body);
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_SCMessage_GetBody(SCMessage Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetTimeStamp(SCMessage Handle, ulong TimeStamp);
		[DllImport("SocialSDKWrapper")] private static extern ulong Native_SCMessage_GetTimeStamp(SCMessage Handle);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCMessage_SetIsDurable(SCMessage Handle, bool IsDurable);
		[DllImport("SocialSDKWrapper")] private static extern bool Native_SCMessage_GetIsDurable(SCMessage Handle);	
	
		public SCMessage( IntPtr RawHandle ) : base(RawHandle) { }
		public SCMessage() { }

		/// <summary>
		/// Creates a native message array without a size argument. Entries are then appended one at
		/// a time through AddMessageToArray.
		/// </summary>
		public static DataArray<SCMessage> ConstructArray()
		{
			return new DataArray<SCMessage>( Native_CreateSCUMessageDataArray() );
		}

		/// <summary>
		/// Appends one message built from Topic, Body and IsDurable to the native array. The
		/// DataArray is passed where the native signature expects a BaseDataArray. Topic and Body
		/// are marshaled as given, without the NotNullString pass that the property setters use.
		/// </summary>
		public static void AddMessageToArray( DataArray<SCMessage> InArray, string Topic, string Body, bool IsDurable )
		{
			Native_SCUMessageDataArray_AddMessage( InArray, Topic, Body, IsDurable );
		}
		
		public string Id
		{
			get { return Marshal.PtrToStringAnsi(Native_SCMessage_GetId(this)); }
			set { Native_SCMessage_SetId (this, Utils.NotNullString(value)); }
		}
		public uint AccountId
		{
			get { return Native_SCMessage_GetAccountId(this); }
			set { Native_SCMessage_SetAccountId (this, value); }
		}
		public string Title
		{
			get { return Marshal.PtrToStringAnsi(Native_SCMessage_GetTitle(this)); }
			set { Native_SCMessage_SetTitle (this, Utils.NotNullString(value)); }
		}
		public string Body
		{
			get { return Marshal.PtrToStringAnsi(Native_SCMessage_GetBody(this)); }
			set { Native_SCMessage_SetBody (this, Utils.NotNullString(value)); }
		}
		/// <summary>
		/// Passed straight through as a 64-bit unsigned number; no DateTime conversion happens
		/// here.
		/// </summary>
		public ulong TimeStamp
		{
			get { return Native_SCMessage_GetTimeStamp(this); }
			set { Native_SCMessage_SetTimeStamp (this, value); }
		}
		public bool IsDurable
		{
			get { return Native_SCMessage_GetIsDurable(this); }
			set { Native_SCMessage_SetIsDurable (this, value); }
		}
	}
	
	/// <summary>
	/// Collects score queries in one native collection. Create it with Construct, then call the
	/// Request methods, each of which appends one query tagged with the caller's id byte.
	/// </summary>
	public class GetScoresAskDataCollection : BaseData
	{
		[DllImport("SocialSDKWrapper")] private static extern IntPtr Native_CreateSCUGetScoresAskDataCollection();
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUGetScoresAskDataCollection_AddRange(GetScoresAskDataCollection InObject, byte id, [MarshalAs(UnmanagedType.LPStr)] string From, [MarshalAs(UnmanagedType.LPStr)] string Count, int[] Boards, int BoardsCount);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUGetScoresAskDataCollection_AddPlayer(GetScoresAskDataCollection InObject, byte id, int[] Boards, int BoardsCount);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUGetScoresAskDataCollection_AddPosition(GetScoresAskDataCollection InObject, byte id, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] Positions, int PositionsCount, int[] Boards, int BoardsCount);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUGetScoresAskDataCollection_AddFriend(GetScoresAskDataCollection InObject, byte id, int[] Boards, int BoardsCount);
		[DllImport("SocialSDKWrapper")] private static extern void Native_SCUGetScoresAskDataCollection_AddScoresRange(GetScoresAskDataCollection InObject, byte id, int From, int To, int Count, int[] Boards, int BoardsCount);
	
		public GetScoresAskDataCollection( IntPtr RawHandle ) : base(RawHandle) { }
		public GetScoresAskDataCollection() { }

		public static GetScoresAskDataCollection Construct()
		{
			return new GetScoresAskDataCollection( Native_CreateSCUGetScoresAskDataCollection () );
		}

		/// <summary>
		/// Every Request method handles Boards the same way. A null array is passed as null with a
		/// count of 0; otherwise the array and its Length go to native code. For example, Boards =
		/// {1, 4} sends a count of 2. Here From and Count are strings, unlike RequestScoresRange,
		/// which takes integers.
		/// </summary>
		public void RequestRange(byte id, string From, string Count, int[] Boards = null)
		{
			Native_SCUGetScoresAskDataCollection_AddRange( this, id, From, Count, Boards, Boards == null ? 0 : Boards.Length );
		}
		public void RequestPlayer(byte id, int[] Boards = null)
		{
			Native_SCUGetScoresAskDataCollection_AddPlayer( this, id, Boards, Boards == null ? 0 : Boards.Length );
		}
		/// <summary>
		/// Positions is required. Its Length is read directly, so a null array throws
		/// NullReferenceException before any native call. Each entry is marshaled as an ANSI
		/// string.
		/// </summary>
		public void RequestPositions(byte id, string[] Positions, int[] Boards = null)
		{
			Native_SCUGetScoresAskDataCollection_AddPosition( this, id, Positions, Positions.Length, Boards, Boards == null ? 0 : Boards.Length );
		}
		public void RequestFriends(byte id, int[] Boards = null)
		{
			Native_SCUGetScoresAskDataCollection_AddFriend( this, id, Boards, Boards == null ? 0 : Boards.Length );
		}
		/// <summary>
		/// Appends an integer range query, passing From, To and Count unchanged. Nothing here
		/// checks how they relate, so any ordering rules are left to native code.
		/// </summary>
		public void RequestScoresRange(byte id, int From, int To, int Count, int[] Boards = null)
		{
			Native_SCUGetScoresAskDataCollection_AddScoresRange( this, id, From, To, Count, Boards, Boards == null ? 0 : Boards.Length );
		}
	}

}
