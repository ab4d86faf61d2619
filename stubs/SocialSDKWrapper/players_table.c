/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: the
 * server's table of players (account ids, names, states, custom data, packages, presence, linked network
 * identities) and the SCPlayerData / SCNetworkData records handed to the managed side. See sdk.h. */
#include "sdk.h"

#include <stdlib.h>
#include <string.h>

static sdk_player **s_players;
static int32_t s_player_count;
static int32_t s_last_account;
static int s_seeded;

static sdk_player *player_add(int32_t account)
{
	sdk_player *player = (sdk_player *)calloc(1, sizeof(sdk_player));
	player->account_id = account;
	player->name = sdk_strdup("");
	player->state = sdk_strdup("");
	player->custom_data = sdk_strdup("");
	player->package = sdk_strdup("");
	s_players = (sdk_player **)realloc(s_players, sizeof(sdk_player *) * (size_t)(s_player_count + 1));
	s_players[s_player_count++] = player;
	if (account > s_last_account)
	{
		s_last_account = account;
	}
	return player;
}

/* "player <account> <name> [<network type> <network id>]..." */
static void seed_player(int argc, char **argv, void *user)
{
	(void)user;
	if (argc < 2 || atoi(argv[0]) <= 0 || sdk_player_get(atoi(argv[0])) != NULL)
	{
		return;
	}
	sdk_player *player = player_add(atoi(argv[0]));
	sdk_set_string(&player->name, argv[1]);
	for (int i = 2; i + 1 < argc; i += 2)
	{
		sdk_player_add_network(player, (uint8_t)atoi(argv[i]), argv[i + 1]);
	}
}

static void ensure_seeded(void)
{
	if (!s_seeded)
	{
		s_seeded = 1;
		sdk_seed_each("player", seed_player, NULL);
	}
}

sdk_player *sdk_player_get(int32_t account)
{
	ensure_seeded();
	for (int32_t i = 0; i < s_player_count; i++)
	{
		if (s_players[i]->account_id == account)
		{
			return s_players[i];
		}
	}
	return NULL;
}

sdk_player *sdk_player_new(void)
{
	ensure_seeded();
	return player_add(s_last_account + 1);
}

int32_t sdk_player_count(void)
{
	ensure_seeded();
	return s_player_count;
}

sdk_player *sdk_player_at(int32_t index)
{
	ensure_seeded();
	return index >= 0 && index < s_player_count ? s_players[index] : NULL;
}

const char *sdk_player_network_id(const sdk_player *player, uint8_t type)
{
	for (int32_t i = 0; player != NULL && i < player->network_count; i++)
	{
		if (player->networks[i].type == type)
		{
			return player->networks[i].id;
		}
	}
	return NULL;
}

sdk_player *sdk_player_find_network(uint8_t type, const char *id)
{
	ensure_seeded();
	for (int32_t i = 0; id != NULL && i < s_player_count; i++)
	{
		const char *linked = sdk_player_network_id(s_players[i], type);
		if (linked != NULL && strcmp(linked, id) == 0)
		{
			return s_players[i];
		}
	}
	return NULL;
}

void sdk_player_add_network(sdk_player *player, uint8_t type, const char *id)
{
	for (int32_t i = 0; i < player->network_count; i++)
	{
		if (player->networks[i].type == type)
		{
			sdk_set_string(&player->networks[i].id, id);
			return;
		}
	}
	player->networks = (sdk_network_link *)realloc(player->networks,
		sizeof(sdk_network_link) * (size_t)(player->network_count + 1));
	player->networks[player->network_count].type = type;
	player->networks[player->network_count].id = sdk_strdup(id);
	player->network_count++;
}

BOOL32 sdk_player_remove_network(sdk_player *player, uint8_t type, const char *id)
{
	for (int32_t i = 0; player != NULL && i < player->network_count; i++)
	{
		if (player->networks[i].type == type && strcmp(player->networks[i].id, id == NULL ? "" : id) == 0)
		{
			free(player->networks[i].id);
			player->networks[i] = player->networks[player->network_count - 1];
			player->network_count--;
			return 1;
		}
	}
	return 0;
}

/* SCPlayerData records */

static void player_record_copy(sdk_player *to, const sdk_player *from)
{
	to->account_id = from->account_id;
	to->device_id = from->device_id;
	to->name = sdk_strdup(from->name);
	to->state = sdk_strdup(from->state);
	to->custom_data = sdk_strdup(from->custom_data);
	to->package = sdk_strdup(from->package);
	to->present = from->present;
	to->network_count = 0;
	to->networks = NULL;
	for (int32_t i = 0; i < from->network_count; i++)
	{
		sdk_player_add_network(to, from->networks[i].type, from->networks[i].id);
	}
}

static void player_data_destroy(void *obj)
{
	sdk_player *player = &((sdk_player_data *)obj)->player;
	free(player->name);
	free(player->state);
	free(player->custom_data);
	free(player->package);
	for (int32_t i = 0; i < player->network_count; i++)
	{
		free(player->networks[i].id);
	}
	free(player->networks);
}

static void *player_data_copy(const void *obj)
{
	return sdk_player_data_new(&((const sdk_player_data *)obj)->player);
}

const sdk_type SDK_PLAYER_DATA_TYPE = { "SCPlayerData", player_data_destroy, player_data_copy };

sdk_player_data *sdk_player_data_new(const sdk_player *player)
{
	static const sdk_player empty = { 0, 0, "", "", "", "", 0, 0, NULL };
	sdk_player_data *data = (sdk_player_data *)sdk_alloc(&SDK_PLAYER_DATA_TYPE, sizeof(sdk_player_data));
	player_record_copy(&data->player, player == NULL ? &empty : player);
	return data;
}

/* SCNetworkData records */

static void network_data_destroy(void *obj)
{
	free(((sdk_network_data *)obj)->id);
}

static void *network_data_copy(const void *obj)
{
	const sdk_network_data *data = (const sdk_network_data *)obj;
	return sdk_network_data_new(data->type, data->id);
}

const sdk_type SDK_NETWORK_DATA_TYPE = { "SCNetworkData", network_data_destroy, network_data_copy };

sdk_network_data *sdk_network_data_new(uint8_t type, const char *id)
{
	sdk_network_data *data = (sdk_network_data *)sdk_alloc(&SDK_NETWORK_DATA_TYPE, sizeof(sdk_network_data));
	data->type = type;
	data->id = sdk_strdup(id);
	return data;
}

sdk_array *sdk_player_networks_array(const sdk_player *player)
{
	sdk_array *array = sdk_array_new(&SDK_NETWORK_DATA_TYPE);
	for (int32_t i = 0; player != NULL && i < player->network_count; i++)
	{
		sdk_array_push(array, sdk_network_data_new(player->networks[i].type, player->networks[i].id));
	}
	return array;
}
