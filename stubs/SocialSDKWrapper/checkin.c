/* Stand-in for the native social SDK and the server behind it, written from the managed side's calls: the
 * server's devices, check-in and check-out, and the network identities (e.g. Facebook) linked to an account
 * (NativeCheckInFunctions). An account checked in from one device and then from another is taken over by the
 * second: the first gets CheckInFromAnotherDevice when it comes back.
 *
 * Seed lines read here: "banned <account> <reason name> <reason text> <reason other>" (its check-in gets
 * PlayerBanned); "device <udid> <account>" (a device the server knows, last checked in as the account). */
#include "session.h"

#include <stdlib.h>
#include <string.h>

typedef void (*complete_fn)(uint32_t ask, const char *label, BOOL32 succeded);
typedef void (*duplicate_fn)(uint32_t ask, const char *label, uint8_t network_type, BOOL32 succeded);
typedef void (*conflict_fn)(uint32_t ask, const char *label, void *conflicted_player, BOOL32 succeded);

/* Devices */

typedef struct device
{
	char *udid;
	int32_t provided_id;
	int32_t device_id;
	/* The account last checked in on it (0: none or checked out). */
	int32_t account_id;
} device;

static device *s_devices;
static int32_t s_device_count;
static int32_t s_last_device_id;

/* "device <udid> <account>" */
static void seed_device(int argc, char **argv, void *user)
{
	device *added = (device *)user;
	if (argc >= 2 && added->provided_id == 0 && strcmp(argv[0], added->udid) == 0)
	{
		added->account_id = atoi(argv[1]);
		sdk_player *player = sdk_player_get(added->account_id);
		if (player != NULL && player->device_id == 0)
		{
			player->device_id = added->device_id;
		}
	}
}

static device *device_for(const sdk_settings *settings)
{
	for (int32_t i = 0; i < s_device_count; i++)
	{
		device *known = &s_devices[i];
		if (settings->provided_device_id > 0 ? known->provided_id == settings->provided_device_id
			: known->provided_id == 0 && strcmp(known->udid, settings->udid) == 0)
		{
			return known;
		}
	}
	s_devices = (device *)realloc(s_devices, sizeof(device) * (size_t)(s_device_count + 1));
	device *added = &s_devices[s_device_count++];
	added->udid = sdk_strdup(settings->udid);
	added->provided_id = settings->provided_device_id > 0 ? settings->provided_device_id : 0;
	added->device_id = added->provided_id > 0 ? added->provided_id : ++s_last_device_id;
	added->account_id = 0;
	sdk_seed_each("device", seed_device, added);
	return added;
}

int32_t session_device_for(const sdk_settings *settings)
{
	return settings == NULL ? 0 : device_for(settings)->device_id;
}

/* Check-in */

typedef struct ban
{
	int32_t account;
	BOOL32 found;
	char *reason[3];
} ban;

static void seed_banned(int argc, char **argv, void *user)
{
	ban *found = (ban *)user;
	if (argc >= 1 && atoi(argv[0]) == found->account && !found->found)
	{
		found->found = 1;
		for (int i = 0; i < 3; i++)
		{
			found->reason[i] = sdk_strdup(i + 1 < argc ? argv[i + 1] : "");
		}
	}
}

/* Checks the player in on this device, unless the server has banned the account. */
static void check_in_as(sdk_player *player)
{
	ban found = { player->account_id, 0, { NULL, NULL, NULL } };
	sdk_seed_each("banned", seed_banned, &found);
	if (found.found)
	{
		session_error_banned(player->account_id, found.reason[0], found.reason[1], found.reason[2]);
		for (int i = 0; i < 3; i++)
		{
			free(found.reason[i]);
		}
		return;
	}
	if (player->device_id != 0 && player->device_id != g_session.device_id)
	{
		session_log(1, "Account %d taken over from device %d", player->account_id, player->device_id);
	}
	player->device_id = g_session.device_id;
	player->present = 1;
	device_for(g_session.settings)->account_id = player->account_id;
	g_session.account_id = player->account_id;
	sdk_set_current_account(player->account_id);
	session_set_state(STATE_CHECKED_IN, "Checked in", player->account_id);
}

void session_check_in(BOOL32 with_network, uint8_t network_type, const char *network_id, const char *user_name)
{
	if (g_session.state != STATE_CONNECTED && g_session.state != STATE_CHECKED_IN)
	{
		session_log(2, "CheckIn ignored: not connected");
		return;
	}
	sdk_player *player = NULL;
	sdk_player *own = sdk_player_get(device_for(g_session.settings)->account_id);
	if (with_network)
	{
		player = sdk_player_find_network(network_type, network_id);
		if (player == NULL && own != NULL && sdk_player_network_id(own, network_type) == NULL)
		{
			player = own;
		}
	}
	else
	{
		player = own;
	}
	if (player == NULL)
	{
		player = sdk_player_new();
		sdk_set_string(&player->name, user_name != NULL && user_name[0] != '\0' ? user_name
			: g_session.settings->provided_user_name);
	}
	else if (player->name[0] == '\0' && user_name != NULL)
	{
		sdk_set_string(&player->name, user_name);
	}
	if (with_network)
	{
		sdk_player_add_network(player, network_type, network_id);
	}
	check_in_as(player);
}

BOOL32 session_resume_check_in(void)
{
	sdk_player *player = sdk_player_get(device_for(g_session.settings)->account_id);
	if (player == NULL)
	{
		return 0;
	}
	if (player->device_id != g_session.device_id)
	{
		device_for(g_session.settings)->account_id = 0;
		g_session.account_id = 0;
		sdk_set_current_account(0);
		session_error_another_device(player->device_id);
		return 1;
	}
	check_in_as(player);
	return 1;
}

SDK_EXPORT void CheckIn(const char *with_user_name)
{
	session_check_in(0, 0, NULL, with_user_name);
}

SDK_EXPORT void CheckInWithNetwork(uint8_t network_type, const char *network_id, const char *with_user_name)
{
	session_check_in(1, network_type, network_id, with_user_name);
}

/* The identity the next connections check in with when Start asked for an automatic check-in. */
SDK_EXPORT void SetupAutoCheckIn(uint8_t network_type, const char *network_id)
{
	g_session.auto_checkin = 1;
	g_session.auto_network_type = network_type;
	sdk_set_string(&g_session.auto_network_id, network_id);
}

SDK_EXPORT void DisableAutoCheckIn(void)
{
	g_session.auto_checkin = 0;
}

/* The account leaves this device: the next check-in makes or finds another. */
SDK_EXPORT void CheckOut(void)
{
	sdk_player *player = sdk_player_get(g_session.account_id);
	if (g_session.state != STATE_CHECKED_IN || player == NULL)
	{
		return;
	}
	player->present = 0;
	player->device_id = 0;
	device_for(g_session.settings)->account_id = 0;
	g_session.account_id = 0;
	sdk_set_current_account(0);
	session_set_state(STATE_CONNECTED, "Checked out", 0);
}

/* A new array of the checked-in player's network identities (empty before a check-in). */
SDK_EXPORT void *GetNetworks(void)
{
	return sdk_player_networks_array(g_session.state == STATE_CHECKED_IN ? sdk_player_get(g_session.account_id) : NULL);
}

/* Network identities: answers */

typedef struct network_answer
{
	void *fn;
	uint32_t ask;
	char *label;
	int kind;
	uint8_t network_type;
	void *player;
	BOOL32 ok;
} network_answer;

enum { ANSWER_COMPLETE, ANSWER_DUPLICATE, ANSWER_CONFLICT };

static void free_network_answer(void *ctx)
{
	network_answer *answer = (network_answer *)ctx;
	sdk_release(answer->player);
	free(answer->label);
	free(answer);
}

static void deliver_network_answer(void *ctx)
{
	network_answer *answer = (network_answer *)ctx;
	if (answer->kind == ANSWER_DUPLICATE)
	{
		((duplicate_fn)answer->fn)(answer->ask, answer->label, answer->network_type, answer->ok);
	}
	else if (answer->kind == ANSWER_CONFLICT)
	{
		void *player = answer->player;
		answer->player = NULL;
		((conflict_fn)answer->fn)(answer->ask, answer->label, player, answer->ok);
	}
	else
	{
		((complete_fn)answer->fn)(answer->ask, answer->label, answer->ok);
	}
}

static void post_network_answer(void *fn, int kind, uint32_t ask, const char *label, BOOL32 ok)
{
	network_answer *answer = (network_answer *)calloc(1, sizeof(network_answer));
	answer->fn = fn;
	answer->kind = kind;
	answer->ask = ask;
	answer->label = sdk_strdup(label);
	answer->ok = ok;
	sdk_post(deliver_network_answer, answer, free_network_answer);
}

static sdk_player *checked_in_player(void)
{
	return g_session.state == STATE_CHECKED_IN ? sdk_player_get(g_session.account_id) : NULL;
}

/* Links an identity to the checked-in account. Another account's identity is a conflict (answered with that
 * account) unless ForceAdd moves it here; an identity of a type the account already links is a duplicate unless
 * ForceReplace replaces it. */
SDK_EXPORT void AddNetwork(uint32_t ask, uint8_t network_type, const char *network_id, BOOL32 force_add,
	BOOL32 force_replace, complete_fn on_complete, duplicate_fn on_duplicate, conflict_fn on_conflict)
{
	sdk_player *player = checked_in_player();
	if (player == NULL)
	{
		post_network_answer((void *)on_complete, ANSWER_COMPLETE, ask, "", 0);
		return;
	}
	sdk_player *owner = sdk_player_find_network(network_type, network_id);
	if (owner == player)
	{
		post_network_answer((void *)on_complete, ANSWER_COMPLETE, ask, "", 1);
		return;
	}
	if (owner != NULL && !force_add)
	{
		network_answer *answer = (network_answer *)calloc(1, sizeof(network_answer));
		answer->fn = (void *)on_conflict;
		answer->kind = ANSWER_CONFLICT;
		answer->ask = ask;
		answer->label = sdk_strdup("");
		answer->player = sdk_player_data_new(owner);
		sdk_post(deliver_network_answer, answer, free_network_answer);
		return;
	}
	if (sdk_player_network_id(player, network_type) != NULL && !force_replace)
	{
		network_answer *answer = (network_answer *)calloc(1, sizeof(network_answer));
		answer->fn = (void *)on_duplicate;
		answer->kind = ANSWER_DUPLICATE;
		answer->ask = ask;
		answer->label = sdk_strdup("");
		answer->network_type = network_type;
		sdk_post(deliver_network_answer, answer, free_network_answer);
		return;
	}
	if (owner != NULL)
	{
		sdk_player_remove_network(owner, network_type, network_id);
	}
	sdk_player_add_network(player, network_type, network_id);
	post_network_answer((void *)on_complete, ANSWER_COMPLETE, ask, "", 1);
}

SDK_EXPORT void RemoveNetwork(uint32_t ask, int32_t network_type, const char *network_id, complete_fn on_complete)
{
	BOOL32 removed = sdk_player_remove_network(checked_in_player(), (uint8_t)network_type, network_id);
	post_network_answer((void *)on_complete, ANSWER_COMPLETE, ask, "", removed);
}
