/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (NativeScoreAndTournamentFunctions.cs's tournament requests and SCTournamentData.cs). It is a plain stand-in of a
 * game's server, not a rebuild: it keeps the tournaments, their leagues and the rooms players joined in memory and
 * answers each request once, from Tick, through the callback the managed side passed, with results computed from
 * the requests it was given.
 *
 * A tournament runs from its start to its end time in rounds of RoomTimeSpan seconds from its start (one round
 * when the span is 0). Joining it in one of its leagues puts the checked-in player in a room of that league for the
 * current round: the first room of the round with fewer than RoomSize players (no limit when 0), or a new room
 * with a board of its own (a board key the server does not use yet; the tournament's direction, see scores.c).
 * A tournament answered to the player carries the player's room of the current round (RoomId, LeagueId, BoardId,
 * RoomStartTime, RoomEndTime), or -1 ids when the player is in none; RoomStartTime/RoomEndTime are then the
 * current round's window. Requests:
 *   ListTournaments              the tournaments running now;
 *   ListFutureTournaments(n)     the first n tournaments that start later, soonest first;
 *   GetPlayerTournaments         the running tournaments the player has a room in this round;
 *   GetTournament(id)            one tournament (unsuccessful when unknown);
 *   JoinTournament(id, league)   joins as above (unsuccessful when the tournament is unknown or not running, or
 *                                the league is not one of its leagues).
 * Listing needs no account; joining and the player's tournaments need a checked-in account.
 * A room whose round has ended is closed at the server's next request (any of these, or GetMessages): each of its
 * players gets the round's result, a durable message from the server (topic: the tournament's name) whose body is
 * {"tid":<tournament>,"n":<name>,"bp":<position on the room's board, 0 first>,"sv":<score>,
 * "tcfg":{"eventLevel":<config eventLevel>,"eventType":"<config eventType>"}}.
 *
 * Seed data (the file named by SWIM_SOCIAL_STANDIN_DATA), words without spaces, times in seconds since 1970:
 *   tournament <id> <start> <end> <room-time-span> <room-size> <time-buffer> <reward-expiration> <direction>
 *              <resource-id> <name>
 *   league <tournament-id> <league-id> <range-limit> [config]
 *   tournament_config <tournament-id> <key> <value>
 *   room <tournament-id> <league-id> <round> <account> <score> [<account> <score>]...
 *              players in a room of the league in a round of the tournament, with their scores on the room's board;
 *              round 0 is the round running when the server reads its tournaments, -1 the one before, ... */
#include "scores.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* SCTournamentData: a tournament with the player's room. The server keeps its tournaments in the same record. */

typedef struct league_record
{
	int32_t id;
	int32_t range_limit;
	char *config;
} league_record;

typedef struct tournament_data
{
	sdk_obj hdr;
	int32_t id;
	int32_t room_id;
	int32_t league_id;
	int32_t board_id;
	int32_t room_size;
	int32_t time_buffer;
	char *name;
	char *resource_id;
	int64_t start_time;
	int64_t end_time;
	int64_t room_start_time;
	int64_t room_end_time;
	int64_t room_time_span;
	int64_t reward_expiration;
	uint8_t direction;
	int32_t league_count;
	league_record *leagues;
	int32_t config_count;
	char **config_keys;
	char **config_values;
} tournament_data;

static void tournament_destroy(void *obj)
{
	tournament_data *t = (tournament_data *)obj;
	free(t->name);
	free(t->resource_id);
	for (int32_t i = 0; i < t->league_count; i++)
	{
		free(t->leagues[i].config);
	}
	free(t->leagues);
	for (int32_t i = 0; i < t->config_count; i++)
	{
		free(t->config_keys[i]);
		free(t->config_values[i]);
	}
	free(t->config_keys);
	free(t->config_values);
}

static void *tournament_copy(const void *obj);
static const sdk_type TOURNAMENT_TYPE = { "SCTournamentData", tournament_destroy, tournament_copy };

static tournament_data *tournament_fill(tournament_data *t, int32_t id)
{
	t->id = id;
	t->room_id = -1;
	t->league_id = -1;
	t->board_id = -1;
	t->name = sdk_strdup("");
	t->resource_id = sdk_strdup("");
	return t;
}

static tournament_data *tournament_new(int32_t id)
{
	return tournament_fill((tournament_data *)sdk_alloc(&TOURNAMENT_TYPE, sizeof(tournament_data)), id);
}

static void tournament_add_league(tournament_data *t, int32_t id, int32_t range_limit, const char *config)
{
	t->leagues = (league_record *)realloc(t->leagues, sizeof(league_record) * (size_t)(t->league_count + 1));
	league_record *league = &t->leagues[t->league_count++];
	league->id = id;
	league->range_limit = range_limit;
	league->config = sdk_strdup(config);
}

static void tournament_set_config(tournament_data *t, const char *key, const char *value)
{
	for (int32_t i = 0; i < t->config_count; i++)
	{
		if (strcmp(t->config_keys[i], key) == 0)
		{
			sdk_set_string(&t->config_values[i], value);
			return;
		}
	}
	t->config_keys = (char **)realloc(t->config_keys, sizeof(char *) * (size_t)(t->config_count + 1));
	t->config_values = (char **)realloc(t->config_values, sizeof(char *) * (size_t)(t->config_count + 1));
	t->config_keys[t->config_count] = sdk_strdup(key);
	t->config_values[t->config_count] = sdk_strdup(value);
	t->config_count++;
}

static void *tournament_copy(const void *obj)
{
	const tournament_data *t = (const tournament_data *)obj;
	tournament_data *copy = tournament_new(t->id);
	sdk_set_string(&copy->name, t->name);
	sdk_set_string(&copy->resource_id, t->resource_id);
	copy->room_id = t->room_id;
	copy->league_id = t->league_id;
	copy->board_id = t->board_id;
	copy->room_size = t->room_size;
	copy->time_buffer = t->time_buffer;
	copy->start_time = t->start_time;
	copy->end_time = t->end_time;
	copy->room_start_time = t->room_start_time;
	copy->room_end_time = t->room_end_time;
	copy->room_time_span = t->room_time_span;
	copy->reward_expiration = t->reward_expiration;
	copy->direction = t->direction;
	for (int32_t i = 0; i < t->league_count; i++)
	{
		tournament_add_league(copy, t->leagues[i].id, t->leagues[i].range_limit, t->leagues[i].config);
	}
	for (int32_t i = 0; i < t->config_count; i++)
	{
		tournament_set_config(copy, t->config_keys[i], t->config_values[i]);
	}
	return copy;
}

static tournament_data *as_tournament(void *handle)
{
	return sdk_type_of(handle) == &TOURNAMENT_TYPE ? (tournament_data *)handle : NULL;
}

SDK_EXPORT int32_t Native_SCTournamentData_GetLeaguesCount(void *handle)
{
	tournament_data *t = as_tournament(handle);
	return t != NULL ? t->league_count : 0;
}

SDK_EXPORT BOOL32 Native_SCTournamentData_GetLeagueAtIndex(void *handle, int32_t index, int32_t *league_id, int32_t *range_limit)
{
	tournament_data *t = as_tournament(handle);
	if (t == NULL || index < 0 || index >= t->league_count)
	{
		return 0;
	}
	if (league_id != NULL)
	{
		*league_id = t->leagues[index].id;
	}
	if (range_limit != NULL)
	{
		*range_limit = t->leagues[index].range_limit;
	}
	return 1;
}

SDK_EXPORT const char *Native_SCTournamentData_GetLeagueConfigAtIndex(void *handle, int32_t index)
{
	tournament_data *t = as_tournament(handle);
	return t != NULL && index >= 0 && index < t->league_count ? t->leagues[index].config : NULL;
}

static const char *config_value(tournament_data *t, const char *key)
{
	for (int32_t i = 0; t != NULL && key != NULL && i < t->config_count; i++)
	{
		if (strcmp(t->config_keys[i], key) == 0)
		{
			return t->config_values[i];
		}
	}
	return NULL;
}

SDK_EXPORT BOOL32 Native_SCTournamentData_HasConfigKey(void *handle, const char *key)
{
	return config_value(as_tournament(handle), key) != NULL;
}

SDK_EXPORT const char *Native_SCTournamentData_GetConfigValue(void *handle, const char *key)
{
	return config_value(as_tournament(handle), key);
}

#define TOURNAMENT_FIELD(Name, field, type) \
	SDK_EXPORT void Native_SCTournamentData_Set##Name(void *handle, type value) \
	{ \
		tournament_data *t = as_tournament(handle); \
		if (t != NULL) \
		{ \
			t->field = value; \
		} \
	} \
	SDK_EXPORT type Native_SCTournamentData_Get##Name(void *handle) \
	{ \
		tournament_data *t = as_tournament(handle); \
		return t != NULL ? t->field : 0; \
	}

#define TOURNAMENT_STRING(Name, field) \
	SDK_EXPORT void Native_SCTournamentData_Set##Name(void *handle, const char *value) \
	{ \
		tournament_data *t = as_tournament(handle); \
		if (t != NULL) \
		{ \
			sdk_set_string(&t->field, value); \
		} \
	} \
	SDK_EXPORT const char *Native_SCTournamentData_Get##Name(void *handle) \
	{ \
		tournament_data *t = as_tournament(handle); \
		return t != NULL ? t->field : NULL; \
	}

TOURNAMENT_FIELD(Id, id, int32_t)
TOURNAMENT_FIELD(RoomId, room_id, int32_t)
TOURNAMENT_FIELD(LeagueId, league_id, int32_t)
TOURNAMENT_FIELD(BoardId, board_id, int32_t)
TOURNAMENT_FIELD(RoomSize, room_size, int32_t)
TOURNAMENT_FIELD(TimeBuffer, time_buffer, int32_t)
TOURNAMENT_FIELD(StartTime, start_time, int64_t)
TOURNAMENT_FIELD(EndTime, end_time, int64_t)
TOURNAMENT_FIELD(RoomStartTime, room_start_time, int64_t)
TOURNAMENT_FIELD(RoomEndTime, room_end_time, int64_t)
TOURNAMENT_FIELD(RoomTimeSpan, room_time_span, int64_t)
TOURNAMENT_FIELD(RewardExpirationDate, reward_expiration, int64_t)
TOURNAMENT_STRING(Name, name)
TOURNAMENT_STRING(ResourceId, resource_id)

/* The server's tournaments and rooms */

typedef struct room
{
	int32_t id;
	int32_t tournament;
	int32_t league;
	int32_t board;
	int64_t start;
	int32_t count;
	int32_t *members;
	int closed;
	struct room *next;
} room;

static tournament_data **s_tournaments;
static int32_t s_tournament_count;
static room *s_rooms;
static int32_t s_last_room;
static int s_seeded;

static tournament_data *tournament_get(int32_t id)
{
	for (int32_t i = 0; i < s_tournament_count; i++)
	{
		if (s_tournaments[i]->id == id)
		{
			return s_tournaments[i];
		}
	}
	return NULL;
}

/* "tournament <id> <start> <end> <room-time-span> <room-size> <time-buffer> <reward-expiration> <direction>
 *  <resource-id> <name>" */
static void seed_tournament(int argc, char **argv, void *user)
{
	(void)user;
	if (argc < 10 || tournament_get(atoi(argv[0])) != NULL)
	{
		return;
	}
	/* The server's own record has the layout of a handle but is never handed out (answers are copies), so it is
	 * allocated outside the live-handle count. */
	tournament_data *t = (tournament_data *)calloc(1, sizeof(tournament_data));
	t->hdr.type = &TOURNAMENT_TYPE;
	tournament_fill(t, atoi(argv[0]));
	t->start_time = strtoll(argv[1], NULL, 10);
	t->end_time = strtoll(argv[2], NULL, 10);
	t->room_time_span = strtoll(argv[3], NULL, 10);
	t->room_size = atoi(argv[4]);
	t->time_buffer = atoi(argv[5]);
	t->reward_expiration = strtoll(argv[6], NULL, 10);
	t->direction = (uint8_t)atoi(argv[7]);
	sdk_set_string(&t->resource_id, argv[8]);
	sdk_set_string(&t->name, argv[9]);
	s_tournaments = (tournament_data **)realloc(s_tournaments, sizeof(tournament_data *) * (size_t)(s_tournament_count + 1));
	s_tournaments[s_tournament_count++] = t;
}

/* "league <tournament-id> <league-id> <range-limit> [config]" */
static void seed_league(int argc, char **argv, void *user)
{
	(void)user;
	tournament_data *t = argc >= 3 ? tournament_get(atoi(argv[0])) : NULL;
	if (t != NULL)
	{
		tournament_add_league(t, atoi(argv[1]), atoi(argv[2]), argc >= 4 ? argv[3] : "");
	}
}

/* "tournament_config <tournament-id> <key> <value>" */
static void seed_config(int argc, char **argv, void *user)
{
	(void)user;
	tournament_data *t = argc >= 3 ? tournament_get(atoi(argv[0])) : NULL;
	if (t != NULL)
	{
		tournament_set_config(t, argv[1], argv[2]);
	}
}

static void seed_room(int argc, char **argv, void *user);

static void ensure_seeded(void)
{
	if (!s_seeded)
	{
		s_seeded = 1;
		sdk_seed_each("tournament", seed_tournament, NULL);
		sdk_seed_each("league", seed_league, NULL);
		sdk_seed_each("tournament_config", seed_config, NULL);
		sdk_seed_each("room", seed_room, NULL);
	}
}

static int is_running(const tournament_data *t, int64_t now)
{
	return now >= t->start_time && now < t->end_time;
}

/* The start of the round running at now (the tournament runs). */
static int64_t round_start(const tournament_data *t, int64_t now)
{
	if (t->room_time_span <= 0)
	{
		return t->start_time;
	}
	return t->start_time + (now - t->start_time) / t->room_time_span * t->room_time_span;
}

static int64_t round_end(const tournament_data *t, int64_t start)
{
	int64_t end = t->room_time_span <= 0 ? t->end_time : start + t->room_time_span;
	return end < t->end_time ? end : t->end_time;
}

static int room_has(const room *r, int32_t account)
{
	for (int32_t i = 0; i < r->count; i++)
	{
		if (r->members[i] == account)
		{
			return 1;
		}
	}
	return 0;
}

/* The player's room in the tournament's current round, or NULL. */
static room *player_room(const tournament_data *t, int32_t account, int64_t now)
{
	if (account == 0 || !is_running(t, now))
	{
		return NULL;
	}
	int64_t start = round_start(t, now);
	for (room *r = s_rooms; r != NULL; r = r->next)
	{
		if (r->tournament == t->id && r->start == start && room_has(r, account))
		{
			return r;
		}
	}
	return NULL;
}

/* A copy of the tournament for the player, with the player's room. */
static tournament_data *answer_for_player(const tournament_data *t, int32_t account, int64_t now)
{
	tournament_data *copy = (tournament_data *)tournament_copy(t);
	if (is_running(t, now))
	{
		copy->room_start_time = round_start(t, now);
		copy->room_end_time = round_end(t, copy->room_start_time);
	}
	room *r = player_room(t, account, now);
	if (r != NULL)
	{
		copy->room_id = r->id;
		copy->league_id = r->league;
		copy->board_id = r->board;
	}
	return copy;
}

static int has_league(const tournament_data *t, int32_t league)
{
	for (int32_t i = 0; i < t->league_count; i++)
	{
		if (t->leagues[i].id == league)
		{
			return 1;
		}
	}
	return 0;
}

/* Joins the first room of the league's round that starts at start and has space, or a new one. */
static room *join_room(const tournament_data *t, int32_t league, int32_t account, int64_t start)
{
	room *target = NULL;
	for (room *r = s_rooms; r != NULL && target == NULL; r = r->next)
	{
		if (r->tournament == t->id && r->league == league && r->start == start && (t->room_size <= 0 || r->count < t->room_size))
		{
			target = r;
		}
	}
	if (target == NULL)
	{
		target = (room *)calloc(1, sizeof(room));
		target->id = ++s_last_room;
		target->tournament = t->id;
		target->league = league;
		target->start = start;
		uint32_t key = 1;
		while (!scores_open_board(key, t->direction))
		{
			key++;
		}
		target->board = (int32_t)key;
		/* Appended, so the rooms of a round fill in the order they were opened. */
		room **tail = &s_rooms;
		while (*tail != NULL)
		{
			tail = &(*tail)->next;
		}
		*tail = target;
	}
	target->members = (int32_t *)realloc(target->members, sizeof(int32_t) * (size_t)(target->count + 1));
	target->members[target->count++] = account;
	return target;
}

/* "room <tournament-id> <league-id> <round> <account> <score> [<account> <score>]..." */
static void seed_room(int argc, char **argv, void *user)
{
	(void)user;
	tournament_data *t = argc >= 5 ? tournament_get(atoi(argv[0])) : NULL;
	int64_t now = sdk_now();
	if (t == NULL || !has_league(t, atoi(argv[1])) || !is_running(t, now))
	{
		return;
	}
	int64_t start = round_start(t, now) + strtoll(argv[2], NULL, 10) * t->room_time_span;
	for (int i = 3; i + 1 < argc && start >= t->start_time; i += 2)
	{
		room *r = join_room(t, atoi(argv[1]), atoi(argv[i]), start);
		scores_put((uint32_t)r->board, atoi(argv[i]), (uint32_t)strtoul(argv[i + 1], NULL, 10));
	}
}

/* Closes the rooms whose round has ended: each player gets the round's result. */
static void close_rounds(int64_t now)
{
	for (room *r = s_rooms; r != NULL; r = r->next)
	{
		tournament_data *t = tournament_get(r->tournament);
		if (r->closed || t == NULL || round_end(t, r->start) > now)
		{
			continue;
		}
		r->closed = 1;
		const char *level = config_value(t, "eventLevel");
		const char *type = config_value(t, "eventType");
		for (int32_t i = 0; i < r->count; i++)
		{
			uint32_t score;
			int32_t position = scores_position((uint32_t)r->board, r->members[i], &score);
			char body[512];
			snprintf(body, sizeof(body), "{\"tid\":%d,\"n\":\"%s\",\"bp\":%d,\"sv\":%u,\"tcfg\":{\"eventLevel\":%s,\"eventType\":\"%s\"}}",
				t->id, t->name, position, score, level != NULL ? level : "0", type != NULL ? type : "");
			sdk_message_send(r->members[i], 0, t->name, body, 1);
		}
	}
}

void tournaments_close_rounds(void)
{
	ensure_seeded();
	close_rounds(sdk_now());
}

/* Answers, delivered from Tick */

typedef void (*tournament_fn)(uint32_t ask_id, const char *label, void *tournament, BOOL32 succeeded);

typedef struct tournament_answer
{
	uint32_t ask_id;
	char *label;
	tournament_fn fn;
	void *result;
	BOOL32 succeeded;
} tournament_answer;

static void tournament_answer_free(void *ctx)
{
	tournament_answer *answer = (tournament_answer *)ctx;
	sdk_release(answer->result);
	free(answer->label);
	free(answer);
}

static void deliver_tournament(void *ctx)
{
	tournament_answer *answer = (tournament_answer *)ctx;
	void *result = answer->result;
	answer->result = NULL;
	answer->fn(answer->ask_id, answer->label, result, answer->succeeded);
}

static void post_tournament(uint32_t ask_id, const char *label, tournament_fn fn, void *result, BOOL32 succeeded)
{
	if (fn == NULL)
	{
		sdk_release(result);
		return;
	}
	tournament_answer *answer = (tournament_answer *)calloc(1, sizeof(tournament_answer));
	answer->ask_id = ask_id;
	answer->label = sdk_strdup(label);
	answer->fn = fn;
	answer->result = result;
	answer->succeeded = succeeded;
	sdk_post(deliver_tournament, answer, tournament_answer_free);
}

SDK_EXPORT void GetTournament(uint32_t ask_id, const char *label, tournament_fn fn, int32_t tournament_id)
{
	tournaments_close_rounds();
	tournament_data *t = tournament_get(tournament_id);
	if (t == NULL)
	{
		post_tournament(ask_id, label, fn, NULL, 0);
		return;
	}
	post_tournament(ask_id, label, fn, answer_for_player(t, sdk_current_account(), sdk_now()), 1);
}

SDK_EXPORT void GetPlayerTournaments(uint32_t ask_id, const char *label, tournament_fn fn)
{
	tournaments_close_rounds();
	int32_t account = sdk_current_account();
	if (account == 0)
	{
		post_tournament(ask_id, label, fn, NULL, 0);
		return;
	}
	int64_t now = sdk_now();
	sdk_array *list = sdk_array_new(&TOURNAMENT_TYPE);
	for (int32_t i = 0; i < s_tournament_count; i++)
	{
		if (player_room(s_tournaments[i], account, now) != NULL)
		{
			sdk_array_push(list, answer_for_player(s_tournaments[i], account, now));
		}
	}
	post_tournament(ask_id, label, fn, list, 1);
}

SDK_EXPORT void JoinTournament(uint32_t ask_id, const char *label, tournament_fn fn, int32_t tournament_id, int32_t league_id)
{
	tournaments_close_rounds();
	int32_t account = sdk_current_account();
	int64_t now = sdk_now();
	tournament_data *t = tournament_get(tournament_id);
	if (account == 0 || t == NULL || !is_running(t, now) || !has_league(t, league_id))
	{
		post_tournament(ask_id, label, fn, NULL, 0);
		return;
	}
	if (player_room(t, account, now) == NULL)
	{
		join_room(t, league_id, account, round_start(t, now));
	}
	post_tournament(ask_id, label, fn, answer_for_player(t, account, now), 1);
}

SDK_EXPORT void ListTournaments(uint32_t ask_id, const char *label, tournament_fn fn)
{
	tournaments_close_rounds();
	int32_t account = sdk_current_account();
	int64_t now = sdk_now();
	sdk_array *list = sdk_array_new(&TOURNAMENT_TYPE);
	for (int32_t i = 0; i < s_tournament_count; i++)
	{
		if (is_running(s_tournaments[i], now))
		{
			sdk_array_push(list, answer_for_player(s_tournaments[i], account, now));
		}
	}
	post_tournament(ask_id, label, fn, list, 1);
}

SDK_EXPORT void ListFutureTournaments(uint32_t ask_id, const char *label, tournament_fn fn, int32_t amount)
{
	tournaments_close_rounds();
	int64_t now = sdk_now();
	sdk_array *list = sdk_array_new(&TOURNAMENT_TYPE);
	int64_t after = now;
	int32_t after_id = -2147483647 - 1;
	/* Soonest first: each pass takes the next tournament after the last one taken (by start, then id). */
	while (list->length < amount)
	{
		tournament_data *next = NULL;
		for (int32_t i = 0; i < s_tournament_count; i++)
		{
			tournament_data *t = s_tournaments[i];
			int later = t->start_time > after || (t->start_time == after && t->id > after_id && after > now);
			int sooner = next == NULL || t->start_time < next->start_time || (t->start_time == next->start_time && t->id < next->id);
			if (t->start_time > now && later && sooner)
			{
				next = t;
			}
		}
		if (next == NULL)
		{
			break;
		}
		sdk_array_push(list, answer_for_player(next, 0, now));
		after = next->start_time;
		after_id = next->id;
	}
	post_tournament(ask_id, label, fn, list, 1);
}
