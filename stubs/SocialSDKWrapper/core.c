/* Stand-in for the native social SDK: the core every area shares (see sdk.h). Handles, arrays and string arrays,
 * the live-object count, the callback queue that Tick drains, the seed data file and the clock. */
#include "sdk.h"

#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static pthread_mutex_t s_count_lock = PTHREAD_MUTEX_INITIALIZER;
static int32_t s_live_objects;

void *sdk_alloc(const sdk_type *type, size_t size)
{
	sdk_obj *obj = (sdk_obj *)calloc(1, size);
	obj->type = type;
	pthread_mutex_lock(&s_count_lock);
	s_live_objects++;
	pthread_mutex_unlock(&s_count_lock);
	return obj;
}

void sdk_release(void *handle)
{
	sdk_obj *obj = (sdk_obj *)handle;
	if (obj == NULL)
	{
		return;
	}
	if (obj->type != NULL && obj->type->destroy != NULL)
	{
		obj->type->destroy(obj);
	}
	free(obj);
	pthread_mutex_lock(&s_count_lock);
	s_live_objects--;
	pthread_mutex_unlock(&s_count_lock);
}

const sdk_type *sdk_type_of(const void *handle)
{
	return handle == NULL ? NULL : ((const sdk_obj *)handle)->type;
}

char *sdk_strdup(const char *s)
{
	size_t n = s == NULL ? 0 : strlen(s);
	char *copy = (char *)malloc(n + 1);
	if (n > 0)
	{
		memcpy(copy, s, n);
	}
	copy[n] = '\0';
	return copy;
}

void sdk_set_string(char **field, const char *value)
{
	char *copy = sdk_strdup(value);
	free(*field);
	*field = copy;
}

/* Arrays */

static void array_destroy(void *obj)
{
	sdk_array *array = (sdk_array *)obj;
	for (int32_t i = 0; i < array->length; i++)
	{
		sdk_release(array->items[i]);
	}
	free(array->items);
}

static void *array_copy(const void *obj)
{
	const sdk_array *array = (const sdk_array *)obj;
	sdk_array *copy = sdk_array_new(array->elem_type);
	for (int32_t i = 0; i < array->length; i++)
	{
		sdk_array_push(copy, array->elem_type->copy(array->items[i]));
	}
	return copy;
}

const sdk_type SDK_ARRAY_TYPE = { "Array", array_destroy, array_copy };

sdk_array *sdk_array_new(const sdk_type *elem_type)
{
	sdk_array *array = (sdk_array *)sdk_alloc(&SDK_ARRAY_TYPE, sizeof(sdk_array));
	array->elem_type = elem_type;
	return array;
}

void sdk_array_push(sdk_array *array, void *owned_item)
{
	if (array->length == array->capacity)
	{
		array->capacity = array->capacity == 0 ? 4 : array->capacity * 2;
		array->items = (void **)realloc(array->items, sizeof(void *) * (size_t)array->capacity);
	}
	array->items[array->length++] = owned_item;
}

int32_t sdk_array_length(const void *array)
{
	return sdk_type_of(array) == &SDK_ARRAY_TYPE ? ((const sdk_array *)array)->length : 0;
}

void *sdk_array_at(const void *array, int32_t index)
{
	if (index < 0 || index >= sdk_array_length(array))
	{
		return NULL;
	}
	return ((const sdk_array *)array)->items[index];
}

/* String arrays */

static void strings_destroy(void *obj)
{
	sdk_strings *strings = (sdk_strings *)obj;
	for (int32_t i = 0; i < strings->count; i++)
	{
		free(strings->items[i]);
	}
	free(strings->items);
}

static void *strings_copy(const void *obj)
{
	const sdk_strings *strings = (const sdk_strings *)obj;
	sdk_strings *copy = sdk_strings_new();
	for (int32_t i = 0; i < strings->count; i++)
	{
		sdk_strings_push(copy, strings->items[i]);
	}
	return copy;
}

static const sdk_type STRINGS_TYPE = { "StringArray", strings_destroy, strings_copy };

sdk_strings *sdk_strings_new(void)
{
	return (sdk_strings *)sdk_alloc(&STRINGS_TYPE, sizeof(sdk_strings));
}

void sdk_strings_push(sdk_strings *strings, const char *value)
{
	strings->items = (char **)realloc(strings->items, sizeof(char *) * (size_t)(strings->count + 1));
	strings->items[strings->count++] = sdk_strdup(value);
}

/* Exports: handles and arrays (BaseData.cs, BaseDataArray.cs, Wrapper.cs's SCStringArray) */

SDK_EXPORT BOOL32 Native_ReleaseHandle(void *raw_pointer)
{
	if (raw_pointer == NULL)
	{
		return 0;
	}
	sdk_release(raw_pointer);
	return 1;
}

SDK_EXPORT int32_t Native_GetAllocatedDataCount(void)
{
	pthread_mutex_lock(&s_count_lock);
	int32_t count = s_live_objects;
	pthread_mutex_unlock(&s_count_lock);
	return count;
}

SDK_EXPORT int32_t Native_GetArrayLength(void *array)
{
	return sdk_array_length(array);
}

SDK_EXPORT void *Native_CreateArrayElementHandle(void *array, int32_t index)
{
	void *item = sdk_array_at(array, index);
	return item == NULL ? NULL : ((sdk_obj *)item)->type->copy(item);
}

SDK_EXPORT BOOL32 Native_CopyElementToArray(void *array, void *element)
{
	sdk_array *target = (sdk_array *)array;
	if (sdk_type_of(array) != &SDK_ARRAY_TYPE || element == NULL || sdk_type_of(element) != target->elem_type)
	{
		return 0;
	}
	sdk_array_push(target, target->elem_type->copy(element));
	return 1;
}

SDK_EXPORT int32_t Native_GetStringArraySize(void *strings)
{
	return sdk_type_of(strings) == &STRINGS_TYPE ? ((sdk_strings *)strings)->count : 0;
}

SDK_EXPORT const char *Native_GetStringFromArray(void *strings, int32_t index)
{
	if (index < 0 || index >= Native_GetStringArraySize(strings))
	{
		return NULL;
	}
	return ((sdk_strings *)strings)->items[index];
}

/* Callback queue */

typedef struct pending_call
{
	sdk_thunk fn;
	void *ctx;
	void (*free_ctx)(void *);
	struct pending_call *next;
} pending_call;

static pthread_mutex_t s_queue_lock = PTHREAD_MUTEX_INITIALIZER;
static pending_call *s_queue_head;
static pending_call *s_queue_tail;

void sdk_post(sdk_thunk fn, void *ctx, void (*free_ctx)(void *))
{
	pending_call *call = (pending_call *)calloc(1, sizeof(pending_call));
	call->fn = fn;
	call->ctx = ctx;
	call->free_ctx = free_ctx;
	pthread_mutex_lock(&s_queue_lock);
	if (s_queue_tail != NULL)
	{
		s_queue_tail->next = call;
	}
	else
	{
		s_queue_head = call;
	}
	s_queue_tail = call;
	pthread_mutex_unlock(&s_queue_lock);
}

/* Delivers the callbacks queued before this call. Callbacks may make new requests: those are answered by the
 * next Tick. No lock is held while a callback runs. */
void sdk_deliver_pending(void)
{
	pthread_mutex_lock(&s_queue_lock);
	pending_call *call = s_queue_head;
	s_queue_head = NULL;
	s_queue_tail = NULL;
	pthread_mutex_unlock(&s_queue_lock);
	while (call != NULL)
	{
		pending_call *next = call->next;
		call->fn(call->ctx);
		if (call->free_ctx != NULL)
		{
			call->free_ctx(call->ctx);
		}
		free(call);
		call = next;
	}
}

/* Drops the callbacks not delivered yet (ClearPendingAsks). */
void sdk_drop_pending(void)
{
	pthread_mutex_lock(&s_queue_lock);
	pending_call *call = s_queue_head;
	s_queue_head = NULL;
	s_queue_tail = NULL;
	pthread_mutex_unlock(&s_queue_lock);
	while (call != NULL)
	{
		pending_call *next = call->next;
		if (call->free_ctx != NULL)
		{
			call->free_ctx(call->ctx);
		}
		free(call);
		call = next;
	}
}

/* Seed data and clock */

const char *sdk_seed_path(void)
{
	const char *path = getenv("SWIM_SOCIAL_STANDIN_DATA");
	return path != NULL && path[0] != '\0' ? path : NULL;
}

void sdk_seed_each(const char *section, void (*fn)(int argc, char **argv, void *user), void *user)
{
	const char *path = sdk_seed_path();
	FILE *file = path == NULL ? NULL : fopen(path, "r");
	if (file == NULL)
	{
		return;
	}
	char line[1024];
	while (fgets(line, sizeof(line), file) != NULL)
	{
		char *words[17];
		int count = 0;
		for (char *word = strtok(line, " \t\r\n"); word != NULL && count < 17; word = strtok(NULL, " \t\r\n"))
		{
			words[count++] = word;
		}
		if (count > 0 && words[0][0] != '#' && strcmp(words[0], section) == 0)
		{
			fn(count - 1, words + 1, user);
		}
	}
	fclose(file);
}

int64_t sdk_now(void)
{
	return (int64_t)time(NULL);
}

static int32_t s_current_account;

int32_t sdk_current_account(void)
{
	return s_current_account;
}

void sdk_set_current_account(int32_t account_id)
{
	s_current_account = account_id;
}
