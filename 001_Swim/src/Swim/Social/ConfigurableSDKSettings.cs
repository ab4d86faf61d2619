/*
 * Holds the social SDK's connection, heartbeat, reconnection, time-lock, cipher and debug options
 * as a Unity asset made from the asset menu. FillSDKSettingsData copies them onto an
 * SDKSettingsData.
 */
using UnityEngine;

namespace Swim.Social
{
	[CreateAssetMenu(fileName = "Data", menuName = "VG/Social SDK Settings")]
	public class ConfigurableSDKSettings : ScriptableObject
	{
		public string GameVersion;
		public int AppId;
		public string ServerAddress;
		public int ServerPort;

		public bool ServerHeartBeatEnabled;
		public float ServerHeartBeatPeriod;
		public int ServerMaxMissedHeartBeats;
		public int ServerMaxUnsentHeartBeats;

		public float ConnectionTimeout;

		public bool SilentReconnectEnabled;
		public float QuickReconnectionsPeriod;
		public int QuickReconnectionsAmount;

		public bool UseGlobalTimeLockOnFail;
		public float DefaultGlobalTimeLock;

		public string BlowFishKey; 
		public string BlowFishPassword;
		
		public bool DebugMode;

		/// <summary>
		/// Copies every serialized field onto the same-named member of Data and overwrites what
		/// Data held. Nothing is read back or checked, so a value left at zero or empty in the
		/// asset reaches Data unchanged.
		/// </summary>
		public void FillSDKSettingsData(SDKSettingsData Data)
		{
			Data.GameVersion = GameVersion;
			Data.AppId = AppId;
			Data.ServerAddress = ServerAddress;
			Data.ServerPort = ServerPort;

			Data.ServerHeartBeatEnabled = ServerHeartBeatEnabled;
			Data.ServerHeartBeatPeriod = ServerHeartBeatPeriod;
			Data.ServerMaxMissedHeartBeats = ServerMaxMissedHeartBeats;
			Data.ServerMaxUnsentHeartBeats = ServerMaxUnsentHeartBeats;

			Data.ConnectionTimeout = ConnectionTimeout;
			
			Data.SilentReconnectEnabled = SilentReconnectEnabled;
			Data.QuickReconnectionsPeriod = QuickReconnectionsPeriod;
			Data.QuickReconnectionsAmount = QuickReconnectionsAmount;

			Data.UseGlobalTimeLockOnFail = UseGlobalTimeLockOnFail;
			Data.DefaultGlobalTimeLock = DefaultGlobalTimeLock;

			Data.BlowFishKey = BlowFishKey;
			Data.BlowFishPassword = BlowFishPassword;

			Data.DebugMode = DebugMode;
		}
	}


}
