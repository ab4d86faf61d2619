/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (Wrapper.cs, NativePlayerProfileFunctions.cs, SetState in NativeCheckInFunctions.cs). It is a plain stand-in of a
 * game's server, not a rebuild: it keeps in memory what the server keeps for players (the players table of
 * checkin.c, and each account's data package here) and answers each request once, from Tick, through the callback
 * the managed side passed, with results computed from the requests it was given.
 *
 * Data objects: SCPackageData, SCPlayerData (with its networks map), SCNetworkData, SCPlayerDataMap.
 * Requests: SetUserName, SetCustomData, GetCustomData, SetState, GetPlayerData, SendPackage, GetPackages, GetPackage.
 * Every request needs a checked-in account; before a check-in it answers unsuccessful with no data.
 *
 * Seed data (the file named by SWIM_SOCIAL_STANDIN_DATA), one player per line, words without spaces:
 *   player <account> <name> [online|offline] [state] [custom-data]
 *   network <account> <network-type> <network-id>
 * e.g. "player 2 Bob online playing {"level":3}" and "network 2 1 fb-1002": account 2, named Bob, present, in state
 * "playing", with that custom data and a Facebook (type 1) link. Omitted words leave the player offline with empty
 * state and custom data. */
#include "sdk.h"

#include <stdlib.h>
#include <string.h>

/* Answers: a request's callback, queued for the next Tick with its label copied. A handle passed with it becomes
 * the managed side's when the callback runs; if the answer is dropped (ClearPendingAsks) it is released. */

typedef void (*status_callback)(uint32_t ask_id, const char *label, BOOL32 succeeded);
typedef void (*data_callback)(uint32_t ask_id, const char *label, void *data, BOOL32 succeeded);

typedef struct answer
{
	void *fn;
	uint32_t ask_id;
	char *label;
	void *data;
	BOOL32 succeeded;
} answer;

static void answer_free(void *ctx)
{
	answer *a = (answer *)ctx;
	free(a->label);
	sdk_release(a->data);
	free(a);
}

static void deliver_status(void *ctx)
{
	answer *a = (answer *)ctx;
	((status_callback)a->fn)(a->ask_id, a->label, a->succeeded);
}

static void deliver_data(void *ctx)
{
	answer *a = (answer *)ctx;
	void *data = a->data;
	a->data = NULL;
	((data_callback)a->fn)(a->ask_id, a->label, data, a->succeeded);
}

static answer *answer_new(void *fn, uint32_t ask_id, const char *label, void *data, BOOL32 succeeded)
{
	answer *a = (answer *)calloc(1, sizeof(answer));
	a->fn = fn;
	a->ask_id = ask_id;
	a->label = sdk_strdup(label);
	a->data = data;
	a->succeeded = succeeded != 0;
	return a;
}

void sdk_answer_status(void *fn, uint32_t ask_id, const char *label, BOOL32 succeeded)
{
	if (fn != NULL)
	{
		sdk_post(deliver_status, answer_new(fn, ask_id, label, NULL, succeeded), answer_free);
	}
}

void sdk_answer_data(void *fn, uint32_t ask_id, const char *label, void *data, BOOL32 succeeded)
{
	if (fn != NULL)
	{
		sdk_post(deliver_data, answer_new(fn, ask_id, label, data, succeeded), answer_free);
	}
	else
	{
		sdk_release(data);
	}
}

sdk_player *sdk_checked_in_player(void)
{
	int32_t account = sdk_current_account();
	return account == 0 ? NULL : sdk_player_get(account);
}

sdk_array *sdk_players_of_request(const int32_t *account_ids, int32_t count, const void *networks)
{
	sdk_array *found = sdk_array_new(&SDK_PLAYER_DATA_TYPE);
	int32_t network_count = sdk_array_length(networks);
	for (int32_t i = 0; i < count + network_count; i++)
	{
		sdk_player *player;
		if (i < count)
		{
			player = account_ids == NULL ? NULL : sdk_player_get(account_ids[i]);
		}
		else
		{
			const sdk_network_data *network = (const sdk_network_data *)sdk_array_at(networks, i - count);
			player = sdk_type_of(network) == &SDK_NETWORK_DATA_TYPE ? sdk_player_find_network(network->type, network->id) : NULL;
		}
		int32_t seen = 0;
		for (int32_t j = 0; player != NULL && j < found->length; j++)
		{
			seen |= ((sdk_player_data *)found->items[j])->player.account_id == player->account_id;
		}
		if (player != NULL && !seen)
		{
			sdk_array_push(found, sdk_player_data_new(player));
		}
	}
	return found;
}

/* SCNetworkData (the record is players_table.c's) */

static sdk_network_data *as_network(void *handle)
{
	return sdk_type_of(handle) == &SDK_NETWORK_DATA_TYPE ? (sdk_network_data *)handle : NULL;
}

SDK_EXPORT void *Native_CreateSCUNetworkData(void)
{
	return sdk_network_data_new(0, "");
}

/* ArraySize only reserves room: elements are added afterwards through Native_CopyElementToArray. */
SDK_EXPORT void *Native_CreateSCUNetworkDataArray(int32_t array_size)
{
	(void)array_size;
	return sdk_array_new(&SDK_NETWORK_DATA_TYPE);
}

SDK_EXPORT void Native_SCNetworkData_SetNetworkType(void *handle, uint8_t type)
{
	sdk_network_data *network = as_network(handle);
	if (network != NULL)
	{
		network->type = type;
	}
}

SDK_EXPORT uint8_t Native_SCNetworkData_GetNetworkType(void *handle)
{
	sdk_network_data *network = as_network(handle);
	return network == NULL ? 0 : network->type;
}

SDK_EXPORT void Native_SCNetworkData_SetNetworkId(void *handle, const char *id)
{
	sdk_network_data *network = as_network(handle);
	if (network != NULL)
	{
		sdk_set_string(&network->id, id);
	}
}

SDK_EXPORT const char *Native_SCNetworkData_GetNetworkId(void *handle)
{
	sdk_network_data *network = as_network(handle);
	return network == NULL ? NULL : network->id;
}

/* SCPlayerData (the record is players_table.c's) */

static sdk_player *as_player(void *handle)
{
	return sdk_type_of(handle) == &SDK_PLAYER_DATA_TYPE ? &((sdk_player_data *)handle)->player : NULL;
}

SDK_EXPORT void *Native_CreateSCUPlayerkData(void)
{
	return sdk_player_data_new(NULL);
}

SDK_EXPORT void *Native_GetNetworksMap(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? NULL : sdk_player_networks_array(player);
}

SDK_EXPORT void Native_SCPlayerData_SetAccountId(void *handle, uint32_t account)
{
	sdk_player *player = as_player(handle);
	if (player != NULL)
	{
		player->account_id = (int32_t)account;
	}
}

SDK_EXPORT uint32_t Native_SCPlayerData_GetAccountId(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? 0 : (uint32_t)player->account_id;
}

SDK_EXPORT void Native_SCPlayerData_SetPlayerName(void *handle, const char *name)
{
	sdk_player *player = as_player(handle);
	if (player != NULL)
	{
		sdk_set_string(&player->name, name);
	}
}

SDK_EXPORT const char *Native_SCPlayerData_GetPlayerName(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? NULL : player->name;
}

SDK_EXPORT void Native_SCPlayerData_SetCustomData(void *handle, const char *custom_data)
{
	sdk_player *player = as_player(handle);
	if (player != NULL)
	{
		sdk_set_string(&player->custom_data, custom_data);
	}
}

SDK_EXPORT const char *Native_SCPlayerData_GetCustomData(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? NULL : player->custom_data;
}

SDK_EXPORT void Native_SCPlayerData_SetIsPresent(void *handle, BOOL32 present)
{
	sdk_player *player = as_player(handle);
	if (player != NULL)
	{
		player->present = present != 0;
	}
}

SDK_EXPORT BOOL32 Native_SCPlayerData_GetIsPresent(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? 0 : player->present;
}

SDK_EXPORT void Native_SCPlayerData_SetState(void *handle, const char *state)
{
	sdk_player *player = as_player(handle);
	if (player != NULL)
	{
		sdk_set_string(&player->state, state);
	}
}

SDK_EXPORT const char *Native_SCPlayerData_GetState(void *handle)
{
	sdk_player *player = as_player(handle);
	return player == NULL ? NULL : player->state;
}

/* SCPlayerDataMap: players looked up by account id (the players of a GetScores answer). */

typedef struct player_map
{
	sdk_obj hdr;
	sdk_array *players;
} player_map;

static void player_map_destroy(void *obj)
{
	sdk_release(((player_map *)obj)->players);
}

static void *player_map_copy(const void *obj);

static const sdk_type PLAYER_MAP_TYPE = { "SCPlayerDataMap", player_map_destroy, player_map_copy };

void *sdk_player_map_new(void)
{
	player_map *map = (player_map *)sdk_alloc(&PLAYER_MAP_TYPE, sizeof(player_map));
	map->players = sdk_array_new(&SDK_PLAYER_DATA_TYPE);
	return map;
}

static void *player_map_copy(const void *obj)
{
	player_map *copy = (player_map *)sdk_player_map_new();
	sdk_release(copy->players);
	copy->players = (sdk_array *)SDK_ARRAY_TYPE.copy(((const player_map *)obj)->players);
	return copy;
}

void sdk_player_map_add(void *map, const sdk_player *player)
{
	if (sdk_type_of(map) == &PLAYER_MAP_TYPE && player != NULL)
	{
		sdk_array_push(((player_map *)map)->players, sdk_player_data_new(player));
	}
}

SDK_EXPORT void *Native_SCUPlayerDataMap_GetCopyWithID(void *handle, int32_t account)
{
	int32_t count = sdk_type_of(handle) == &PLAYER_MAP_TYPE ? ((player_map *)handle)->players->length : 0;
	for (int32_t i = 0; i < count; i++)
	{
		sdk_player_data *data = (sdk_player_data *)((player_map *)handle)->players->items[i];
		if (data->player.account_id == account)
		{
			return sdk_player_data_new(&data->player);
		}
	}
	return NULL;
}

/* SCPackageData */

typedef struct package_data
{
	sdk_obj hdr;
	uint32_t account;
	char *package;
} package_data;

static void package_destroy(void *obj)
{
	free(((package_data *)obj)->package);
}

static void *package_copy(const void *obj);

static const sdk_type PACKAGE_DATA_TYPE = { "SCPackageData", package_destroy, package_copy };

static package_data *package_new(uint32_t account, const char *package)
{
	package_data *data = (package_data *)sdk_alloc(&PACKAGE_DATA_TYPE, sizeof(package_data));
	data->account = account;
	data->package = sdk_strdup(package);
	return data;
}

static void *package_copy(const void *obj)
{
	const package_data *data = (const package_data *)obj;
	return package_new(data->account, data->package);
}

static package_data *as_package(void *handle)
{
	return sdk_type_of(handle) == &PACKAGE_DATA_TYPE ? (package_data *)handle : NULL;
}

SDK_EXPORT void *Native_CreateSCUPackage(void)
{
	return package_new(0, "");
}

/* ArraySize only reserves room: elements are added afterwards through Native_CopyElementToArray. */
SDK_EXPORT void *Native_CreateSCUPackageArray(int32_t array_size)
{
	(void)array_size;
	return sdk_array_new(&PACKAGE_DATA_TYPE);
}

SDK_EXPORT void Native_SCPackageData_SetAccountId(void *handle, uint32_t account)
{
	package_data *data = as_package(handle);
	if (data != NULL)
	{
		data->account = account;
	}
}

SDK_EXPORT uint32_t Native_SCPackageData_GetAccountId(void *handle)
{
	package_data *data = as_package(handle);
	return data == NULL ? 0 : data->account;
}

SDK_EXPORT void Native_SCPackageData_SetPackage(void *handle, const char *package)
{
	package_data *data = as_package(handle);
	if (data != NULL)
	{
		sdk_set_string(&data->package, package);
	}
}

SDK_EXPORT const char *Native_SCPackageData_GetPackage(void *handle)
{
	package_data *data = as_package(handle);
	return data == NULL ? NULL : data->package;
}

/* Requests: the checked-in player's name, custom data, state and package; other players' data and packages. */

SDK_EXPORT void SetUserName(uint32_t ask_id, const char *new_name, void *callback)
{
	sdk_player *player = sdk_checked_in_player();
	if (player != NULL)
	{
		sdk_set_string(&player->name, new_name);
	}
	sdk_answer_status(callback, ask_id, "", player != NULL);
}

SDK_EXPORT void SetCustomData(uint32_t ask_id, const char *custom_data, void *callback)
{
	sdk_player *player = sdk_checked_in_player();
	if (player != NULL)
	{
		sdk_set_string(&player->custom_data, custom_data);
	}
	sdk_answer_status(callback, ask_id, "", player != NULL);
}

SDK_EXPORT const char *GetCustomData(void)
{
	sdk_player *player = sdk_checked_in_player();
	return player == NULL ? NULL : player->custom_data;
}

SDK_EXPORT void SetState(uint32_t ask_id, const char *label, void *callback, const char *state)
{
	sdk_player *player = sdk_checked_in_player();
	if (player != NULL)
	{
		sdk_set_string(&player->state, state);
		sdk_friends_state_changed(player->account_id);
	}
	sdk_answer_status(callback, ask_id, label, player != NULL);
}

/* The players with these account ids and these network identities (each once; unknown ones left out). */
SDK_EXPORT void GetPlayerData(uint32_t ask_id, const char *label, void *callback, const int32_t *account_ids,
	int32_t account_count, void *network_array)
{
	sdk_player *player = sdk_checked_in_player();
	void *players = player == NULL ? NULL : sdk_players_of_request(account_ids, account_count, network_array);
	sdk_answer_data(callback, ask_id, label, players, player != NULL);
}

SDK_EXPORT void SendPackage(uint32_t ask_id, const char *label, void *callback, const char *package_content)
{
	sdk_player *player = sdk_checked_in_player();
	if (player != NULL)
	{
		sdk_set_string(&player->package, package_content);
	}
	sdk_answer_status(callback, ask_id, label, player != NULL);
}

/* The packages of these accounts; an account that never sent one (or is unknown) is left out. */
SDK_EXPORT void GetPackages(uint32_t ask_id, const char *label, void *callback, const int32_t *account_ids,
	int32_t account_count)
{
	sdk_player *player = sdk_checked_in_player();
	sdk_array *packages = player == NULL ? NULL : sdk_array_new(&PACKAGE_DATA_TYPE);
	for (int32_t i = 0; packages != NULL && account_ids != NULL && i < account_count; i++)
	{
		sdk_player *owner = sdk_player_get(account_ids[i]);
		if (owner != NULL && owner->package[0] != '\0')
		{
			sdk_array_push(packages, package_new((uint32_t)owner->account_id, owner->package));
		}
	}
	sdk_answer_data(callback, ask_id, label, packages, player != NULL);
}

SDK_EXPORT void GetPackage(uint32_t ask_id, const char *label, void *callback, int32_t account_id)
{
	GetPackages(ask_id, label, callback, &account_id, 1);
}
