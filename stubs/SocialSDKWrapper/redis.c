/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: Redis
 * commands (NativeRedisFunctions) against the server's in-memory key-value stores, one per RedisID. Strings
 * (SET, GET, DEL, EXISTS, INCR, INCRBY, APPEND) and hashes (HSET, HGET, HDEL, HGETALL). Error codes: 0 none,
 * 1 unknown command, 2 wrong number of arguments, 3 wrong kind of value. */
#include "sdk.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef void (*redis_fn)(uint32_t ask, const char *label, void *result_strings, int32_t error_code, BOOL32 succeded);

typedef struct entry
{
	int32_t store;
	char *key;
	/* A string value, or NULL for a hash. */
	char *value;
	int32_t field_count;
	char **fields;
	char **field_values;
	struct entry *next;
} entry;

static entry *s_entries;

static entry *find(int32_t store, const char *key)
{
	for (entry *e = s_entries; e != NULL; e = e->next)
	{
		if (e->store == store && strcmp(e->key, key) == 0)
		{
			return e;
		}
	}
	return NULL;
}

static entry *add(int32_t store, const char *key, BOOL32 hash)
{
	entry *e = (entry *)calloc(1, sizeof(entry));
	e->store = store;
	e->key = sdk_strdup(key);
	e->value = hash ? NULL : sdk_strdup("");
	e->next = s_entries;
	s_entries = e;
	return e;
}

static BOOL32 remove_entry(int32_t store, const char *key)
{
	for (entry **link = &s_entries; *link != NULL; link = &(*link)->next)
	{
		entry *e = *link;
		if (e->store == store && strcmp(e->key, key) == 0)
		{
			*link = e->next;
			for (int32_t i = 0; i < e->field_count; i++)
			{
				free(e->fields[i]);
				free(e->field_values[i]);
			}
			free(e->fields);
			free(e->field_values);
			free(e->value);
			free(e->key);
			free(e);
			return 1;
		}
	}
	return 0;
}

static int32_t field_index(const entry *e, const char *field)
{
	for (int32_t i = 0; i < e->field_count; i++)
	{
		if (strcmp(e->fields[i], field) == 0)
		{
			return i;
		}
	}
	return -1;
}

static void push_number(sdk_strings *result, long long number)
{
	char text[32];
	snprintf(text, sizeof(text), "%lld", number);
	sdk_strings_push(result, text);
}

/* Runs one command; the reply goes into result, the return value is the error code. */
static int32_t run(int32_t store, const char *command, const char *key, const char **args, int32_t count,
	sdk_strings *result)
{
	entry *e = find(store, key);
	if (strcasecmp(command, "SET") == 0 || strcasecmp(command, "APPEND") == 0)
	{
		if (count != 1)
		{
			return 2;
		}
		if (e != NULL && e->value == NULL)
		{
			return 3;
		}
		e = e == NULL ? add(store, key, 0) : e;
		if (strcasecmp(command, "SET") == 0)
		{
			sdk_set_string(&e->value, args[0]);
			sdk_strings_push(result, "OK");
			return 0;
		}
		char *joined = (char *)malloc(strlen(e->value) + strlen(args[0]) + 1);
		strcpy(joined, e->value);
		strcat(joined, args[0]);
		free(e->value);
		e->value = joined;
		push_number(result, (long long)strlen(joined));
		return 0;
	}
	if (strcasecmp(command, "GET") == 0)
	{
		if (e != NULL && e->value == NULL)
		{
			return 3;
		}
		if (e != NULL)
		{
			sdk_strings_push(result, e->value);
		}
		return 0;
	}
	if (strcasecmp(command, "DEL") == 0 || strcasecmp(command, "EXISTS") == 0)
	{
		push_number(result, strcasecmp(command, "DEL") == 0 ? remove_entry(store, key) : e != NULL);
		return 0;
	}
	if (strcasecmp(command, "INCR") == 0 || strcasecmp(command, "INCRBY") == 0)
	{
		BOOL32 by = strcasecmp(command, "INCRBY") == 0;
		if (count != (by ? 1 : 0))
		{
			return 2;
		}
		char *end = NULL;
		long long value = e == NULL ? 0 : strtoll(e->value == NULL ? "x" : e->value, &end, 10);
		if (e != NULL && (e->value == NULL || *end != '\0'))
		{
			return 3;
		}
		value += by ? strtoll(args[0], NULL, 10) : 1;
		e = e == NULL ? add(store, key, 0) : e;
		char text[32];
		snprintf(text, sizeof(text), "%lld", value);
		sdk_set_string(&e->value, text);
		sdk_strings_push(result, text);
		return 0;
	}
	if (strcasecmp(command, "HSET") == 0)
	{
		if (count < 2 || count % 2 != 0)
		{
			return 2;
		}
		if (e != NULL && e->value != NULL)
		{
			return 3;
		}
		e = e == NULL ? add(store, key, 1) : e;
		long long added = 0;
		for (int32_t i = 0; i < count; i += 2)
		{
			int32_t at = field_index(e, args[i]);
			if (at < 0)
			{
				e->fields = (char **)realloc(e->fields, sizeof(char *) * (size_t)(e->field_count + 1));
				e->field_values = (char **)realloc(e->field_values, sizeof(char *) * (size_t)(e->field_count + 1));
				e->fields[e->field_count] = sdk_strdup(args[i]);
				e->field_values[e->field_count] = sdk_strdup(args[i + 1]);
				e->field_count++;
				added++;
			}
			else
			{
				sdk_set_string(&e->field_values[at], args[i + 1]);
			}
		}
		push_number(result, added);
		return 0;
	}
	if (strcasecmp(command, "HGET") == 0 || strcasecmp(command, "HDEL") == 0 || strcasecmp(command, "HGETALL") == 0)
	{
		BOOL32 all = strcasecmp(command, "HGETALL") == 0;
		if (all ? count != 0 : count < 1)
		{
			return 2;
		}
		if (e != NULL && e->value != NULL)
		{
			return 3;
		}
		if (all)
		{
			for (int32_t i = 0; e != NULL && i < e->field_count; i++)
			{
				sdk_strings_push(result, e->fields[i]);
				sdk_strings_push(result, e->field_values[i]);
			}
			return 0;
		}
		if (strcasecmp(command, "HGET") == 0)
		{
			int32_t at = e == NULL ? -1 : field_index(e, args[0]);
			if (at >= 0)
			{
				sdk_strings_push(result, e->field_values[at]);
			}
			return 0;
		}
		long long removed = 0;
		for (int32_t i = 0; e != NULL && i < count; i++)
		{
			int32_t at = field_index(e, args[i]);
			if (at >= 0)
			{
				free(e->fields[at]);
				free(e->field_values[at]);
				e->field_count--;
				e->fields[at] = e->fields[e->field_count];
				e->field_values[at] = e->field_values[e->field_count];
				removed++;
			}
		}
		push_number(result, removed);
		return 0;
	}
	return 1;
}

typedef struct redis_answer
{
	redis_fn fn;
	uint32_t ask;
	char *label;
	sdk_strings *strings;
	int32_t error;
} redis_answer;

static void free_redis_answer(void *ctx)
{
	redis_answer *answer = (redis_answer *)ctx;
	sdk_release(answer->strings);
	free(answer->label);
	free(answer);
}

static void deliver_redis_answer(void *ctx)
{
	redis_answer *answer = (redis_answer *)ctx;
	sdk_strings *strings = answer->strings;
	answer->strings = NULL;
	answer->fn(answer->ask, answer->label, strings, answer->error, answer->error == 0);
}

SDK_EXPORT void RedisCommandInvoke(uint32_t ask, const char *label, redis_fn delegate, int32_t redis_id,
	const char *command, const char *key, const char **arguments, int32_t arguments_count)
{
	redis_answer *answer = (redis_answer *)calloc(1, sizeof(redis_answer));
	answer->fn = delegate;
	answer->ask = ask;
	answer->label = sdk_strdup(label);
	answer->strings = sdk_strings_new();
	answer->error = run(redis_id, command == NULL ? "" : command, key == NULL ? "" : key, arguments,
		arguments_count, answer->strings);
	sdk_post(deliver_redis_answer, answer, free_redis_answer);
}
