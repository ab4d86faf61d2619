/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (NativeConfigsAndEventsFunctions.cs, SCConfigsTypeMap.cs, SCEventData.cs). It is a plain stand-in of a game's
 * server, not a rebuild: it keeps the remote configurations and the timed events in memory and answers each request
 * once, from Tick, through the callback the managed side passed, with results computed from the requests it was
 * given.
 *
 * Requests:
 *   GetConfigs(names)  one SCConfigsTypeMap per name the server keeps a configuration for, in the order asked:
 *                      Type is the name, Config the configuration's text, MD5 the hex MD5 digest of that text;
 *   GetEvents(end)     the events running at some time from now to end (TimeEnd after now, TimeStart at or before
 *                      end), by start time.
 *
 * Seed data (the file named by SWIM_SOCIAL_STANDIN_DATA), times in seconds since 1970:
 *   config <name> <text...>                       the words after the name, joined by single spaces;
 *   event <id> <type> <start> <end> <name> [config...]   the same for the event's configuration text. */
#include "sdk.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* MD5 (RFC 1321) of a text, as 32 lower-case hex digits. */

static uint32_t rotl(uint32_t x, uint32_t c)
{
	return (x << c) | (x >> (32 - c));
}

static void md5_hex(const char *text, char out[33])
{
	static const uint32_t shifts[64] = {
		7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
		5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
		4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
		6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21 };
	static const uint32_t k[64] = {
		0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
		0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
		0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
		0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
		0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
		0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
		0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
		0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391 };
	uint32_t h[4] = { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
	size_t length = strlen(text);
	size_t padded = ((length + 8) / 64 + 1) * 64;
	unsigned char *message = (unsigned char *)calloc(padded, 1);
	memcpy(message, text, length);
	message[length] = 0x80;
	uint64_t bits = (uint64_t)length * 8;
	for (int i = 0; i < 8; i++)
	{
		message[padded - 8 + i] = (unsigned char)(bits >> (8 * i));
	}
	for (size_t offset = 0; offset < padded; offset += 64)
	{
		uint32_t w[16];
		for (int i = 0; i < 16; i++)
		{
			const unsigned char *p = message + offset + 4 * i;
			w[i] = (uint32_t)p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24);
		}
		uint32_t a = h[0], b = h[1], c = h[2], d = h[3];
		for (uint32_t i = 0; i < 64; i++)
		{
			uint32_t f, g;
			if (i < 16)
			{
				f = (b & c) | (~b & d);
				g = i;
			}
			else if (i < 32)
			{
				f = (d & b) | (~d & c);
				g = (5 * i + 1) % 16;
			}
			else if (i < 48)
			{
				f = b ^ c ^ d;
				g = (3 * i + 5) % 16;
			}
			else
			{
				f = c ^ (b | ~d);
				g = (7 * i) % 16;
			}
			uint32_t next = d;
			d = c;
			c = b;
			b = b + rotl(a + f + k[i] + w[g], shifts[i]);
			a = next;
		}
		h[0] += a;
		h[1] += b;
		h[2] += c;
		h[3] += d;
	}
	free(message);
	for (int i = 0; i < 16; i++)
	{
		sprintf(out + 2 * i, "%02x", (unsigned)((h[i / 4] >> (8 * (i % 4))) & 0xff));
	}
	out[32] = '\0';
}

/* The words from argv[first] on, joined by single spaces. */
static char *join_words(int argc, char **argv, int first)
{
	size_t length = 1;
	for (int i = first; i < argc; i++)
	{
		length += strlen(argv[i]) + 1;
	}
	char *text = (char *)calloc(length, 1);
	for (int i = first; i < argc; i++)
	{
		if (i > first)
		{
			strcat(text, " ");
		}
		strcat(text, argv[i]);
	}
	return text;
}

/* SCConfigsTypeMap */

typedef struct config_data
{
	sdk_obj hdr;
	char *config;
	char *type;
	char *md5;
} config_data;

static void config_destroy(void *obj)
{
	config_data *data = (config_data *)obj;
	free(data->config);
	free(data->type);
	free(data->md5);
}

static void *config_copy(const void *obj);
static const sdk_type CONFIG_TYPE = { "SCConfigsTypeMap", config_destroy, config_copy };

/* The server's own records have the layout of a handle but are never handed out, so they are allocated outside
 * the live-handle count. */
static void *record_alloc(const sdk_type *type, size_t size)
{
	sdk_obj *record = (sdk_obj *)calloc(1, size);
	record->type = type;
	return record;
}

static config_data *config_fill(config_data *data, const char *type, const char *config, const char *md5)
{
	data->type = sdk_strdup(type);
	data->config = sdk_strdup(config);
	data->md5 = sdk_strdup(md5);
	return data;
}

static config_data *config_new(const char *type, const char *config, const char *md5)
{
	return config_fill((config_data *)sdk_alloc(&CONFIG_TYPE, sizeof(config_data)), type, config, md5);
}

static void *config_copy(const void *obj)
{
	const config_data *data = (const config_data *)obj;
	return config_new(data->type, data->config, data->md5);
}

static config_data *as_config(void *handle)
{
	return sdk_type_of(handle) == &CONFIG_TYPE ? (config_data *)handle : NULL;
}

#define CONFIG_STRING(Name, field) \
	SDK_EXPORT void Native_SCConfigsTypeMap_Set##Name(void *handle, const char *value) \
	{ \
		config_data *data = as_config(handle); \
		if (data != NULL) \
		{ \
			sdk_set_string(&data->field, value); \
		} \
	} \
	SDK_EXPORT const char *Native_SCConfigsTypeMap_Get##Name(void *handle) \
	{ \
		config_data *data = as_config(handle); \
		return data != NULL ? data->field : NULL; \
	}

CONFIG_STRING(Config, config)
CONFIG_STRING(Type, type)
CONFIG_STRING(MD5, md5)

/* SCEventData */

typedef struct event_data
{
	sdk_obj hdr;
	int32_t id;
	char *type;
	char *name;
	char *config;
	int64_t time_start;
	int64_t time_end;
} event_data;

static void event_destroy(void *obj)
{
	event_data *data = (event_data *)obj;
	free(data->type);
	free(data->name);
	free(data->config);
}

static void *event_copy(const void *obj);
static const sdk_type EVENT_TYPE = { "SCEventData", event_destroy, event_copy };

static event_data *event_fill(event_data *data, int32_t id, const char *type, const char *name, const char *config, int64_t start,
	int64_t end)
{
	data->id = id;
	data->type = sdk_strdup(type);
	data->name = sdk_strdup(name);
	data->config = sdk_strdup(config);
	data->time_start = start;
	data->time_end = end;
	return data;
}

static event_data *event_new(int32_t id, const char *type, const char *name, const char *config, int64_t start, int64_t end)
{
	return event_fill((event_data *)sdk_alloc(&EVENT_TYPE, sizeof(event_data)), id, type, name, config, start, end);
}

static void *event_copy(const void *obj)
{
	const event_data *data = (const event_data *)obj;
	return event_new(data->id, data->type, data->name, data->config, data->time_start, data->time_end);
}

static event_data *as_event(void *handle)
{
	return sdk_type_of(handle) == &EVENT_TYPE ? (event_data *)handle : NULL;
}

#define EVENT_FIELD(Name, field, type) \
	SDK_EXPORT void Native_SCEventData_Set##Name(void *handle, type value) \
	{ \
		event_data *data = as_event(handle); \
		if (data != NULL) \
		{ \
			data->field = value; \
		} \
	} \
	SDK_EXPORT type Native_SCEventData_Get##Name(void *handle) \
	{ \
		event_data *data = as_event(handle); \
		return data != NULL ? data->field : 0; \
	}

#define EVENT_STRING(Name, field) \
	SDK_EXPORT void Native_SCEventData_Set##Name(void *handle, const char *value) \
	{ \
		event_data *data = as_event(handle); \
		if (data != NULL) \
		{ \
			sdk_set_string(&data->field, value); \
		} \
	} \
	SDK_EXPORT const char *Native_SCEventData_Get##Name(void *handle) \
	{ \
		event_data *data = as_event(handle); \
		return data != NULL ? data->field : NULL; \
	}

EVENT_FIELD(Id, id, int32_t)
EVENT_STRING(Type, type)
EVENT_STRING(Name, name)
EVENT_STRING(Config, config)
EVENT_FIELD(TimeStart, time_start, int64_t)
EVENT_FIELD(TimeEnd, time_end, int64_t)

/* The server's configurations and events, as seeded */

static int s_seeded;
static int32_t s_config_count;
static config_data **s_configs;
static int32_t s_event_count;
static event_data **s_events;

/* "config <name> <text...>" */
static void seed_config(int argc, char **argv, void *user)
{
	(void)user;
	if (argc < 1)
	{
		return;
	}
	char *text = join_words(argc, argv, 1);
	char md5[33];
	md5_hex(text, md5);
	s_configs = (config_data **)realloc(s_configs, sizeof(config_data *) * (size_t)(s_config_count + 1));
	s_configs[s_config_count++] = config_fill((config_data *)record_alloc(&CONFIG_TYPE, sizeof(config_data)), argv[0], text, md5);
	free(text);
}

/* "event <id> <type> <start> <end> <name> [config...]" */
static void seed_event(int argc, char **argv, void *user)
{
	(void)user;
	if (argc < 5)
	{
		return;
	}
	char *config = join_words(argc, argv, 5);
	event_data *data = event_fill((event_data *)record_alloc(&EVENT_TYPE, sizeof(event_data)), atoi(argv[0]), argv[1], argv[4],
		config, strtoll(argv[2], NULL, 10), strtoll(argv[3], NULL, 10));
	free(config);
	/* Kept by start time, so answers list them in that order. */
	s_events = (event_data **)realloc(s_events, sizeof(event_data *) * (size_t)(s_event_count + 1));
	int32_t index = s_event_count++;
	while (index > 0 && s_events[index - 1]->time_start > data->time_start)
	{
		s_events[index] = s_events[index - 1];
		index--;
	}
	s_events[index] = data;
}

static void ensure_seeded(void)
{
	if (!s_seeded)
	{
		s_seeded = 1;
		sdk_seed_each("config", seed_config, NULL);
		sdk_seed_each("event", seed_event, NULL);
	}
}

/* Answers, delivered from Tick */

typedef void (*configs_fn)(uint32_t ask_id, const char *label, void *array, BOOL32 succeeded);

typedef struct configs_answer
{
	uint32_t ask_id;
	char *label;
	configs_fn fn;
	void *result;
} configs_answer;

static void configs_answer_free(void *ctx)
{
	configs_answer *answer = (configs_answer *)ctx;
	sdk_release(answer->result);
	free(answer->label);
	free(answer);
}

static void deliver_configs(void *ctx)
{
	configs_answer *answer = (configs_answer *)ctx;
	void *result = answer->result;
	answer->result = NULL;
	answer->fn(answer->ask_id, answer->label, result, 1);
}

static void post_configs(uint32_t ask_id, const char *label, configs_fn fn, void *result)
{
	if (fn == NULL)
	{
		sdk_release(result);
		return;
	}
	configs_answer *answer = (configs_answer *)calloc(1, sizeof(configs_answer));
	answer->ask_id = ask_id;
	answer->label = sdk_strdup(label);
	answer->fn = fn;
	answer->result = result;
	sdk_post(deliver_configs, answer, configs_answer_free);
}

SDK_EXPORT void GetConfigs(uint32_t ask_id, const char *label, configs_fn fn, const char **names, int32_t names_count)
{
	ensure_seeded();
	sdk_array *result = sdk_array_new(&CONFIG_TYPE);
	for (int32_t n = 0; names != NULL && n < names_count; n++)
	{
		for (int32_t i = 0; names[n] != NULL && i < s_config_count; i++)
		{
			config_data *config = s_configs[i];
			if (strcmp(config->type, names[n]) == 0)
			{
				sdk_array_push(result, config_copy(config));
				break;
			}
		}
	}
	post_configs(ask_id, label, fn, result);
}

SDK_EXPORT void GetEvents(uint32_t ask_id, const char *label, int64_t end_time, configs_fn fn)
{
	ensure_seeded();
	int64_t now = sdk_now();
	sdk_array *result = sdk_array_new(&EVENT_TYPE);
	for (int32_t i = 0; i < s_event_count; i++)
	{
		event_data *data = s_events[i];
		if (data->time_end > now && data->time_start <= end_time)
		{
			sdk_array_push(result, event_copy(data));
		}
	}
	post_configs(ask_id, label, fn, result);
}
