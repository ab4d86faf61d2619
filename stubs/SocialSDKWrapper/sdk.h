/* Stand-in for the native half of the social-server SDK (libSocialSDKWrapper) and the server behind it, written
 * from the managed side's calls (001_Swim/src/Swim/Social). It is not the real SDK or server: it keeps what the
 * server keeps in memory and answers each request through the callback the managed side passed, from Tick.
 *
 * This header is the core that every area file shares: handles, arrays, strings, the callback queue and the seed
 * data file. Exports use the C ABI with 4-byte BOOLs and ANSI strings, as the managed DllImports expect. */
#ifndef SDK_H
#define SDK_H

#include <stddef.h>
#include <stdint.h>

#define SDK_EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL32;

/* Every handle given to the managed side starts with a pointer to its type. */
typedef struct sdk_type
{
	const char *name;
	/* Frees what the object owns (not the object itself); may be NULL. */
	void (*destroy)(void *obj);
	/* A new, independent object with the same content; the managed side owns it. */
	void *(*copy)(const void *obj);
} sdk_type;

typedef struct sdk_obj
{
	const sdk_type *type;
} sdk_obj;

/* A zeroed object of the given size and type, counted as live until sdk_release. */
void *sdk_alloc(const sdk_type *type, size_t size);
/* Destroys and frees any handle; NULL is tolerated. Thread-safe (the managed finalizer releases). */
void sdk_release(void *handle);
/* A handle's type, or NULL for a NULL handle. */
const sdk_type *sdk_type_of(const void *handle);

/* An array of owned elements of one type. */
typedef struct sdk_array
{
	sdk_obj hdr;
	const sdk_type *elem_type;
	int32_t length;
	int32_t capacity;
	void **items;
} sdk_array;

extern const sdk_type SDK_ARRAY_TYPE;
sdk_array *sdk_array_new(const sdk_type *elem_type);
/* Appends an element the array then owns. */
void sdk_array_push(sdk_array *array, void *owned_item);
/* The array's element at index, or NULL (the array may be a NULL handle). */
void *sdk_array_at(const void *array, int32_t index);
int32_t sdk_array_length(const void *array);

/* A read-only array of strings (SCStringArray). */
typedef struct sdk_strings
{
	sdk_obj hdr;
	int32_t count;
	char **items;
} sdk_strings;

sdk_strings *sdk_strings_new(void);
void sdk_strings_push(sdk_strings *strings, const char *value);

/* A heap copy of s ("" for NULL). */
char *sdk_strdup(const char *s);
/* Replaces *field with a copy of value. */
void sdk_set_string(char **field, const char *value);

/* Queues fn(ctx) to run in the next Tick, on the thread that calls Tick. ctx is freed with free_ctx after the
 * call (free_ctx may be NULL). Thread-safe. */
typedef void (*sdk_thunk)(void *ctx);
void sdk_post(sdk_thunk fn, void *ctx, void (*free_ctx)(void *));
/* Runs the queued callbacks (from Tick); new posts made by them wait for the next call. */
void sdk_deliver_pending(void);
/* Drops the queued callbacks without running them. */
void sdk_drop_pending(void);

/* The path of the seed data file, from the environment variable SWIM_SOCIAL_STANDIN_DATA, or NULL. Its lines are
 * "section key value..." records; each area reads its own sections with sdk_seed_each. */
const char *sdk_seed_path(void);
/* Calls fn for each line of the seed file whose first word is section, with the rest of the line split on
 * whitespace (at most 16 words; a word may not contain spaces). */
void sdk_seed_each(const char *section, void (*fn)(int argc, char **argv, void *user), void *user);

/* The server's clock in whole seconds since 1970 (UTC). */
int64_t sdk_now(void);

/* The account id of the player checked in on this device (0 before a check-in). */
int32_t sdk_current_account(void);
void sdk_set_current_account(int32_t account_id);

/* The server's players (players_table.c), kept for the life of the process. The seed file's lines
 * "player <account> <name> [<network type> <network id>]..." add players before the first use. */
typedef struct sdk_network_link
{
	uint8_t type;
	char *id;
} sdk_network_link;

typedef struct sdk_player
{
	int32_t account_id;
	/* The device the account last checked in from (0: none). */
	int32_t device_id;
	char *name;
	char *state;
	char *custom_data;
	char *package;
	BOOL32 present;
	int32_t network_count;
	sdk_network_link *networks;
} sdk_player;

/* The player with this account id, or NULL. */
sdk_player *sdk_player_get(int32_t account);
/* A new player with the next free account id. */
sdk_player *sdk_player_new(void);
int32_t sdk_player_count(void);
sdk_player *sdk_player_at(int32_t index);
/* The player linked to this network identity, or NULL. */
sdk_player *sdk_player_find_network(uint8_t type, const char *id);
/* The player's id for a network type, or NULL. */
const char *sdk_player_network_id(const sdk_player *player, uint8_t type);
/* Links the identity to the player, replacing the player's id of that type. */
void sdk_player_add_network(sdk_player *player, uint8_t type, const char *id);
/* Unlinks the identity; false when the player did not have it. */
BOOL32 sdk_player_remove_network(sdk_player *player, uint8_t type, const char *id);

/* SCPlayerData: a handle holding a copy of a player record (accessors in the players area). */
typedef struct sdk_player_data
{
	sdk_obj hdr;
	sdk_player player;
} sdk_player_data;
extern const sdk_type SDK_PLAYER_DATA_TYPE;
/* A new SCPlayerData handle with a copy of the record (an empty record for NULL). */
sdk_player_data *sdk_player_data_new(const sdk_player *player);

/* SCNetworkData: a handle holding one network identity. */
typedef struct sdk_network_data
{
	sdk_obj hdr;
	uint8_t type;
	char *id;
} sdk_network_data;
extern const sdk_type SDK_NETWORK_DATA_TYPE;
sdk_network_data *sdk_network_data_new(uint8_t type, const char *id);
/* A new array (SDK_ARRAY_TYPE of SCNetworkData) of the player's network identities. */
sdk_array *sdk_player_networks_array(const sdk_player *player);

/* Listeners (Register* exports) are dropped by ClearListeners: an area that keeps listeners registers here,
 * once, the function that forgets them (lifecycle.c). */
void sdk_add_listener_clearer(void (*clear)(void));

/* Players' requests and data objects (players.c). */
/* Queues a request's answer for the next Tick: fn(ask_id, label, succeeded), or fn(ask_id, label, data, succeeded)
 * handing the handle data over to the managed side (released if the answer is dropped). */
void sdk_answer_status(void *fn, uint32_t ask_id, const char *label, BOOL32 succeeded);
void sdk_answer_data(void *fn, uint32_t ask_id, const char *label, void *data, BOOL32 succeeded);
/* The checked-in player, or NULL before a check-in. */
sdk_player *sdk_checked_in_player(void);
/* A new array of SCPlayerData: the known players with these account ids or linked to the identities of the
 * SCNetworkData array networks (which may be NULL), each once. */
sdk_array *sdk_players_of_request(const int32_t *account_ids, int32_t count, const void *networks);
/* SCPlayerDataMap: a new, empty map handle, and a copy of a player put into it. */
void *sdk_player_map_new(void);
void sdk_player_map_add(void *map, const sdk_player *player);

/* Friends (friends.c): friendships are mutual. */
BOOL32 sdk_are_friends(int32_t account, int32_t other);

/* Messages (messages.c): a message from account from (0: the server) to account to. A durable one waits in the
 * recipient's inbox until deleted; every one reaches the message listener when to is the checked-in player. */
void sdk_message_send(int32_t to, int32_t from, const char *title, const char *body, BOOL32 durable);

/* Tournaments (tournaments.c): closes the rooms whose round has ended, sending their players the round's results. */
void tournaments_close_rounds(void);

#endif
