/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (NativeFriendsFunctions.cs). It is a plain stand-in of a game's server, not a rebuild: it keeps the friendships
 * between the players of players_table.c in memory (a friendship is mutual) and answers each request once, from
 * Tick, through the callback the managed side passed, with results computed from the requests it was given.
 *
 * Requests: AddFriends (by account id or linked network identity), RemoveFriends, GetFriends; each needs a
 * checked-in account. Listeners: RegisterFriendBecameOnline / Offline / StateModified, told when a friend of the
 * checked-in player comes online, goes offline or changes state (sdk_friends_presence_changed/state_changed).
 */
#include "sdk.h"

#include <stdlib.h>
#include <string.h>

typedef struct friendship
{
	int32_t first;
	int32_t second;
} friendship;

static friendship *s_friendships;
static int32_t s_friendship_count;

static int32_t friendship_index(int32_t account, int32_t other)
{
	for (int32_t i = 0; i < s_friendship_count; i++)
	{
		if ((s_friendships[i].first == account && s_friendships[i].second == other)
			|| (s_friendships[i].first == other && s_friendships[i].second == account))
		{
			return i;
		}
	}
	return -1;
}

static void befriend(int32_t account, int32_t other)
{
	if (account == other || friendship_index(account, other) >= 0)
	{
		return;
	}
	s_friendships = (friendship *)realloc(s_friendships, sizeof(friendship) * (size_t)(s_friendship_count + 1));
	s_friendships[s_friendship_count].first = account;
	s_friendships[s_friendship_count].second = other;
	s_friendship_count++;
}

BOOL32 sdk_are_friends(int32_t account, int32_t other)
{
	return friendship_index(account, other) >= 0;
}

/* Requests */

/* The players given by account id or network identity become friends of the checked-in player; the answer lists
 * them (unknown ones and the player itself are left out). */
SDK_EXPORT void AddFriends(uint32_t ask_id, const char *label, void *callback, const int32_t *account_ids,
	int32_t account_count, void *network_array)
{
	sdk_player *player = sdk_checked_in_player();
	sdk_array *friends = NULL;
	if (player != NULL)
	{
		sdk_array *found = sdk_players_of_request(account_ids, account_count, network_array);
		friends = sdk_array_new(&SDK_PLAYER_DATA_TYPE);
		for (int32_t i = 0; i < found->length; i++)
		{
			sdk_player_data *data = (sdk_player_data *)found->items[i];
			if (data->player.account_id != player->account_id)
			{
				befriend(player->account_id, data->player.account_id);
				sdk_array_push(friends, sdk_player_data_new(&data->player));
			}
		}
		sdk_release(found);
	}
	sdk_answer_data(callback, ask_id, label, friends, player != NULL);
}

SDK_EXPORT void RemoveFriends(uint32_t ask_id, const char *label, void *callback, const int32_t *account_ids,
	int32_t account_count)
{
	sdk_player *player = sdk_checked_in_player();
	for (int32_t i = 0; player != NULL && account_ids != NULL && i < account_count; i++)
	{
		int32_t index = friendship_index(player->account_id, account_ids[i]);
		if (index >= 0)
		{
			s_friendships[index] = s_friendships[--s_friendship_count];
		}
	}
	sdk_answer_status(callback, ask_id, label, player != NULL);
}

/* The checked-in player's friends as they are now (name, presence, state, custom data, networks). */
SDK_EXPORT void GetFriends(uint32_t ask_id, const char *label, void *callback)
{
	sdk_player *player = sdk_checked_in_player();
	sdk_array *friends = player == NULL ? NULL : sdk_array_new(&SDK_PLAYER_DATA_TYPE);
	for (int32_t i = 0; friends != NULL && i < s_friendship_count; i++)
	{
		int32_t other = s_friendships[i].first == player->account_id ? s_friendships[i].second
			: s_friendships[i].second == player->account_id ? s_friendships[i].first : 0;
		if (other != 0 && sdk_player_get(other) != NULL)
		{
			sdk_array_push(friends, sdk_player_data_new(sdk_player_get(other)));
		}
	}
	sdk_answer_data(callback, ask_id, label, friends, player != NULL);
}

/* Listeners */

typedef void (*presence_listener)(const char *label, int32_t account_id, BOOL32 succeeded);
typedef void (*state_listener)(const char *label, int32_t account_id, const char *new_state, BOOL32 succeeded);

typedef struct listener
{
	char *label;
	void *fn;
} listener;

static listener s_online;
static listener s_offline;
static listener s_state_modified;

/* ClearListeners forgets them. */
static void listeners_clear(void)
{
	s_online.fn = NULL;
	s_offline.fn = NULL;
	s_state_modified.fn = NULL;
}

static void listener_set(listener *target, const char *label, void *fn)
{
	static int s_clearer_added;
	if (!s_clearer_added)
	{
		s_clearer_added = 1;
		sdk_add_listener_clearer(listeners_clear);
	}
	sdk_set_string(&target->label, label);
	target->fn = fn;
}

SDK_EXPORT void RegisterFriendBecameOnline(const char *label, void *callback)
{
	listener_set(&s_online, label, callback);
}

SDK_EXPORT void RegisterFriendBecameOffline(const char *label, void *callback)
{
	listener_set(&s_offline, label, callback);
}

SDK_EXPORT void RegisterFriendStateModified(const char *label, void *callback)
{
	listener_set(&s_state_modified, label, callback);
}

/* One notification, with copies of what it tells, for the next Tick. */
typedef struct notification
{
	listener *to;
	int32_t account_id;
	char *state;
} notification;

static void notification_free(void *ctx)
{
	free(((notification *)ctx)->state);
	free(ctx);
}

static void deliver_presence(void *ctx)
{
	notification *n = (notification *)ctx;
	if (n->to->fn != NULL)
	{
		((presence_listener)n->to->fn)(n->to->label, n->account_id, 1);
	}
}

static void deliver_state(void *ctx)
{
	notification *n = (notification *)ctx;
	if (n->to->fn != NULL)
	{
		((state_listener)n->to->fn)(n->to->label, n->account_id, n->state, 1);
	}
}

static void notify(listener *to, sdk_thunk deliver, int32_t account_id, const char *state)
{
	int32_t current = sdk_current_account();
	if (to->fn == NULL || current == 0 || !sdk_are_friends(current, account_id))
	{
		return;
	}
	notification *n = (notification *)calloc(1, sizeof(notification));
	n->to = to;
	n->account_id = account_id;
	n->state = sdk_strdup(state);
	sdk_post(deliver, n, notification_free);
}

void sdk_friends_presence_changed(int32_t account)
{
	sdk_player *player = sdk_player_get(account);
	if (player != NULL)
	{
		notify(player->present ? &s_online : &s_offline, deliver_presence, account, NULL);
	}
}

void sdk_friends_state_changed(int32_t account)
{
	sdk_player *player = sdk_player_get(account);
	if (player != NULL)
	{
		notify(&s_state_modified, deliver_state, account, player->state);
	}
}
