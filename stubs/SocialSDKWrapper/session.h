/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: the
 * client session that lifecycle.c (setup, connection, settings, logs, clock) and checkin.c (check-in, network
 * identities) share. Not used by the other areas. */
#ifndef SESSION_H
#define SESSION_H

#include "sdk.h"

/* The SDK settings (SDKSettingsData): a handle the managed side owns; Setup keeps a copy. */
typedef struct sdk_settings
{
	sdk_obj hdr;
	char *game_version;
	char *udid;
	int32_t provided_device_id;
	int32_t app_id;
	char *server_address;
	int32_t server_port;
	char *server_ca_path;
	BOOL32 heart_beat_enabled;
	float heart_beat_period;
	int32_t max_missed_heart_beats;
	int32_t max_unsent_heart_beats;
	float connection_timeout;
	BOOL32 silent_reconnect_enabled;
	float quick_reconnections_period;
	int32_t quick_reconnections_amount;
	char *provided_user_name;
	uint8_t auto_checkin_network_type;
	char *auto_checkin_network_id;
	BOOL32 use_global_time_lock_on_fail;
	float default_global_time_lock;
	char *blowfish_key;
	char *blowfish_password;
	BOOL32 debug_mode;
} sdk_settings;

extern const sdk_type SDK_SETTINGS_TYPE;

/* Connection states, as the managed EConnectionState reads them. */
enum { STATE_DISCONNECTED = 0, STATE_CONNECTING = 1, STATE_CONNECTED = 2, STATE_CHECKED_IN = 3 };
/* Critical errors, as GetCurrentCriticalError reports them. */
enum { ERROR_NONE = 0, ERROR_VERSION_TOO_OLD = 1, ERROR_MAINTENANCE = 2, ERROR_ANOTHER_DEVICE = 3, ERROR_BANNED = 4 };

typedef struct session
{
	BOOL32 is_setup;
	sdk_settings *settings;
	int32_t state;
	int32_t device_id;
	/* The account this device checked in with; kept across reconnections. */
	int32_t account_id;
	BOOL32 auto_checkin;
	uint8_t auto_network_type;
	char *auto_network_id;
	int32_t critical_error;
} session;

extern session g_session;

/* Sets the connection state and queues the managed state callback. */
void session_set_state(int32_t state, const char *line, int32_t code);
/* Raises a critical error: queues its callback and drops the connection. */
void session_critical_error(int32_t error, void (*post_callback)(void *ctx), void *ctx, void (*free_ctx)(void *));
/* Queues a log line for the managed log callback (level 0 debug, 1 info, 2 warning, 3 error). */
void session_log(int32_t level, const char *format, ...);
/* Checks in (once connected) as the account found for the network identity (network_id NULL: the device's
 * own account), creating one when none is found. */
void session_check_in(BOOL32 with_network, uint8_t network_type, const char *network_id, const char *user_name);
/* After connecting: checks in again as the account the device last checked in with; false when it has none. */
BOOL32 session_resume_check_in(void);
/* The server's id of the device the settings name (their provided device id, else their UDID). */
int32_t session_device_for(const sdk_settings *settings);
/* Critical errors found at check-in. */
void session_error_another_device(int32_t device_id);
void session_error_banned(int32_t account, const char *reason_name, const char *reason_text, const char *reason_other);

#endif
