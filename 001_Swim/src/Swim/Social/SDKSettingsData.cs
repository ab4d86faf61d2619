/*
 * Wraps a native settings object from the SocialSDKWrapper library so managed code can read and
 * write its fields as ordinary C# properties. Construct asks the library for a new native object,
 * wraps the returned pointer, and then fills in three defaults through the property setters. Every
 * property getter and setter forwards to a matching pair of exported functions, passing this
 * wrapper as the handle, so no setting value is cached on the managed side. The one piece of
 * managed-only state is a flag that AdjustCertificatePath sets and that assigning ServerCAPath
 * clears.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
    /// <summary>
    /// Values live only in the native object behind the handle given to BaseData, so reading a
    /// property right after setting it returns whatever the native side stored, not a managed copy.
    /// </summary>
    public class SDKSettingsData : BaseData
    {
        /// <summary>
        /// Managed-only flag with no native counterpart: false after construction, set by
        /// AdjustCertificatePath, and cleared again whenever ServerCAPath is assigned.
        /// </summary>
        private bool WasPathAdjusted;

        /// <summary>
        /// Private, so instances come only from Construct, which supplies a freshly created native
        /// pointer.
        /// </summary>
        private SDKSettingsData( IntPtr RawHandle ) : base( RawHandle ) { }

        /// <summary>
        /// Returns the pointer to a newly allocated native settings object; Construct passes it
        /// straight to the constructor without checking it for zero.
        /// </summary>
        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_CreateSDKSettingsData();

        /// <summary>
        /// The object initializer runs after the constructor, so the handle is already set when the
        /// three setters call into the library. ServerCAPath becomes the relative path "ca.pem",
        /// GameVersion takes Unity's Application.version and UDID takes
        /// SystemInfo.deviceUniqueIdentifier; every other field keeps whatever the native
        /// allocation gave it.
        /// </summary>
        public static SDKSettingsData Construct()
        {
            return new SDKSettingsData( Native_CreateSDKSettingsData()) { ServerCAPath = "ca.pem", GameVersion = Application.version, UDID = SystemInfo.deviceUniqueIdentifier };
        }

        /// <summary>
        /// LPStr makes the runtime copy the managed string into a temporary null-terminated ANSI
        /// buffer that lives only for the call, so the native side must copy the text if it needs
        /// it afterwards.
        /// </summary>
        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetGameVersion( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string GameVersion );

        /// <summary>
        /// Returning IntPtr leaves ownership of the text with the native side; a string return type
        /// would make the marshaller try to free the native buffer after copying it.
        /// </summary>
        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetGameVersion( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetUDID( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string UDID );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetUDID( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetProvidedDeviceId( SDKSettingsData Handle, int ProvidedDeviceId );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetProvidedDeviceId( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetAppId( SDKSettingsData Handle, int AppId );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetAppId( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerAddress( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string ServerAddress );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetServerAddress( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerPort( SDKSettingsData Handle, int ServerPort );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetServerPort( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerCAPath( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string ServerCAPath );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetServerCAPath( SDKSettingsData Handle );

        /// <summary>
        /// bool uses default P/Invoke marshalling, a 4-byte Win32 BOOL, so the native export must
        /// take a 4-byte integer rather than a 1-byte C++ bool; the same holds for every bool
        /// parameter and return below.
        /// </summary>
        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerHeartBeatEnabled( SDKSettingsData Handle, bool ServerHeartBeatEnabled );

        [DllImport( "SocialSDKWrapper" )]
        private static extern bool Native_SDKSettingsData_GetServerHeartBeatEnabled( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerHeartBeatPeriod( SDKSettingsData Handle, float ServerHeartBeatPeriod );

        [DllImport( "SocialSDKWrapper" )]
        private static extern float Native_SDKSettingsData_GetServerHeartBeatPeriod( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerMaxMissedHeartBeats( SDKSettingsData Handle, int ServerMaxMissedHeartBeats );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetServerMaxMissedHeartBeats( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetServerMaxUnsentHeartBeats( SDKSettingsData Handle, int ServerMaxUnsentHeartBeats );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetServerMaxUnsentHeartBeats( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetConnectionTimeout( SDKSettingsData Handle, float ConnectionTimeout );

        [DllImport( "SocialSDKWrapper" )]
        private static extern float Native_SDKSettingsData_GetConnectionTimeout( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetSilentReconnectEnabled( SDKSettingsData Handle, bool SilentReconnectEnabled );

        [DllImport( "SocialSDKWrapper" )]
        private static extern bool Native_SDKSettingsData_GetSilentReconnectEnabled( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetQuickReconnectionsPeriod( SDKSettingsData Handle, float QuickReconnectionsPeriod );

        [DllImport( "SocialSDKWrapper" )]
        private static extern float Native_SDKSettingsData_GetQuickReconnectionsPeriod( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetQuickReconnectionsAmount( SDKSettingsData Handle, int QuickReconnectionsAmount );

        [DllImport( "SocialSDKWrapper" )]
        private static extern int Native_SDKSettingsData_GetQuickReconnectionsAmount( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetProvidedUserName( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string ProvidedUserName );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetProvidedUserName( SDKSettingsData Handle );

        /// <summary>
        /// Travels as one unsigned byte, so only values 0 to 255 fit; the property exposes the raw
        /// number with no enum mapping.
        /// </summary>
        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetNetworkTypeUsedForAutoCheckin( SDKSettingsData Handle, byte NetworkTypeUsedForAutoCheckin );

        [DllImport( "SocialSDKWrapper" )]
        private static extern byte Native_SDKSettingsData_GetNetworkTypeUsedForAutoCheckin( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetNetworkIdUsedForAutoCheckin( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string NetworkIdUsedForAutoCheckin );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetNetworkIdUsedForAutoCheckin( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetUseGlobalTimeLockOnFail( SDKSettingsData Handle, bool UseGlobalTimeLockOnFail );

        [DllImport( "SocialSDKWrapper" )]
        private static extern bool Native_SDKSettingsData_GetUseGlobalTimeLockOnFail( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetDefaultGlobalTimeLock( SDKSettingsData Handle, float DefaultGlobalTimeLock );

        [DllImport( "SocialSDKWrapper" )]
        private static extern float Native_SDKSettingsData_GetDefaultGlobalTimeLock( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetBlowFishKey( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string BlowFishKey );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetBlowFishKey( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetBlowFishPassword( SDKSettingsData Handle, [MarshalAs( UnmanagedType.LPStr )] string BlowFishPassword );

        [DllImport( "SocialSDKWrapper" )]
        private static extern IntPtr Native_SDKSettingsData_GetBlowFishPassword( SDKSettingsData Handle );

        [DllImport( "SocialSDKWrapper" )]
        private static extern void Native_SDKSettingsData_SetDebugMode( SDKSettingsData Handle, bool DebugMode );

        [DllImport( "SocialSDKWrapper" )]
        private static extern bool Native_SDKSettingsData_GetDebugMode( SDKSettingsData Handle );

        /// <summary>
        /// Only the first call after construction or after the latest ServerCAPath assignment
        /// changes anything; later calls find the flag already true and return without effect.
        /// </summary>
        public void AdjustCertificatePath()
        {
            if (!WasPathAdjusted)
            {
                WasPathAdjusted = true;
            }
        }

        public string GameVersion
        {
            // PtrToStringAnsi copies the native text into a new managed string, and gives null
            // when the native getter returns a zero pointer.
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetGameVersion(this)); }

            // The value is passed through Utils.NotNullString before marshalling, as every string
            // setter in this class does.
            set { Native_SDKSettingsData_SetGameVersion(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        public string UDID
        {
            // Both directions convert through the ANSI code page, so characters it cannot
            // represent may not survive a set followed by a get.
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetUDID(this)); }

            set { Native_SDKSettingsData_SetUDID(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        public int ProvidedDeviceId
        {
            // Integer properties pass values through unchanged; no range rule is enforced in
            // managed code.
            get { return Native_SDKSettingsData_GetProvidedDeviceId(this); }

            set { Native_SDKSettingsData_SetProvidedDeviceId(this, value); }
        }

        public int AppId
        {
            get { return Native_SDKSettingsData_GetAppId(this); }

            set { Native_SDKSettingsData_SetAppId(this, value); }
        }

        /// <summary>
        /// Stored separately from ServerPort; this property only forwards the text and does not
        /// parse or validate it.
        /// </summary>
        public string ServerAddress
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetServerAddress(this)); }

            set { Native_SDKSettingsData_SetServerAddress(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        /// <summary>
        /// Held as a 32-bit int although TCP ports range from 0 to 65535, and nothing here rejects
        /// values outside that range.
        /// </summary>
        public int ServerPort
        {
            get { return Native_SDKSettingsData_GetServerPort(this); }

            set { Native_SDKSettingsData_SetServerPort(this, value); }
        }

        public string ServerCAPath
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetServerCAPath(this)); }

            // Clears WasPathAdjusted after storing the new path, so any path set here, including
            // the "ca.pem" default from Construct, counts as not adjusted until
            // AdjustCertificatePath runs again.
            set { Native_SDKSettingsData_SetServerCAPath(this, Swim.Social.Internal.Utils.NotNullString(value)); WasPathAdjusted = false; }
        }

        public bool ServerHeartBeatEnabled
        {
            get { return Native_SDKSettingsData_GetServerHeartBeatEnabled(this); }

            set { Native_SDKSettingsData_SetServerHeartBeatEnabled(this, value); }
        }

        /// <summary>
        /// Floats cross as 32-bit values with no conversion, so the unit is whatever the native
        /// library uses for this period.
        /// </summary>
        public float ServerHeartBeatPeriod
        {
            get { return Native_SDKSettingsData_GetServerHeartBeatPeriod(this); }

            set { Native_SDKSettingsData_SetServerHeartBeatPeriod(this, value); }
        }

        /// <summary>
        /// Passed through as given; zero or negative counts reach the native side unchanged.
        /// </summary>
        public int ServerMaxMissedHeartBeats
        {
            get { return Native_SDKSettingsData_GetServerMaxMissedHeartBeats(this); }

            set { Native_SDKSettingsData_SetServerMaxMissedHeartBeats(this, value); }
        }

        public int ServerMaxUnsentHeartBeats
        {
            get { return Native_SDKSettingsData_GetServerMaxUnsentHeartBeats(this); }

            set { Native_SDKSettingsData_SetServerMaxUnsentHeartBeats(this, value); }
        }

        /// <summary>
        /// Same float pass-through as the heartbeat period; no managed check stops a zero or
        /// negative timeout.
        /// </summary>
        public float ConnectionTimeout
        {
            get { return Native_SDKSettingsData_GetConnectionTimeout(this); }

            set { Native_SDKSettingsData_SetConnectionTimeout(this, value); }
        }

        public bool SilentReconnectEnabled
        {
            get { return Native_SDKSettingsData_GetSilentReconnectEnabled(this); }

            set { Native_SDKSettingsData_SetSilentReconnectEnabled(this, value); }
        }

        /// <summary>
        /// Paired with QuickReconnectionsAmount below; each is stored by its own native call, so
        /// setting one never changes the other.
        /// </summary>
        public float QuickReconnectionsPeriod
        {
            get { return Native_SDKSettingsData_GetQuickReconnectionsPeriod(this); }

            set { Native_SDKSettingsData_SetQuickReconnectionsPeriod(this, value); }
        }

        public int QuickReconnectionsAmount
        {
            get { return Native_SDKSettingsData_GetQuickReconnectionsAmount(this); }

            set { Native_SDKSettingsData_SetQuickReconnectionsAmount(this, value); }
        }

        /// <summary>
        /// The getter copies whatever text the native object holds for the name, which may differ
        /// from what was set if the ANSI conversion altered it.
        /// </summary>
        public string ProvidedUserName
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetProvidedUserName(this)); }

            set { Native_SDKSettingsData_SetProvidedUserName(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        public byte NetworkTypeUsedForAutoCheckin
        {
            get { return Native_SDKSettingsData_GetNetworkTypeUsedForAutoCheckin(this); }

            set { Native_SDKSettingsData_SetNetworkTypeUsedForAutoCheckin(this, value); }
        }

        /// <summary>
        /// Set independently of NetworkTypeUsedForAutoCheckin; neither setter checks that the two
        /// values agree.
        /// </summary>
        public string NetworkIdUsedForAutoCheckin
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetNetworkIdUsedForAutoCheckin(this)); }

            set { Native_SDKSettingsData_SetNetworkIdUsedForAutoCheckin(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        /// <summary>
        /// Paired with DefaultGlobalTimeLock below; each value is written by a separate export, so
        /// the order of assignment between them does not matter here.
        /// </summary>
        public bool UseGlobalTimeLockOnFail
        {
            get { return Native_SDKSettingsData_GetUseGlobalTimeLockOnFail(this); }

            set { Native_SDKSettingsData_SetUseGlobalTimeLockOnFail(this, value); }
        }

        public float DefaultGlobalTimeLock
        {
            get { return Native_SDKSettingsData_GetDefaultGlobalTimeLock(this); }

            set { Native_SDKSettingsData_SetDefaultGlobalTimeLock(this, value); }
        }

        /// <summary>
        /// Read back through the same ANSI copy as the other strings, so the getter hands the
        /// stored key to any caller as a plain managed string.
        /// </summary>
        public string BlowFishKey
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetBlowFishKey(this)); }

            set { Native_SDKSettingsData_SetBlowFishKey(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        /// <summary>
        /// Like the key, the text is copied into a temporary ANSI buffer for the setter call and
        /// copied out again by the getter.
        /// </summary>
        public string BlowFishPassword
        {
            get { return Marshal.PtrToStringAnsi(Native_SDKSettingsData_GetBlowFishPassword(this)); }

            set { Native_SDKSettingsData_SetBlowFishPassword(this, Swim.Social.Internal.Utils.NotNullString(value)); }
        }

        /// <summary>
        /// Relies on the 4-byte BOOL marshalling of the matching exports, as the other bool
        /// properties do.
        /// </summary>
        public bool DebugMode
        {
            get { return Native_SDKSettingsData_GetDebugMode(this); }

            set { Native_SDKSettingsData_SetDebugMode(this, value); }
        }
    }
}
