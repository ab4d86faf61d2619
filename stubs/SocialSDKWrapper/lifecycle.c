/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: setup,
 * the connection and its reconnections, critical errors, the session's getters, log lines, the clock, echo and
 * the profanity check (NativeCoreFunctions, NativeLogFunctions, NativeTimeFunctions). Nothing connects anywhere:
 * the server is this library, and the ServerAddress setting is only kept. State changes, critical errors, log
 * lines and answers are delivered from Tick on the caller's thread.
 *
 * Seed lines read here: "min_version <version>" (older game versions get VersionTooOld), "maintenance <end unix
 * time> <message>" (connecting before the end gets MaintenanceMode), "profanity <word>..." (added to the
 * built-in word list). */
#include "session.h"

#include <ctype.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*state_fn)(int32_t state, const char *line, int32_t code);
typedef void (*social_event_fn)(int32_t social_event);
typedef void (*version_fn)(const char *required_version);
typedef void (*maintenance_fn)(const char *value, int64_t end_time, int64_t actual_time);
typedef void (*another_device_fn)(int32_t device_id);
typedef void (*banned_fn)(const char *reason_name, const char *reason_text, const char *reason_other, int32_t account);
typedef void (*log_fn)(const char *line);
typedef void (*echo_fn)(uint32_t ask, const char *label, const char *message, BOOL32 status);
typedef void (*profanity_fn)(uint32_t ask, const char *label, int32_t result, const char *censored, BOOL32 status);

session g_session;

static state_fn s_on_state;
static social_event_fn s_on_social_event;
static version_fn s_on_version_too_old;
static maintenance_fn s_on_maintenance;
static another_device_fn s_on_another_device;
static banned_fn s_on_banned;

static float s_connecting_time;
static BOOL32 s_reconnect_scheduled;
static float s_time_to_reconnect;
static float s_global_lock_left;
static int32_t s_quick_left;
static float s_quick_window_left;
static BOOL32 s_resume_on_foreground;
static BOOL32 s_time_actual;
static int64_t s_server_offset;
static char *s_cache_root;

/* Session events (state changes, critical errors) wait here for Tick; ClearPendingAsks does not drop them. */
typedef struct session_event
{
	void (*fn)(void *ctx);
	void *ctx;
	void (*free_ctx)(void *);
	struct session_event *next;
} session_event;

static session_event *s_events_head;
static session_event *s_events_tail;

static void session_post(void (*fn)(void *ctx), void *ctx, void (*free_ctx)(void *))
{
	session_event *event = (session_event *)calloc(1, sizeof(session_event));
	event->fn = fn;
	event->ctx = ctx;
	event->free_ctx = free_ctx;
	if (s_events_tail != NULL)
	{
		s_events_tail->next = event;
	}
	else
	{
		s_events_head = event;
	}
	s_events_tail = event;
}

static void session_deliver(BOOL32 run)
{
	session_event *event = s_events_head;
	s_events_head = NULL;
	s_events_tail = NULL;
	while (event != NULL)
	{
		session_event *next = event->next;
		if (run)
		{
			event->fn(event->ctx);
		}
		if (event->free_ctx != NULL)
		{
			event->free_ctx(event->ctx);
		}
		free(event);
		event = next;
	}
}

/* Log lines */

static pthread_mutex_t s_log_lock = PTHREAD_MUTEX_INITIALIZER;
static log_fn s_on_log;
static int32_t s_log_level;
static char **s_log_lines;
static int32_t s_log_count;

void session_log(int32_t level, const char *format, ...)
{
	char line[512];
	va_list args;
	va_start(args, format);
	vsnprintf(line, sizeof(line), format, args);
	va_end(args);
	pthread_mutex_lock(&s_log_lock);
	if (s_on_log != NULL && level >= s_log_level)
	{
		s_log_lines = (char **)realloc(s_log_lines, sizeof(char *) * (size_t)(s_log_count + 1));
		s_log_lines[s_log_count++] = sdk_strdup(line);
	}
	pthread_mutex_unlock(&s_log_lock);
}

static void flush_logs(void)
{
	pthread_mutex_lock(&s_log_lock);
	char **lines = s_log_lines;
	int32_t count = s_log_count;
	log_fn on_log = s_on_log;
	s_log_lines = NULL;
	s_log_count = 0;
	pthread_mutex_unlock(&s_log_lock);
	for (int32_t i = 0; i < count; i++)
	{
		if (on_log != NULL)
		{
			on_log(lines[i]);
		}
		free(lines[i]);
	}
	free(lines);
}

SDK_EXPORT void SetLogDelegate(int32_t log_level, log_fn delegate)
{
	pthread_mutex_lock(&s_log_lock);
	s_log_level = log_level;
	s_on_log = delegate;
	pthread_mutex_unlock(&s_log_lock);
}

SDK_EXPORT void ChangeLogLevel(int32_t log_level)
{
	pthread_mutex_lock(&s_log_lock);
	s_log_level = log_level;
	pthread_mutex_unlock(&s_log_lock);
}

/* Hands the waiting log lines to the log callback now. */
SDK_EXPORT void CheckLogs(void)
{
	flush_logs();
}

/* State changes and critical errors */

typedef struct state_ctx
{
	int32_t state;
	char *line;
	int32_t code;
} state_ctx;

static void free_state_ctx(void *ctx)
{
	free(((state_ctx *)ctx)->line);
	free(ctx);
}

static void deliver_state(void *ctx)
{
	state_ctx *change = (state_ctx *)ctx;
	if (s_on_state != NULL)
	{
		s_on_state(change->state, change->line, change->code);
	}
}

void session_set_state(int32_t state, const char *line, int32_t code)
{
	g_session.state = state;
	state_ctx *change = (state_ctx *)calloc(1, sizeof(state_ctx));
	change->state = state;
	change->line = sdk_strdup(line);
	change->code = code;
	session_post(deliver_state, change, free_state_ctx);
	session_log(1, "Connection state %d: %s (%d)", state, line, code);
}

static void drop_connection(const char *line, int32_t code)
{
	sdk_player *player = sdk_player_get(g_session.account_id);
	if (player != NULL)
	{
		player->present = 0;
	}
	s_time_actual = 0;
	session_set_state(STATE_DISCONNECTED, line, code);
}

void session_critical_error(int32_t error, void (*post_callback)(void *ctx), void *ctx, void (*free_ctx)(void *))
{
	g_session.critical_error = error;
	s_reconnect_scheduled = 0;
	session_post(post_callback, ctx, free_ctx);
	session_log(3, "Critical error %d", error);
	drop_connection("Critical error", error);
}

typedef struct error_ctx
{
	char *text[3];
	int64_t times[2];
	int32_t id;
} error_ctx;

static void free_error_ctx(void *ctx)
{
	error_ctx *error = (error_ctx *)ctx;
	for (int i = 0; i < 3; i++)
	{
		free(error->text[i]);
	}
	free(error);
}

static void deliver_version_too_old(void *ctx)
{
	if (s_on_version_too_old != NULL)
	{
		s_on_version_too_old(((error_ctx *)ctx)->text[0]);
	}
}

static void deliver_maintenance(void *ctx)
{
	error_ctx *error = (error_ctx *)ctx;
	if (s_on_maintenance != NULL)
	{
		s_on_maintenance(error->text[0], error->times[0], error->times[1]);
	}
}

static void deliver_another_device(void *ctx)
{
	if (s_on_another_device != NULL)
	{
		s_on_another_device(((error_ctx *)ctx)->id);
	}
}

static void deliver_banned(void *ctx)
{
	error_ctx *error = (error_ctx *)ctx;
	if (s_on_banned != NULL)
	{
		s_on_banned(error->text[0], error->text[1], error->text[2], error->id);
	}
}

void session_error_another_device(int32_t device_id)
{
	error_ctx *error = (error_ctx *)calloc(1, sizeof(error_ctx));
	error->id = device_id;
	session_critical_error(ERROR_ANOTHER_DEVICE, deliver_another_device, error, free_error_ctx);
}

void session_error_banned(int32_t account, const char *reason_name, const char *reason_text, const char *reason_other)
{
	error_ctx *error = (error_ctx *)calloc(1, sizeof(error_ctx));
	error->text[0] = sdk_strdup(reason_name);
	error->text[1] = sdk_strdup(reason_text);
	error->text[2] = sdk_strdup(reason_other);
	error->id = account;
	session_critical_error(ERROR_BANNED, deliver_banned, error, free_error_ctx);
}

/* Connecting */

/* Compares dotted version numbers ("1.10.2" > "1.9"). */
static int compare_versions(const char *a, const char *b)
{
	while (*a != '\0' || *b != '\0')
	{
		long x = strtol(a, (char **)&a, 10);
		long y = strtol(b, (char **)&b, 10);
		if (x != y)
		{
			return x < y ? -1 : 1;
		}
		while (*a != '\0' && *a != '.') a++;
		while (*b != '\0' && *b != '.') b++;
		if (*a == '.') a++;
		if (*b == '.') b++;
	}
	return 0;
}

typedef struct server_rules
{
	char min_version[64];
	int64_t maintenance_end;
	char maintenance_message[256];
} server_rules;

static void seed_min_version(int argc, char **argv, void *user)
{
	if (argc >= 1)
	{
		snprintf(((server_rules *)user)->min_version, sizeof(((server_rules *)user)->min_version), "%s", argv[0]);
	}
}

static void seed_maintenance(int argc, char **argv, void *user)
{
	server_rules *rules = (server_rules *)user;
	if (argc >= 1)
	{
		rules->maintenance_end = strtoll(argv[0], NULL, 10);
		rules->maintenance_message[0] = '\0';
		for (int i = 1; i < argc; i++)
		{
			size_t used = strlen(rules->maintenance_message);
			snprintf(rules->maintenance_message + used, sizeof(rules->maintenance_message) - used, "%s%s",
				i > 1 ? " " : "", argv[i]);
		}
	}
}

static void begin_connect(const char *line)
{
	s_reconnect_scheduled = 0;
	s_connecting_time = 0;
	session_set_state(STATE_CONNECTING, line, 0);
}

/* The server's answer to a connection: its rules first, then the device and its check-in. */
static void finish_connect(void)
{
	server_rules rules;
	memset(&rules, 0, sizeof(rules));
	sdk_seed_each("min_version", seed_min_version, &rules);
	sdk_seed_each("maintenance", seed_maintenance, &rules);
	const sdk_settings *settings = g_session.settings;
	if (rules.min_version[0] != '\0' && compare_versions(settings->game_version, rules.min_version) < 0)
	{
		error_ctx *error = (error_ctx *)calloc(1, sizeof(error_ctx));
		error->text[0] = sdk_strdup(rules.min_version);
		session_critical_error(ERROR_VERSION_TOO_OLD, deliver_version_too_old, error, free_error_ctx);
		return;
	}
	if (sdk_now() < rules.maintenance_end)
	{
		error_ctx *error = (error_ctx *)calloc(1, sizeof(error_ctx));
		error->text[0] = sdk_strdup(rules.maintenance_message);
		error->times[0] = rules.maintenance_end;
		error->times[1] = sdk_now();
		session_critical_error(ERROR_MAINTENANCE, deliver_maintenance, error, free_error_ctx);
		return;
	}
	g_session.device_id = session_device_for(settings);
	s_server_offset = sdk_now() - (int64_t)time(NULL);
	s_time_actual = 1;
	session_set_state(STATE_CONNECTED, "Connected", g_session.device_id);
	if (session_resume_check_in())
	{
		return;
	}
	if (g_session.auto_checkin)
	{
		BOOL32 with_network = g_session.auto_network_id != NULL && g_session.auto_network_id[0] != '\0';
		session_check_in(with_network, g_session.auto_network_type, g_session.auto_network_id,
			settings->provided_user_name);
	}
}

/* After a lost connection: a quick reconnection while the window allows one, else the global time lock. */
static void schedule_reconnect(void)
{
	const sdk_settings *settings = g_session.settings;
	if (!settings->silent_reconnect_enabled || g_session.critical_error != ERROR_NONE)
	{
		return;
	}
	s_reconnect_scheduled = 1;
	if (s_quick_left > 0)
	{
		s_quick_left--;
		s_time_to_reconnect = 0;
	}
	else
	{
		s_time_to_reconnect = settings->use_global_time_lock_on_fail ? settings->default_global_time_lock
			: s_quick_window_left;
		s_global_lock_left = settings->use_global_time_lock_on_fail ? settings->default_global_time_lock : 0;
	}
}

/* Exports: setup and lifecycle */

SDK_EXPORT void Setup(void *settings, state_fn on_state, social_event_fn on_social_event)
{
	if (sdk_type_of(settings) != &SDK_SETTINGS_TYPE)
	{
		return;
	}
	sdk_release(g_session.settings);
	g_session.settings = (sdk_settings *)SDK_SETTINGS_TYPE.copy(settings);
	s_on_state = on_state;
	s_on_social_event = on_social_event;
	g_session.is_setup = 1;
	s_quick_left = g_session.settings->quick_reconnections_amount;
	s_quick_window_left = g_session.settings->quick_reconnections_period;
	session_log(1, "Setup: app %d, server %s:%d, game version %s", g_session.settings->app_id,
		g_session.settings->server_address, g_session.settings->server_port, g_session.settings->game_version);
}

/* New settings apply at once; when they name another device, a live connection starts again as that device. */
SDK_EXPORT BOOL32 ChangeSDKSettings(void *settings)
{
	if (!g_session.is_setup || sdk_type_of(settings) != &SDK_SETTINGS_TYPE)
	{
		return 0;
	}
	int32_t old_device = session_device_for(g_session.settings);
	sdk_release(g_session.settings);
	g_session.settings = (sdk_settings *)SDK_SETTINGS_TYPE.copy(settings);
	session_log(1, "Settings changed");
	if (g_session.state != STATE_DISCONNECTED && session_device_for(g_session.settings) != old_device)
	{
		drop_connection("Device changed", 0);
		g_session.account_id = 0;
		sdk_set_current_account(0);
		begin_connect("Connecting as another device");
	}
	return 1;
}

SDK_EXPORT void SetCriticalErrorsDelegates(version_fn on_version_too_old, maintenance_fn on_maintenance,
	another_device_fn on_another_device, banned_fn on_banned)
{
	s_on_version_too_old = on_version_too_old;
	s_on_maintenance = on_maintenance;
	s_on_another_device = on_another_device;
	s_on_banned = on_banned;
}

SDK_EXPORT void Start(BOOL32 with_auto_check_in)
{
	if (!g_session.is_setup)
	{
		session_log(3, "Start before Setup");
		return;
	}
	g_session.auto_checkin = with_auto_check_in;
	if (g_session.auto_network_id == NULL)
	{
		g_session.auto_network_type = g_session.settings->auto_checkin_network_type;
		g_session.auto_network_id = sdk_strdup(g_session.settings->auto_checkin_network_id);
	}
	if (g_session.state == STATE_DISCONNECTED && g_session.critical_error == ERROR_NONE)
	{
		begin_connect("Connecting");
	}
}

SDK_EXPORT void Stop(void)
{
	s_reconnect_scheduled = 0;
	if (g_session.state != STATE_DISCONNECTED)
	{
		drop_connection("Stopped", 0);
	}
}

SDK_EXPORT void ManuallyReconnect(void)
{
	if (g_session.is_setup && g_session.state == STATE_DISCONNECTED && g_session.critical_error == ERROR_NONE)
	{
		begin_connect("Reconnecting");
	}
}

SDK_EXPORT void OnApplicationWillEnterBackground(void)
{
	s_resume_on_foreground = g_session.state != STATE_DISCONNECTED || s_reconnect_scheduled;
	s_reconnect_scheduled = 0;
	if (g_session.state != STATE_DISCONNECTED)
	{
		drop_connection("Entered background", 0);
	}
}

SDK_EXPORT void OnApplicationResume(void)
{
	if (s_resume_on_foreground)
	{
		s_resume_on_foreground = 0;
		ManuallyReconnect();
	}
}

SDK_EXPORT void OnInternetConnectionLost(void)
{
	if (g_session.state != STATE_DISCONNECTED)
	{
		drop_connection("Internet connection lost", 0);
		schedule_reconnect();
	}
}

SDK_EXPORT void Tick(float delta_time)
{
	if (g_session.is_setup)
	{
		s_quick_window_left -= delta_time;
		if (s_quick_window_left <= 0)
		{
			s_quick_left = g_session.settings->quick_reconnections_amount;
			s_quick_window_left = g_session.settings->quick_reconnections_period;
		}
		s_global_lock_left = s_global_lock_left > delta_time ? s_global_lock_left - delta_time : 0;
		if (s_reconnect_scheduled)
		{
			s_time_to_reconnect -= delta_time;
			if (s_time_to_reconnect <= 0)
			{
				begin_connect("Reconnecting");
			}
		}
		if (g_session.state == STATE_CONNECTING)
		{
			s_connecting_time += delta_time;
			finish_connect();
		}
	}
	session_deliver(1);
	sdk_deliver_pending();
	flush_logs();
}

/* Forgets the session and its callbacks (the server's records stay). */
SDK_EXPORT void CleanUp(void)
{
	session_deliver(0);
	sdk_drop_pending();
	sdk_release(g_session.settings);
	free(g_session.auto_network_id);
	memset(&g_session, 0, sizeof(g_session));
	sdk_set_current_account(0);
	s_on_state = NULL;
	s_on_social_event = NULL;
	s_on_version_too_old = NULL;
	s_on_maintenance = NULL;
	s_on_another_device = NULL;
	s_on_banned = NULL;
	s_reconnect_scheduled = 0;
	s_time_actual = 0;
	s_global_lock_left = 0;
}

/* Exports: the session's state */

SDK_EXPORT int32_t GetCurrentConnectionState(void)
{
	return g_session.state;
}

SDK_EXPORT BOOL32 IsSDKSetup(void)
{
	return g_session.is_setup;
}

/* Drops the answers not delivered yet. */
SDK_EXPORT void ClearPendingAsks(void)
{
	sdk_drop_pending();
}

static void (*s_listener_clearers[16])(void);
static int s_listener_clearer_count;

void sdk_add_listener_clearer(void (*clear)(void))
{
	if (s_listener_clearer_count < 16)
	{
		s_listener_clearers[s_listener_clearer_count++] = clear;
	}
}

SDK_EXPORT void ClearListeners(void)
{
	for (int i = 0; i < s_listener_clearer_count; i++)
	{
		s_listener_clearers[i]();
	}
}

SDK_EXPORT int32_t GetDeviceId(void)
{
	return g_session.device_id;
}

SDK_EXPORT int32_t GetAccountId(void)
{
	return g_session.state == STATE_CHECKED_IN ? g_session.account_id : 0;
}

SDK_EXPORT const char *GetUserName(void)
{
	sdk_player *player = sdk_player_get(GetAccountId());
	return player == NULL ? NULL : player->name;
}

/* The device's locale (LANG, e.g. "en_US.UTF-8"): its language and country parts. */
static char s_language[8];
static char s_country[8];

static void read_locale(void)
{
	const char *lang = getenv("LANG");
	s_language[0] = '\0';
	s_country[0] = '\0';
	if (lang == NULL || !isalpha((unsigned char)lang[0]))
	{
		return;
	}
	size_t i = 0;
	while (isalpha((unsigned char)lang[i]) && i < sizeof(s_language) - 1)
	{
		s_language[i] = lang[i];
		i++;
	}
	s_language[i] = '\0';
	if (lang[i] == '_')
	{
		size_t j = 0;
		i++;
		while (isalpha((unsigned char)lang[i]) && j < sizeof(s_country) - 1)
		{
			s_country[j++] = lang[i++];
		}
		s_country[j] = '\0';
	}
}

SDK_EXPORT const char *GetCountryCode(void)
{
	read_locale();
	return s_country;
}

SDK_EXPORT const char *GetLanguageCode(void)
{
	read_locale();
	return s_language;
}

SDK_EXPORT void ResetCriticalErrorState(void)
{
	g_session.critical_error = ERROR_NONE;
}

SDK_EXPORT float GetTimeToNextReconnect(void)
{
	return s_reconnect_scheduled && s_time_to_reconnect > 0 ? s_time_to_reconnect : 0;
}

SDK_EXPORT float GetCurrentConnectingTime(void)
{
	return g_session.state == STATE_CONNECTING ? s_connecting_time : 0;
}

SDK_EXPORT float GetGlobalTimeLockLeft(void)
{
	return s_global_lock_left;
}

SDK_EXPORT int32_t GetQuickReconnectionsLeft(void)
{
	return s_quick_left;
}

SDK_EXPORT BOOL32 GetHasCriticalError(void)
{
	return g_session.critical_error != ERROR_NONE;
}

SDK_EXPORT int32_t GetCurrentCriticalError(void)
{
	return g_session.critical_error;
}

SDK_EXPORT const char *GetSDKVersion(void)
{
	return "SocialSDKWrapper stand-in 1.0";
}

/* Android only: there is no Java activity here. */
SDK_EXPORT void SetJavaActivity(void *java_object)
{
	(void)java_object;
}

SDK_EXPORT void SetCacheRootDir(const char *root_dir)
{
	sdk_set_string(&s_cache_root, root_dir);
}

/* Exports: echo and the profanity check */

typedef struct text_answer
{
	void *fn;
	uint32_t ask;
	char *label;
	int32_t result;
	char *text;
	BOOL32 ok;
} text_answer;

static void free_text_answer(void *ctx)
{
	text_answer *answer = (text_answer *)ctx;
	free(answer->label);
	free(answer->text);
	free(answer);
}

static text_answer *new_text_answer(void *fn, uint32_t ask, const char *label, const char *text)
{
	text_answer *answer = (text_answer *)calloc(1, sizeof(text_answer));
	answer->fn = fn;
	answer->ask = ask;
	answer->label = sdk_strdup(label);
	answer->text = sdk_strdup(text);
	return answer;
}

static void deliver_echo(void *ctx)
{
	text_answer *answer = (text_answer *)ctx;
	((echo_fn)answer->fn)(answer->ask, answer->label, answer->text, answer->ok);
}

/* The server sends the message back while the client is connected. */
SDK_EXPORT void Echo(uint32_t ask, const char *label, echo_fn delegate, const char *message)
{
	BOOL32 connected = g_session.state >= STATE_CONNECTED;
	text_answer *answer = new_text_answer((void *)delegate, ask, label, connected ? message : "");
	answer->ok = connected;
	sdk_post(deliver_echo, answer, free_text_answer);
}

static const char *const BUILT_IN_PROFANITIES[] = { "damn", "crap", "shit", "fuck", "bitch", "bastard", "asshole" };

typedef struct word_list
{
	char **words;
	int count;
} word_list;

static void word_list_add(word_list *list, const char *word)
{
	list->words = (char **)realloc(list->words, sizeof(char *) * (size_t)(list->count + 1));
	list->words[list->count++] = sdk_strdup(word);
}

static void seed_profanity(int argc, char **argv, void *user)
{
	for (int i = 0; i < argc; i++)
	{
		word_list_add((word_list *)user, argv[i]);
	}
}

/* Replaces every occurrence of a listed word (any case) with as many '*'; the result is 1 when one was found. */
static void deliver_profanity(void *ctx)
{
	text_answer *answer = (text_answer *)ctx;
	((profanity_fn)answer->fn)(answer->ask, answer->label, answer->result, answer->text, answer->ok);
}

SDK_EXPORT void ProfanityCheck(uint32_t ask, const char *label, profanity_fn delegate, const char *text,
	const char *language_code)
{
	(void)language_code;
	word_list list = { NULL, 0 };
	for (size_t i = 0; i < sizeof(BUILT_IN_PROFANITIES) / sizeof(BUILT_IN_PROFANITIES[0]); i++)
	{
		word_list_add(&list, BUILT_IN_PROFANITIES[i]);
	}
	sdk_seed_each("profanity", seed_profanity, &list);
	text_answer *answer = new_text_answer((void *)delegate, ask, label, text);
	char *censored = answer->text;
	for (size_t at = 0; censored[at] != '\0'; at++)
	{
		for (int w = 0; w < list.count; w++)
		{
			size_t n = strlen(list.words[w]);
			if (n > 0 && strncasecmp(censored + at, list.words[w], n) == 0)
			{
				memset(censored + at, '*', n);
				answer->result = 1;
			}
		}
	}
	for (int w = 0; w < list.count; w++)
	{
		free(list.words[w]);
	}
	free(list.words);
	answer->ok = 1;
	sdk_post(deliver_profanity, answer, free_text_answer);
}

/* Exports: the clock (seconds since 1970). The server's clock is known once connected. */

SDK_EXPORT BOOL32 IsTimeActual(void)
{
	return s_time_actual;
}

SDK_EXPORT uint64_t GetServerTime(BOOL32 ensure_time_is_actual)
{
	(void)ensure_time_is_actual;
	return (uint64_t)((int64_t)time(NULL) + s_server_offset);
}

SDK_EXPORT uint64_t GetLocalTime(void)
{
	return (uint64_t)time(NULL);
}
