using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Swim.Social
{
	/// <summary>
	/// Entry point of the SDK: settings, setup and start, the connection and its events, check-in,
	/// the native Tick (from a frame, through SocialSDKTicker), critical errors, log lines, the clock,
	/// ids, and the asks the game cannot build itself (IAP verification and consumption, Redis
	/// commands). It owns the pending asks, so the static native callbacks can find the ask that a
	/// reply belongs to through SocialSDK.Instance.Asks.
	/// </summary>
	public class SocialSDK
	{
		private static SocialSDK instance = null;

		/// <summary>
		/// Created on first use, so a callback never finds it missing.
		/// </summary>
		public static SocialSDK Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SocialSDK();
				}
				return instance;
			}
		}

		/// <summary>
		/// Every ask is registered here before its native request is made, and removed again by
		/// the callback that answers it.
		/// </summary>
		internal AskManager Asks { get; private set; }

		private SocialSDK()
		{
			Asks = new AskManager();
		}

		// The native side keeps these for as long as the SDK runs, so they are held here for good.
		private static readonly NativeCoreFunctions.ConnectionStateChangedDelegate s_OnConnectionStateChanged = Callback_OnConnectionStateChanged;
		private static readonly NativeCoreFunctions.SocialEventDelegate s_OnSocialEvent = Callback_OnSocialEvent;
		private static readonly NativeCoreFunctions.ErrorVersionTooOldDelegate s_OnVersionTooOld = Callback_OnVersionTooOld;
		private static readonly NativeCoreFunctions.ErrorMaintenanceModeDelegate s_OnMaintenanceMode = Callback_OnMaintenanceMode;
		private static readonly NativeCoreFunctions.ErrorCheckInFromAnotherDeviceDelegate s_OnCheckInFromAnotherDevice = Callback_OnCheckInFromAnotherDevice;
		private static readonly NativeCoreFunctions.ErrorPlayerBanned s_OnPlayerBanned = Callback_OnPlayerBanned;
		private static readonly NativeLogFunctions.LogDelegate s_OnLog = Callback_OnLog;
		private static readonly NativeFriendsFunctions.OnFriendBecameOnlineCompleteDelegate s_OnFriendOnline = Callback_OnFriendBecameOnline;
		private static readonly NativeFriendsFunctions.OnFriendBecameOfflineCompleteDelegate s_OnFriendOffline = Callback_OnFriendBecameOffline;
		private static readonly NativeFriendsFunctions.OnFriendStateModifiedCompleteDelegate s_OnFriendState = Callback_OnFriendStateModified;
		private static readonly NativeMessageFunctions.OnGetMessagesListenerCompleteDelegate s_OnMessage = Callback_OnMessageReceived;

		private SocialSDKTicker ticker;

		/// <summary>The settings given to Setup (or ChangeSettings).</summary>
		public SDKSettingsData Settings { get; private set; }

		/// <summary>Raised on every connection state change, with the server's line and code.</summary>
		public event Action<EConnectionState, string, int> ConnectionStateChanged;
		/// <summary>Raised for each social event the server sends.</summary>
		public event Action<int> SocialEventReceived;
		/// <summary>Critical errors: the game version is too old (with the version required).</summary>
		public event Action<string> VersionTooOld;
		/// <summary>Critical errors: the server is in maintenance (message, end time, server time).</summary>
		public event Action<string, long, long> MaintenanceMode;
		/// <summary>Critical errors: the account checked in from another device (its device id).</summary>
		public event Action<int> CheckInFromAnotherDevice;
		/// <summary>Critical errors: the account is banned (reason name, text, other, account id).</summary>
		public event Action<string, string, string, int> PlayerBanned;
		/// <summary>Each log line of the native side.</summary>
		public event Action<string> LogReceived;
		/// <summary>Listeners: a friend (account id) came online, went offline, or changed its state.</summary>
		public event Action<int> FriendBecameOnline;
		public event Action<int> FriendBecameOffline;
		public event Action<int, string> FriendStateModified;
		/// <summary>Listeners: a message sent to the checked-in player; the handler owns it.</summary>
		public event Action<SCMessage> MessageReceived;

		/// <summary>The last social event the server sent (0: none yet).</summary>
		public int LastSocialEvent { get; private set; }

		public int AppID { get { return Settings == null ? 0 : Settings.AppId; } }
		public int AccountID { get { return NativeCoreFunctions.GetAccountId(); } }
		public int DeviceID { get { return NativeCoreFunctions.GetDeviceId(); } }
		public string UserName { get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetUserName()); } }
		public string CountryCode { get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetCountryCode()); } }
		public string LanguageCode { get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetLanguageCode()); } }
		public string SDKVersion { get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetSDKVersion()); } }

		public bool IsSetup { get { return NativeCoreFunctions.IsSDKSetup(); } }
		public EConnectionState ConnectionState { get { return (EConnectionState)NativeCoreFunctions.GetCurrentConnectionState(); } }
		public bool HasCriticalError { get { return NativeCoreFunctions.GetHasCriticalError(); } }
		/// <summary>The critical error's code; read it only when HasCriticalError is true.</summary>
		public int CurrentCriticalError { get { return NativeCoreFunctions.GetCurrentCriticalError(); } }
		public float TimeToNextReconnect { get { return NativeCoreFunctions.GetTimeToNextReconnect(); } }
		public float CurrentConnectingTime { get { return NativeCoreFunctions.GetCurrentConnectingTime(); } }
		public float GlobalTimeLockLeft { get { return NativeCoreFunctions.GetGlobalTimeLockLeft(); } }
		public int QuickReconnectionsLeft { get { return NativeCoreFunctions.GetQuickReconnectionsLeft(); } }

		/// <summary>
		/// Sets the SDK up with the settings asset's values over the defaults of
		/// SDKSettingsData.Construct, and forwards native log lines of logLevel and above.
		/// </summary>
		public void Setup(ConfigurableSDKSettings ConfigurableSettings, int LogLevel = 0)
		{
			SDKSettingsData Data = SDKSettingsData.Construct();
			if (ConfigurableSettings != null)
			{
				ConfigurableSettings.FillSDKSettingsData(Data);
			}
			Setup(Data, LogLevel);
		}

		public void Setup(SDKSettingsData Data, int LogLevel = 0)
		{
			Settings = Data;
			NativeLogFunctions.SetLogDelegate(LogLevel, s_OnLog);
			NativeCoreFunctions.Setup(Data, s_OnConnectionStateChanged, s_OnSocialEvent);
			NativeCoreFunctions.SetCriticalErrorsDelegates(s_OnVersionTooOld, s_OnMaintenanceMode, s_OnCheckInFromAnotherDevice, s_OnPlayerBanned);
			RegisterListeners();
			if (ticker == null)
			{
				GameObject TickerObject = new GameObject("SocialSDK");
				UnityEngine.Object.DontDestroyOnLoad(TickerObject);
				ticker = TickerObject.AddComponent<SocialSDKTicker>();
			}
		}

		/// <summary>Applies new settings; a connection made as another device starts again.</summary>
		public bool ChangeSettings(SDKSettingsData Data)
		{
			bool Changed = NativeCoreFunctions.ChangeSDKSettings(Data);
			if (Changed)
			{
				Settings = Data;
			}
			return Changed;
		}

		public void ChangeLogLevel(int LogLevel)
		{
			NativeLogFunctions.ChangeLogLevel(LogLevel);
		}

		/// <summary>Connects; with auto check-in, the connection checks in by itself.</summary>
		public void Start(bool WithAutoCheckIn)
		{
			NativeCoreFunctions.Start(WithAutoCheckIn);
		}

		public void Stop()
		{
			NativeCoreFunctions.Stop();
		}

		public void ManuallyReconnect()
		{
			NativeCoreFunctions.ManuallyReconnect();
		}

		/// <summary>Unity's OnApplicationPause: the connection is dropped in the background and made again on resume.</summary>
		public void OnApplicationPause(bool Paused)
		{
			if (Paused)
			{
				NativeCoreFunctions.OnApplicationWillEnterBackground();
			}
			else
			{
				NativeCoreFunctions.OnApplicationResume();
			}
		}

		public void OnInternetConnectionLost()
		{
			NativeCoreFunctions.OnInternetConnectionLost();
		}

		/// <summary>Advances the native side by a frame and delivers its callbacks on this thread.</summary>
		public void Tick(float DeltaTime)
		{
			NativeCoreFunctions.Tick(DeltaTime);
		}

		/// <summary>Flushes the native log lines to LogReceived now.</summary>
		public void CheckLogs()
		{
			NativeLogFunctions.CheckLogs();
		}

		/// <summary>Forgets the session and every pending ask; Setup must run again.</summary>
		public void CleanUp()
		{
			NativeCoreFunctions.CleanUp();
			Asks = new AskManager();
			Settings = null;
		}

		/// <summary>Drops the answers not delivered yet, and the asks that waited for them.</summary>
		public void ClearPendingAsks()
		{
			NativeCoreFunctions.ClearPendingAsks();
			Asks = new AskManager();
		}

		/// <summary>Registers the friends' presence and the messages listeners (Setup does it once).</summary>
		public void RegisterListeners()
		{
			NativeFriendsFunctions.RegisterFriendBecameOnline(string.Empty, s_OnFriendOnline);
			NativeFriendsFunctions.RegisterFriendBecameOffline(string.Empty, s_OnFriendOffline);
			NativeFriendsFunctions.RegisterFriendStateModified(string.Empty, s_OnFriendState);
			NativeMessageFunctions.RegisterGetMessagesListener(string.Empty, s_OnMessage);
		}

		public void ClearListeners()
		{
			NativeCoreFunctions.ClearListeners();
		}

		public void ResetCriticalErrorState()
		{
			NativeCoreFunctions.ResetCriticalErrorState();
		}

		public void SetCacheRootDir(string RootDir)
		{
			NativeCoreFunctions.SetCacheRootDir(Utils.NotNullString(RootDir));
		}

		public void CheckIn(string WithUserName)
		{
			NativeCheckInFunctions.CheckIn(Utils.NotNullString(WithUserName));
		}

		public void CheckInWithNetwork(byte NetworkType, string NetworkId, string WithUserName)
		{
			NativeCheckInFunctions.CheckInWithNetwork(NetworkType, Utils.NotNullString(NetworkId), Utils.NotNullString(WithUserName));
		}

		public void SetupAutoCheckIn(byte NetworkType, string NetworkId)
		{
			NativeCheckInFunctions.SetupAutoCheckIn(NetworkType, Utils.NotNullString(NetworkId));
		}

		public void DisableAutoCheckIn()
		{
			NativeCheckInFunctions.DisableAutoCheckIn();
		}

		public void CheckOut()
		{
			NativeCheckInFunctions.CheckOut();
		}

		/// <summary>The network identities linked to the checked-in account.</summary>
		public DataArray<SCNetworkData> GetNetworks()
		{
			return new DataArray<SCNetworkData>(NativeCheckInFunctions.GetNetworks());
		}

		/// <summary>True once the server's clock is known (after connecting).</summary>
		public bool IsTimeActual()
		{
			return NativeTimeFunctions.IsTimeActual();
		}

		/// <summary>The server's clock, in seconds since 1970 (UTC).</summary>
		public ulong GetServerTime(bool EnsureTimeIsActual)
		{
			return NativeTimeFunctions.GetServerTime(EnsureTimeIsActual);
		}

		/// <summary>The device's clock, in seconds since 1970 (UTC).</summary>
		public ulong GetLocalTime()
		{
			return NativeTimeFunctions.GetLocalTime();
		}

		/// <summary>A new ask of type T, registered so its answer finds it; start it with StartExecution.</summary>
		public T CreateAsk<T>() where T : Ask, new()
		{
			return Asks.CreateAsk<T>();
		}

		/// <summary>Runs a Redis command (SET, GET, HSET, ...) on the server's store RedisID.</summary>
		public RedisCommandInvokeAsk RedisCommand(int RedisID, string Command, string Key, params string[] Arguments)
		{
			RedisCommandInvokeAsk Ask = Asks.AddAsk(new RedisCommandInvokeAsk(RedisID, Command, Key, Arguments ?? new string[0]));
			Ask.StartExecution();
			return Ask;
		}

		/// <summary>
		/// Starts the server's verification of a purchase's receipt. From Unity IAP's receipt
		/// {"Store", "TransactionID", "Payload"}, a Google Play payload {"json", "signature"} gives
		/// the store's purchase data as the receipt and its signature.
		/// </summary>
		public IAPVerificationAsk IAPVerification(PurchaseEventArgs Args, string TransactionID)
		{
			Product Purchased = Args.purchasedProduct;
			IAPVerificationAsk Ask = Asks.CreateAsk<IAPVerificationAsk>();
			Ask.ProductID = Purchased.definition.storeSpecificId;
			Ask.TransactionId = TransactionID;
			Ask.Quantity = 1;
			Ask.UserId = AccountID.ToString();
			if (Purchased.metadata != null)
			{
				Ask.Price = (double)Purchased.metadata.localizedPrice;
				Ask.Currency = Purchased.metadata.isoCurrencyCode;
			}
			Dictionary<string, object> Wrapper = MiniJson.JsonDecode(Purchased.receipt) as Dictionary<string, object>;
			object Store;
			object Payload;
			if (Wrapper != null && Wrapper.TryGetValue("Store", out Store) && Store is string)
			{
				Ask.AppStore = StoreOf((string)Store);
			}
			Dictionary<string, object> Details = null;
			if (Wrapper != null && Wrapper.TryGetValue("Payload", out Payload) && Payload is string)
			{
				Details = MiniJson.JsonDecode((string)Payload) as Dictionary<string, object>;
			}
			object Json;
			object Signature;
			if (Details != null && Details.TryGetValue("json", out Json) && Details.TryGetValue("signature", out Signature))
			{
				Ask.Receipt = Json as string;
				Ask.Signature = Signature as string;
			}
			else
			{
				Ask.Receipt = Wrapper != null && Wrapper.TryGetValue("Payload", out Payload) ? Payload as string : Purchased.receipt;
			}
			Ask.StartExecution();
			return Ask;
		}

		/// <summary>Marks a verified purchase's transaction as consumed on the server.</summary>
		public IAPConsumeAsk IAPConsume(EAppStore AppStore, string TransactionId)
		{
			IAPConsumeAsk Ask = Asks.CreateAsk<IAPConsumeAsk>();
			Ask.AppStore = AppStore;
			Ask.TransactionId = Utils.NotNullString(TransactionId);
			Ask.StartExecution();
			return Ask;
		}

		private static EAppStore StoreOf(string StoreName)
		{
			switch (StoreName)
			{
				case "GooglePlay": return EAppStore.GooglePlay;
				case "AppleAppStore": return EAppStore.AppleAppStore;
				case "AmazonAppStore": return EAppStore.AmazonAppStore;
				default: return EAppStore.Unknown;
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.ConnectionStateChangedDelegate))]
		private static void Callback_OnConnectionStateChanged(int ConnectionState, string Line, int Code)
		{
			Action<EConnectionState, string, int> Handler = Instance.ConnectionStateChanged;
			if (Handler != null)
			{
				Handler((EConnectionState)ConnectionState, Line, Code);
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.SocialEventDelegate))]
		private static void Callback_OnSocialEvent(int SocialEvent)
		{
			Instance.LastSocialEvent = SocialEvent;
			Action<int> Handler = Instance.SocialEventReceived;
			if (Handler != null)
			{
				Handler(SocialEvent);
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorVersionTooOldDelegate))]
		private static void Callback_OnVersionTooOld(string RequiredVersion)
		{
			Debug.LogError("SocialSDK: game version too old, required " + RequiredVersion);
			Action<string> Handler = Instance.VersionTooOld;
			if (Handler != null)
			{
				Handler(RequiredVersion);
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorMaintenanceModeDelegate))]
		private static void Callback_OnMaintenanceMode(string Value, long EndTime, long ActualTime)
		{
			Debug.LogWarning("SocialSDK: server in maintenance until " + EndTime + ": " + Value);
			Action<string, long, long> Handler = Instance.MaintenanceMode;
			if (Handler != null)
			{
				Handler(Value, EndTime, ActualTime);
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorCheckInFromAnotherDeviceDelegate))]
		private static void Callback_OnCheckInFromAnotherDevice(int DeviceID)
		{
			Debug.LogWarning("SocialSDK: the account checked in from device " + DeviceID);
			Action<int> Handler = Instance.CheckInFromAnotherDevice;
			if (Handler != null)
			{
				Handler(DeviceID);
			}
		}

		[MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorPlayerBanned))]
		private static void Callback_OnPlayerBanned(string ReasonName, string ReasonText, string ReasonOther, int AccountId)
		{
			Debug.LogError("SocialSDK: account " + AccountId + " banned: " + ReasonName + " " + ReasonText);
			Action<string, string, string, int> Handler = Instance.PlayerBanned;
			if (Handler != null)
			{
				Handler(ReasonName, ReasonText, ReasonOther, AccountId);
			}
		}

		[MonoPInvokeCallback(typeof(NativeLogFunctions.LogDelegate))]
		private static void Callback_OnLog(string Line)
		{
			Action<string> Handler = Instance.LogReceived;
			if (Handler != null)
			{
				Handler(Line);
			}
		}

		[MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendBecameOnlineCompleteDelegate))]
		private static void Callback_OnFriendBecameOnline(string Label, int AccountID, bool Succeded)
		{
			Action<int> Handler = Instance.FriendBecameOnline;
			if (Succeded && Handler != null)
			{
				Handler(AccountID);
			}
		}

		[MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendBecameOfflineCompleteDelegate))]
		private static void Callback_OnFriendBecameOffline(string Label, int AccountID, bool Succeded)
		{
			Action<int> Handler = Instance.FriendBecameOffline;
			if (Succeded && Handler != null)
			{
				Handler(AccountID);
			}
		}

		[MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendStateModifiedCompleteDelegate))]
		private static void Callback_OnFriendStateModified(string Label, int AccountID, string NewState, bool Succeded)
		{
			Action<int, string> Handler = Instance.FriendStateModified;
			if (Succeded && Handler != null)
			{
				Handler(AccountID, NewState);
			}
		}

		[MonoPInvokeCallback(typeof(NativeMessageFunctions.OnGetMessagesListenerCompleteDelegate))]
		private static void Callback_OnMessageReceived(string Label, IntPtr MessagePtr, bool Succeded)
		{
			// The message handle is the managed side's: wrapped first, released when no one takes it.
			SCMessage Message = new SCMessage(MessagePtr);
			Action<SCMessage> Handler = Instance.MessageReceived;
			if (Succeded && Handler != null)
			{
				Handler(Message);
			}
			else
			{
				Message.Dispose();
			}
		}
	}
}
