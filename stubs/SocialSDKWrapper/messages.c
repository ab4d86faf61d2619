/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (NativeMessageFunctions.cs, Wrapper.cs's SCMessage). It is a plain stand-in of a game's server, not a rebuild: it
 * keeps each player's inbox in memory and answers each request once, from Tick, through the callback the managed
 * side passed, with results computed from the requests it was given.
 *
 * Data object: SCMessage (Id, sender AccountId, Title = the topic, Body, TimeStamp in server seconds, IsDurable),
 * and the array Native_CreateSCUMessageDataArray / Native_SCUMessageDataArray_AddMessage build.
 * Requests: SendMessages (to accounts), SendMessagesToFriends, GetMessages, DeleteMessages; each needs a checked-in
 * account. A durable message waits in the recipient's inbox; GetMessages hands over the inbox, and DeleteMessages
 * deletes the messages GetMessages has handed over. A message to the checked-in player also reaches the listener
 * of RegisterGetMessagesListener; a message that is not durable reaches no one else. */
#include "sdk.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* SCMessage */

typedef struct message_data
{
	sdk_obj hdr;
	char *id;
	uint32_t account;
	char *title;
	char *body;
	uint64_t time_stamp;
	BOOL32 durable;
} message_data;

static void message_destroy(void *obj)
{
	message_data *message = (message_data *)obj;
	free(message->id);
	free(message->title);
	free(message->body);
}

static void *message_copy(const void *obj);

static const sdk_type MESSAGE_TYPE = { "SCMessage", message_destroy, message_copy };

static message_data *message_new(const char *id, uint32_t account, const char *title, const char *body,
	uint64_t time_stamp, BOOL32 durable)
{
	message_data *message = (message_data *)sdk_alloc(&MESSAGE_TYPE, sizeof(message_data));
	message->id = sdk_strdup(id);
	message->account = account;
	message->title = sdk_strdup(title);
	message->body = sdk_strdup(body);
	message->time_stamp = time_stamp;
	message->durable = durable != 0;
	return message;
}

static void *message_copy(const void *obj)
{
	const message_data *m = (const message_data *)obj;
	return message_new(m->id, m->account, m->title, m->body, m->time_stamp, m->durable);
}

static message_data *as_message(void *handle)
{
	return sdk_type_of(handle) == &MESSAGE_TYPE ? (message_data *)handle : NULL;
}

SDK_EXPORT void *Native_CreateSCUMessageDataArray(void)
{
	return sdk_array_new(&MESSAGE_TYPE);
}

/* A message to send: Topic is its title; the server gives it its id, sender and time when it is sent. */
SDK_EXPORT void Native_SCUMessageDataArray_AddMessage(void *array, const char *topic, const char *body, BOOL32 durable)
{
	if (sdk_type_of(array) == &SDK_ARRAY_TYPE && ((sdk_array *)array)->elem_type == &MESSAGE_TYPE)
	{
		sdk_array_push((sdk_array *)array, message_new("", 0, topic, body, 0, durable));
	}
}

SDK_EXPORT void Native_SCMessage_SetId(void *handle, const char *id)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		sdk_set_string(&message->id, id);
	}
}

SDK_EXPORT const char *Native_SCMessage_GetId(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? NULL : message->id;
}

SDK_EXPORT void Native_SCMessage_SetAccountId(void *handle, uint32_t account)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		message->account = account;
	}
}

SDK_EXPORT uint32_t Native_SCMessage_GetAccountId(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? 0 : message->account;
}

SDK_EXPORT void Native_SCMessage_SetTitle(void *handle, const char *title)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		sdk_set_string(&message->title, title);
	}
}

SDK_EXPORT const char *Native_SCMessage_GetTitle(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? NULL : message->title;
}

SDK_EXPORT void Native_SCMessage_SetBody(void *handle, const char *body)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		sdk_set_string(&message->body, body);
	}
}

SDK_EXPORT const char *Native_SCMessage_GetBody(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? NULL : message->body;
}

SDK_EXPORT void Native_SCMessage_SetTimeStamp(void *handle, uint64_t time_stamp)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		message->time_stamp = time_stamp;
	}
}

SDK_EXPORT uint64_t Native_SCMessage_GetTimeStamp(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? 0 : message->time_stamp;
}

SDK_EXPORT void Native_SCMessage_SetIsDurable(void *handle, BOOL32 durable)
{
	message_data *message = as_message(handle);
	if (message != NULL)
	{
		message->durable = durable != 0;
	}
}

SDK_EXPORT BOOL32 Native_SCMessage_GetIsDurable(void *handle)
{
	message_data *message = as_message(handle);
	return message == NULL ? 0 : message->durable;
}

/* Inboxes: the durable messages waiting for each account (kept as plain records, not handles). */

typedef struct inbox_entry
{
	int32_t to;
	BOOL32 handed_over;
	char *id;
	int32_t from;
	char *title;
	char *body;
	uint64_t time_stamp;
} inbox_entry;

static inbox_entry *s_inbox;
static int32_t s_inbox_count;
static uint32_t s_last_message_id;

typedef void (*message_listener)(const char *label, void *message, BOOL32 succeeded);
static char *s_listener_label;
static void *s_listener;

/* The listener's message handle; it becomes the managed side's when the listener runs. */
static void pushed_free(void *ctx)
{
	sdk_release(*(void **)ctx);
	free(ctx);
}

static void deliver_to_listener(void *ctx)
{
	void *message = *(void **)ctx;
	if (s_listener != NULL)
	{
		*(void **)ctx = NULL;
		((message_listener)s_listener)(s_listener_label, message, 1);
	}
}

void sdk_message_send(int32_t to, int32_t from, const char *title, const char *body, BOOL32 durable)
{
	char id[16];
	snprintf(id, sizeof(id), "%u", ++s_last_message_id);
	uint64_t now = (uint64_t)sdk_now();
	if (to != 0 && to == sdk_current_account() && s_listener != NULL)
	{
		void **ctx = (void **)malloc(sizeof(void *));
		*ctx = message_new(id, (uint32_t)from, title, body, now, durable);
		sdk_post(deliver_to_listener, ctx, pushed_free);
	}
	if (durable)
	{
		s_inbox = (inbox_entry *)realloc(s_inbox, sizeof(inbox_entry) * (size_t)(s_inbox_count + 1));
		inbox_entry *entry = &s_inbox[s_inbox_count++];
		entry->to = to;
		entry->handed_over = 0;
		entry->id = sdk_strdup(id);
		entry->from = from;
		entry->title = sdk_strdup(title);
		entry->body = sdk_strdup(body);
		entry->time_stamp = now;
	}
}

/* Sends every message of the array to each recipient; fails, sending nothing, when a recipient is unknown. */
static BOOL32 send_all(const sdk_player *sender, const int32_t *recipients, int32_t count, void *messages)
{
	for (int32_t i = 0; i < count; i++)
	{
		if (sdk_player_get(recipients[i]) == NULL)
		{
			return 0;
		}
	}
	for (int32_t i = 0; i < count; i++)
	{
		for (int32_t m = 0; m < sdk_array_length(messages); m++)
		{
			message_data *message = as_message(sdk_array_at(messages, m));
			if (message != NULL)
			{
				sdk_message_send(recipients[i], sender->account_id, message->title, message->body, message->durable);
			}
		}
	}
	return 1;
}

/* Requests */

SDK_EXPORT void SendMessages(uint32_t ask_id, const int32_t *account_ids, int32_t account_count, const char *label,
	void *callback, void *messages)
{
	sdk_player *player = sdk_checked_in_player();
	BOOL32 sent = player != NULL && send_all(player, account_ids, account_ids == NULL ? 0 : account_count, messages);
	sdk_answer_status(callback, ask_id, label, sent);
}

SDK_EXPORT void SendMessagesToFriends(uint32_t ask_id, const char *label, void *callback, void *messages)
{
	sdk_player *player = sdk_checked_in_player();
	int32_t *friends = NULL;
	int32_t count = 0;
	for (int32_t i = 0; player != NULL && i < sdk_player_count(); i++)
	{
		int32_t other = sdk_player_at(i)->account_id;
		if (sdk_are_friends(player->account_id, other))
		{
			friends = (int32_t *)realloc(friends, sizeof(int32_t) * (size_t)(count + 1));
			friends[count++] = other;
		}
	}
	BOOL32 sent = player != NULL && send_all(player, friends, count, messages);
	free(friends);
	sdk_answer_status(callback, ask_id, label, sent);
}

/* The checked-in player's inbox, oldest first; these messages count as handed over. */
SDK_EXPORT void GetMessages(uint32_t ask_id, const char *label, void *callback)
{
	/* The results of the rounds that have ended are in the inboxes first. */
	tournaments_close_rounds();
	sdk_player *player = sdk_checked_in_player();
	sdk_array *messages = player == NULL ? NULL : sdk_array_new(&MESSAGE_TYPE);
	for (int32_t i = 0; messages != NULL && i < s_inbox_count; i++)
	{
		if (s_inbox[i].to == player->account_id)
		{
			inbox_entry *entry = &s_inbox[i];
			entry->handed_over = 1;
			sdk_array_push(messages, message_new(entry->id, (uint32_t)entry->from, entry->title, entry->body,
				entry->time_stamp, 1));
		}
	}
	sdk_answer_data(callback, ask_id, label, messages, player != NULL);
}

/* Deletes the checked-in player's messages that GetMessages has handed over; newer ones stay. */
SDK_EXPORT void DeleteMessages(uint32_t ask_id, const char *label, void *callback)
{
	sdk_player *player = sdk_checked_in_player();
	int32_t kept = 0;
	for (int32_t i = 0; i < s_inbox_count; i++)
	{
		if (player != NULL && s_inbox[i].to == player->account_id && s_inbox[i].handed_over)
		{
			free(s_inbox[i].id);
			free(s_inbox[i].title);
			free(s_inbox[i].body);
		}
		else
		{
			s_inbox[kept++] = s_inbox[i];
		}
	}
	s_inbox_count = kept;
	sdk_answer_status(callback, ask_id, label, player != NULL);
}

/* ClearListeners forgets it. */
static void listener_clear(void)
{
	s_listener = NULL;
}

SDK_EXPORT void RegisterGetMessagesListener(const char *label, void *callback)
{
	static int s_clearer_added;
	if (!s_clearer_added)
	{
		s_clearer_added = 1;
		sdk_add_listener_clearer(listener_clear);
	}
	sdk_set_string(&s_listener_label, label);
	s_listener = callback;
}
