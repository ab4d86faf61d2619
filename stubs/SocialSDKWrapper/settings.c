/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: the SDK
 * settings record (SDKSettingsData.cs) and its accessors. Every accessor tolerates a NULL handle. */
#include "session.h"

#include <stdlib.h>

static void settings_destroy(void *obj)
{
	sdk_settings *settings = (sdk_settings *)obj;
	free(settings->game_version);
	free(settings->udid);
	free(settings->server_address);
	free(settings->server_ca_path);
	free(settings->provided_user_name);
	free(settings->auto_checkin_network_id);
	free(settings->blowfish_key);
	free(settings->blowfish_password);
}

static void *settings_copy(const void *obj)
{
	const sdk_settings *from = (const sdk_settings *)obj;
	sdk_settings *to = (sdk_settings *)sdk_alloc(from->hdr.type, sizeof(sdk_settings));
	*to = *from;
	to->game_version = sdk_strdup(from->game_version);
	to->udid = sdk_strdup(from->udid);
	to->server_address = sdk_strdup(from->server_address);
	to->server_ca_path = sdk_strdup(from->server_ca_path);
	to->provided_user_name = sdk_strdup(from->provided_user_name);
	to->auto_checkin_network_id = sdk_strdup(from->auto_checkin_network_id);
	to->blowfish_key = sdk_strdup(from->blowfish_key);
	to->blowfish_password = sdk_strdup(from->blowfish_password);
	return to;
}

const sdk_type SDK_SETTINGS_TYPE = { "SDKSettingsData", settings_destroy, settings_copy };

static sdk_settings *as_settings(void *handle)
{
	return sdk_type_of(handle) == &SDK_SETTINGS_TYPE ? (sdk_settings *)handle : NULL;
}

/* A new record with empty strings; the other values start at zero until the managed side sets them. */
SDK_EXPORT void *Native_CreateSDKSettingsData(void)
{
	sdk_settings *settings = (sdk_settings *)sdk_alloc(&SDK_SETTINGS_TYPE, sizeof(sdk_settings));
	settings->game_version = sdk_strdup("");
	settings->udid = sdk_strdup("");
	settings->server_address = sdk_strdup("");
	settings->server_ca_path = sdk_strdup("");
	settings->provided_user_name = sdk_strdup("");
	settings->auto_checkin_network_id = sdk_strdup("");
	settings->blowfish_key = sdk_strdup("");
	settings->blowfish_password = sdk_strdup("");
	return settings;
}

SDK_EXPORT void Native_SDKSettingsData_SetGameVersion(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->game_version, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetGameVersion(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->game_version;
}

SDK_EXPORT void Native_SDKSettingsData_SetUDID(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->udid, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetUDID(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->udid;
}

SDK_EXPORT void Native_SDKSettingsData_SetProvidedDeviceId(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->provided_device_id = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetProvidedDeviceId(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->provided_device_id;
}

SDK_EXPORT void Native_SDKSettingsData_SetAppId(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->app_id = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetAppId(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->app_id;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerAddress(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->server_address, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetServerAddress(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->server_address;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerPort(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->server_port = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetServerPort(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->server_port;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerCAPath(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->server_ca_path, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetServerCAPath(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->server_ca_path;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerHeartBeatEnabled(void *handle, BOOL32 value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->heart_beat_enabled = value;
	}
}

SDK_EXPORT BOOL32 Native_SDKSettingsData_GetServerHeartBeatEnabled(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->heart_beat_enabled;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerHeartBeatPeriod(void *handle, float value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->heart_beat_period = value;
	}
}

SDK_EXPORT float Native_SDKSettingsData_GetServerHeartBeatPeriod(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->heart_beat_period;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerMaxMissedHeartBeats(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->max_missed_heart_beats = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetServerMaxMissedHeartBeats(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->max_missed_heart_beats;
}

SDK_EXPORT void Native_SDKSettingsData_SetServerMaxUnsentHeartBeats(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->max_unsent_heart_beats = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetServerMaxUnsentHeartBeats(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->max_unsent_heart_beats;
}

SDK_EXPORT void Native_SDKSettingsData_SetConnectionTimeout(void *handle, float value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->connection_timeout = value;
	}
}

SDK_EXPORT float Native_SDKSettingsData_GetConnectionTimeout(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->connection_timeout;
}

SDK_EXPORT void Native_SDKSettingsData_SetSilentReconnectEnabled(void *handle, BOOL32 value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->silent_reconnect_enabled = value;
	}
}

SDK_EXPORT BOOL32 Native_SDKSettingsData_GetSilentReconnectEnabled(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->silent_reconnect_enabled;
}

SDK_EXPORT void Native_SDKSettingsData_SetQuickReconnectionsPeriod(void *handle, float value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->quick_reconnections_period = value;
	}
}

SDK_EXPORT float Native_SDKSettingsData_GetQuickReconnectionsPeriod(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->quick_reconnections_period;
}

SDK_EXPORT void Native_SDKSettingsData_SetQuickReconnectionsAmount(void *handle, int32_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->quick_reconnections_amount = value;
	}
}

SDK_EXPORT int32_t Native_SDKSettingsData_GetQuickReconnectionsAmount(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->quick_reconnections_amount;
}

SDK_EXPORT void Native_SDKSettingsData_SetProvidedUserName(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->provided_user_name, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetProvidedUserName(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->provided_user_name;
}

SDK_EXPORT void Native_SDKSettingsData_SetNetworkTypeUsedForAutoCheckin(void *handle, uint8_t value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->auto_checkin_network_type = value;
	}
}

SDK_EXPORT uint8_t Native_SDKSettingsData_GetNetworkTypeUsedForAutoCheckin(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->auto_checkin_network_type;
}

SDK_EXPORT void Native_SDKSettingsData_SetNetworkIdUsedForAutoCheckin(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->auto_checkin_network_id, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetNetworkIdUsedForAutoCheckin(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->auto_checkin_network_id;
}

SDK_EXPORT void Native_SDKSettingsData_SetUseGlobalTimeLockOnFail(void *handle, BOOL32 value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->use_global_time_lock_on_fail = value;
	}
}

SDK_EXPORT BOOL32 Native_SDKSettingsData_GetUseGlobalTimeLockOnFail(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->use_global_time_lock_on_fail;
}

SDK_EXPORT void Native_SDKSettingsData_SetDefaultGlobalTimeLock(void *handle, float value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->default_global_time_lock = value;
	}
}

SDK_EXPORT float Native_SDKSettingsData_GetDefaultGlobalTimeLock(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->default_global_time_lock;
}

SDK_EXPORT void Native_SDKSettingsData_SetBlowFishKey(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->blowfish_key, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetBlowFishKey(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->blowfish_key;
}

SDK_EXPORT void Native_SDKSettingsData_SetBlowFishPassword(void *handle, const char *value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		sdk_set_string(&settings->blowfish_password, value);
	}
}

SDK_EXPORT const char *Native_SDKSettingsData_GetBlowFishPassword(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? NULL : settings->blowfish_password;
}

SDK_EXPORT void Native_SDKSettingsData_SetDebugMode(void *handle, BOOL32 value)
{
	sdk_settings *settings = as_settings(handle);
	if (settings != NULL)
	{
		settings->debug_mode = value;
	}
}

SDK_EXPORT BOOL32 Native_SDKSettingsData_GetDebugMode(void *handle)
{
	sdk_settings *settings = as_settings(handle);
	return settings == NULL ? 0 : settings->debug_mode;
}
