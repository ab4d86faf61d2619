/* Stand-in of the native social SDK's library and of its server, written from the managed side's calls
 * (NativeScoreAndTournamentFunctions.cs's score requests, SCAddScoreData.cs, SCGetScoresResponse.cs, SCBoardData.cs,
 * SCBoardPlayer.cs, and the GetScores request collection of Wrapper.cs). It is a plain stand-in of a game's server,
 * not a rebuild: it keeps the boards and their scores in memory and answers each request once, from Tick, through
 * the callback the managed side passed, with results computed from the requests it was given.
 *
 * Boards: each board has a key and a direction (0: the highest score ranks first, 1: the lowest first); an equal
 * score ranks the earlier one first. Positions are zero-based; -1 is "not on the board". A player has one score
 * per board: AddScore(s) adds the value to it, SetScore(s) keeps the better of the stored and the given value
 * ("Updated" tells whether it changed). A score for a board the server does not keep is not OK.
 * Reads (GetScores), each entry of the collection answered by one SCGetScoresResponse with the entry's id and one
 * SCBoardData per board asked (Size is the board's player count):
 *   Range(from, count)         positions from..from+count-1 (both decimal text);
 *   Player                     the checked-in player's row;
 *   Position(positions)        the rows at those positions (decimal text);
 *   Friend                     the player's and the player's friends' rows;
 *   ScoresRange(from, to, count) the first count rows whose score lies between from and to.
 * The players map of the answer holds the players (players area) of every row returned. Submitting and reading need a checked-in
 * account; before a check-in the request answers unsuccessful with no data.
 *
 * Seed data (the file named by SWIM_SOCIAL_STANDIN_DATA), words without spaces:
 *   board <key> [direction]                 a board the server keeps (direction 0 when omitted);
 *   score <key> <account> <value> [time]    a player's score on it (time in seconds since 1970, 0 when omitted).
 * Tournament rooms open their own boards (tournaments.c). */
#include "scores.h"

#include <stdlib.h>
#include <string.h>

/* The server's boards */

typedef struct score_entry
{
	int32_t account;
	uint32_t value;
	uint64_t time;
} score_entry;

typedef struct board
{
	uint32_t key;
	uint8_t direction;
	int32_t count;
	int32_t capacity;
	score_entry *entries;
	struct board *next;
} board;

static board *s_boards;
static int s_seeded;

static board *board_get(uint32_t key);

static board *board_add(uint32_t key, uint8_t direction)
{
	board *b = (board *)calloc(1, sizeof(board));
	b->key = key;
	b->direction = direction;
	b->next = s_boards;
	s_boards = b;
	return b;
}

/* True when a ranks before b on the board. */
static int ranks_before(const board *b, const score_entry *x, const score_entry *y)
{
	if (x->value != y->value)
	{
		return b->direction == BOARD_LOWEST_FIRST ? x->value < y->value : x->value > y->value;
	}
	return x->time < y->time;
}

/* Moves the entry at index up or down to its rank; returns its new index. */
static int32_t board_reorder(board *b, int32_t index)
{
	score_entry entry = b->entries[index];
	while (index > 0 && ranks_before(b, &entry, &b->entries[index - 1]))
	{
		b->entries[index] = b->entries[index - 1];
		index--;
	}
	while (index + 1 < b->count && ranks_before(b, &b->entries[index + 1], &entry))
	{
		b->entries[index] = b->entries[index + 1];
		index++;
	}
	b->entries[index] = entry;
	return index;
}

static int32_t board_position(const board *b, int32_t account)
{
	for (int32_t i = 0; i < b->count; i++)
	{
		if (b->entries[i].account == account)
		{
			return i;
		}
	}
	return -1;
}

/* A new entry at the end; the caller reorders it. */
static int32_t board_append(board *b, int32_t account, uint32_t value, uint64_t time)
{
	if (b->count == b->capacity)
	{
		b->capacity = b->capacity == 0 ? 8 : b->capacity * 2;
		b->entries = (score_entry *)realloc(b->entries, sizeof(score_entry) * (size_t)b->capacity);
	}
	score_entry *entry = &b->entries[b->count];
	entry->account = account;
	entry->value = value;
	entry->time = time;
	return b->count++;
}

/* "board <key> [direction]" */
static void seed_board(int argc, char **argv, void *user)
{
	(void)user;
	if (argc >= 1 && board_get((uint32_t)strtoul(argv[0], NULL, 10)) == NULL)
	{
		board_add((uint32_t)strtoul(argv[0], NULL, 10), argc >= 2 ? (uint8_t)atoi(argv[1]) : BOARD_HIGHEST_FIRST);
	}
}

/* "score <key> <account> <value> [time]" */
static void seed_score(int argc, char **argv, void *user)
{
	(void)user;
	board *b = argc >= 3 ? board_get((uint32_t)strtoul(argv[0], NULL, 10)) : NULL;
	if (b != NULL && atoi(argv[1]) > 0 && board_position(b, atoi(argv[1])) < 0)
	{
		int32_t index = board_append(b, atoi(argv[1]), (uint32_t)strtoul(argv[2], NULL, 10),
			argc >= 4 ? (uint64_t)strtoull(argv[3], NULL, 10) : 0);
		board_reorder(b, index);
	}
}

static void ensure_seeded(void)
{
	if (!s_seeded)
	{
		s_seeded = 1;
		sdk_seed_each("board", seed_board, NULL);
		sdk_seed_each("score", seed_score, NULL);
	}
}

static board *board_get(uint32_t key)
{
	for (board *b = s_boards; b != NULL; b = b->next)
	{
		if (b->key == key)
		{
			return b;
		}
	}
	return NULL;
}

int scores_board_exists(uint32_t key)
{
	ensure_seeded();
	return board_get(key) != NULL;
}

int scores_open_board(uint32_t key, uint8_t direction)
{
	ensure_seeded();
	if (board_get(key) != NULL)
	{
		return 0;
	}
	board_add(key, direction);
	return 1;
}

void scores_put(uint32_t key, int32_t account, uint32_t value)
{
	board *b = board_get(key);
	if (b != NULL && board_position(b, account) < 0)
	{
		board_reorder(b, board_append(b, account, value, 0));
	}
}

int32_t scores_position(uint32_t key, int32_t account, uint32_t *value)
{
	board *b = board_get(key);
	int32_t position = b == NULL ? -1 : board_position(b, account);
	*value = position < 0 ? 0 : b->entries[position].value;
	return position;
}

/* SCAddScoreData */

typedef struct add_score_data
{
	sdk_obj hdr;
	uint32_t board_key;
	uint32_t value;
	int32_t new_position;
	int32_t old_position;
	uint64_t time;
	BOOL32 updated;
	BOOL32 is_ok;
} add_score_data;

static void *add_score_copy(const void *obj);
static const sdk_type ADD_SCORE_TYPE = { "SCAddScoreData", NULL, add_score_copy };

static add_score_data *add_score_new(uint32_t board_key, uint32_t value)
{
	add_score_data *data = (add_score_data *)sdk_alloc(&ADD_SCORE_TYPE, sizeof(add_score_data));
	data->board_key = board_key;
	data->value = value;
	data->new_position = -1;
	data->old_position = -1;
	return data;
}

static void *add_score_copy(const void *obj)
{
	add_score_data *copy = (add_score_data *)sdk_alloc(&ADD_SCORE_TYPE, sizeof(add_score_data));
	memcpy((char *)copy + sizeof(sdk_obj), (const char *)obj + sizeof(sdk_obj), sizeof(add_score_data) - sizeof(sdk_obj));
	return copy;
}

static add_score_data *as_add_score(void *handle)
{
	return sdk_type_of(handle) == &ADD_SCORE_TYPE ? (add_score_data *)handle : NULL;
}

SDK_EXPORT void *Native_CreateSCUAddScoreData(uint32_t board_key, uint32_t score)
{
	return add_score_new(board_key, score);
}

SDK_EXPORT void *Native_CreateSCUAddScoreDataArray(int32_t array_size)
{
	(void)array_size;
	return sdk_array_new(&ADD_SCORE_TYPE);
}

#define ADD_SCORE_FIELD(Name, field, type) \
	SDK_EXPORT void Native_SCAddScoreData_Set##Name(void *handle, type value) \
	{ \
		add_score_data *data = as_add_score(handle); \
		if (data != NULL) \
		{ \
			data->field = value; \
		} \
	} \
	SDK_EXPORT type Native_SCAddScoreData_Get##Name(void *handle) \
	{ \
		add_score_data *data = as_add_score(handle); \
		return data != NULL ? data->field : 0; \
	}

ADD_SCORE_FIELD(BoardKey, board_key, uint32_t)
ADD_SCORE_FIELD(Value, value, uint32_t)
ADD_SCORE_FIELD(NewPosition, new_position, int32_t)
ADD_SCORE_FIELD(OldPosition, old_position, int32_t)
ADD_SCORE_FIELD(TimeStamp, time, uint64_t)
ADD_SCORE_FIELD(Updated, updated, BOOL32)
ADD_SCORE_FIELD(IsOk, is_ok, BOOL32)

/* Submitting: the result entry for one score of the checked-in player. */
static add_score_data *submit_score(uint32_t board_key, uint32_t value, int add)
{
	add_score_data *result = add_score_new(board_key, value);
	board *b = board_get(board_key);
	int32_t account = sdk_current_account();
	if (b == NULL || account == 0)
	{
		return result;
	}
	uint64_t now = (uint64_t)sdk_now();
	int32_t index = board_position(b, account);
	result->is_ok = 1;
	result->old_position = index;
	if (index < 0)
	{
		index = board_reorder(b, board_append(b, account, value, now));
		result->updated = 1;
	}
	else
	{
		score_entry *entry = &b->entries[index];
		uint32_t stored = entry->value;
		uint32_t better = b->direction == BOARD_LOWEST_FIRST ? (value < stored ? value : stored) : (value > stored ? value : stored);
		uint32_t next = add ? stored + value : better;
		if (next != stored)
		{
			entry->value = next;
			entry->time = now;
			index = board_reorder(b, index);
			result->updated = 1;
		}
	}
	result->value = b->entries[index].value;
	result->time = b->entries[index].time;
	result->new_position = index;
	return result;
}

/* A request's answer, delivered from Tick. */
typedef void (*add_or_set_score_fn)(uint32_t ask_id, const char *label, void *scores, BOOL32 succeeded);
typedef void (*get_scores_fn)(uint32_t ask_id, const char *label, void *players, void *responses, BOOL32 succeeded);

typedef struct score_answer
{
	uint32_t ask_id;
	char *label;
	void *fn;
	void *first;
	void *second;
	BOOL32 succeeded;
} score_answer;

static void score_answer_free(void *ctx)
{
	score_answer *answer = (score_answer *)ctx;
	/* Handles not handed over (the answer was dropped) are released here. */
	sdk_release(answer->first);
	sdk_release(answer->second);
	free(answer->label);
	free(answer);
}

static void deliver_add_or_set(void *ctx)
{
	score_answer *answer = (score_answer *)ctx;
	void *scores = answer->first;
	answer->first = NULL;
	((add_or_set_score_fn)answer->fn)(answer->ask_id, answer->label, scores, answer->succeeded);
}

static void deliver_get_scores(void *ctx)
{
	score_answer *answer = (score_answer *)ctx;
	void *players = answer->first;
	void *responses = answer->second;
	answer->first = NULL;
	answer->second = NULL;
	((get_scores_fn)answer->fn)(answer->ask_id, answer->label, players, responses, answer->succeeded);
}

static void post_answer(void (*deliver)(void *), uint32_t ask_id, const char *label, void *fn, void *first, void *second,
	BOOL32 succeeded)
{
	score_answer *answer = (score_answer *)calloc(1, sizeof(score_answer));
	answer->ask_id = ask_id;
	answer->label = sdk_strdup(label);
	answer->fn = fn;
	answer->first = first;
	answer->second = second;
	answer->succeeded = succeeded;
	sdk_post(deliver, answer, score_answer_free);
}

static void add_or_set_scores(uint32_t ask_id, const char *label, void *fn, void *scores, int add)
{
	ensure_seeded();
	if (fn == NULL)
	{
		return;
	}
	if (sdk_current_account() == 0)
	{
		post_answer(deliver_add_or_set, ask_id, label, fn, NULL, NULL, 0);
		return;
	}
	sdk_array *results = sdk_array_new(&ADD_SCORE_TYPE);
	for (int32_t i = 0; i < sdk_array_length(scores); i++)
	{
		add_score_data *score = as_add_score(sdk_array_at(scores, i));
		if (score != NULL)
		{
			sdk_array_push(results, submit_score(score->board_key, score->value, add));
		}
	}
	post_answer(deliver_add_or_set, ask_id, label, fn, results, NULL, 1);
}

static void add_or_set_score(uint32_t ask_id, const char *label, void *fn, uint32_t board_key, uint32_t score, int add)
{
	ensure_seeded();
	if (fn == NULL)
	{
		return;
	}
	if (sdk_current_account() == 0)
	{
		post_answer(deliver_add_or_set, ask_id, label, fn, NULL, NULL, 0);
		return;
	}
	sdk_array *results = sdk_array_new(&ADD_SCORE_TYPE);
	sdk_array_push(results, submit_score(board_key, score, add));
	post_answer(deliver_add_or_set, ask_id, label, fn, results, NULL, 1);
}

SDK_EXPORT void AddScores(uint32_t ask_id, const char *label, add_or_set_score_fn fn, void *scores)
{
	add_or_set_scores(ask_id, label, (void *)fn, scores, 1);
}

SDK_EXPORT void AddScore(uint32_t ask_id, const char *label, add_or_set_score_fn fn, uint32_t board_key, uint32_t score)
{
	add_or_set_score(ask_id, label, (void *)fn, board_key, score, 1);
}

SDK_EXPORT void SetScores(uint32_t ask_id, const char *label, add_or_set_score_fn fn, void *scores)
{
	add_or_set_scores(ask_id, label, (void *)fn, scores, 0);
}

SDK_EXPORT void SetScore(uint32_t ask_id, const char *label, add_or_set_score_fn fn, uint32_t board_key, uint32_t score)
{
	add_or_set_score(ask_id, label, (void *)fn, board_key, score, 0);
}

/* SCBoardPlayer */

typedef struct board_player
{
	sdk_obj hdr;
	uint32_t account;
	uint32_t position;
	uint32_t score;
	uint64_t time;
} board_player;

static void *board_player_copy(const void *obj);
static const sdk_type BOARD_PLAYER_TYPE = { "SCBoardPlayer", NULL, board_player_copy };

static void *board_player_copy(const void *obj)
{
	board_player *copy = (board_player *)sdk_alloc(&BOARD_PLAYER_TYPE, sizeof(board_player));
	memcpy((char *)copy + sizeof(sdk_obj), (const char *)obj + sizeof(sdk_obj), sizeof(board_player) - sizeof(sdk_obj));
	return copy;
}

static board_player *as_board_player(void *handle)
{
	return sdk_type_of(handle) == &BOARD_PLAYER_TYPE ? (board_player *)handle : NULL;
}

#define BOARD_PLAYER_FIELD(Name, field, type) \
	SDK_EXPORT void Native_SCBoardPlayer_Set##Name(void *handle, type value) \
	{ \
		board_player *data = as_board_player(handle); \
		if (data != NULL) \
		{ \
			data->field = value; \
		} \
	} \
	SDK_EXPORT type Native_SCBoardPlayer_Get##Name(void *handle) \
	{ \
		board_player *data = as_board_player(handle); \
		return data != NULL ? data->field : 0; \
	}

BOARD_PLAYER_FIELD(AccountId, account, uint32_t)
BOARD_PLAYER_FIELD(Position, position, uint32_t)
BOARD_PLAYER_FIELD(ScoreValue, score, uint32_t)
BOARD_PLAYER_FIELD(TimeStamp, time, uint64_t)

/* SCBoardData */

typedef struct board_data
{
	sdk_obj hdr;
	uint32_t key;
	uint32_t size;
	uint8_t direction;
	sdk_array *players;
} board_data;

static void board_data_destroy(void *obj)
{
	sdk_release(((board_data *)obj)->players);
}

static void *board_data_copy(const void *obj);
static const sdk_type BOARD_DATA_TYPE = { "SCBoardData", board_data_destroy, board_data_copy };

static board_data *board_data_new(uint32_t key, uint32_t size, uint8_t direction)
{
	board_data *data = (board_data *)sdk_alloc(&BOARD_DATA_TYPE, sizeof(board_data));
	data->key = key;
	data->size = size;
	data->direction = direction;
	data->players = sdk_array_new(&BOARD_PLAYER_TYPE);
	return data;
}

static void *board_data_copy(const void *obj)
{
	const board_data *data = (const board_data *)obj;
	board_data *copy = board_data_new(data->key, data->size, data->direction);
	sdk_release(copy->players);
	copy->players = (sdk_array *)SDK_ARRAY_TYPE.copy(data->players);
	return copy;
}

static board_data *as_board_data(void *handle)
{
	return sdk_type_of(handle) == &BOARD_DATA_TYPE ? (board_data *)handle : NULL;
}

SDK_EXPORT void *Native_SCBoardData_GetPlayers(void *handle)
{
	board_data *data = as_board_data(handle);
	return data != NULL ? SDK_ARRAY_TYPE.copy(data->players) : NULL;
}

#define BOARD_DATA_FIELD(Name, field, type) \
	SDK_EXPORT void Native_SCBoardData_Set##Name(void *handle, type value) \
	{ \
		board_data *data = as_board_data(handle); \
		if (data != NULL) \
		{ \
			data->field = value; \
		} \
	} \
	SDK_EXPORT type Native_SCBoardData_Get##Name(void *handle) \
	{ \
		board_data *data = as_board_data(handle); \
		return data != NULL ? data->field : 0; \
	}

BOARD_DATA_FIELD(BoardKey, key, uint32_t)
BOARD_DATA_FIELD(Size, size, uint32_t)
BOARD_DATA_FIELD(Direction, direction, uint8_t)

/* SCGetScoresResponse */

typedef struct scores_response
{
	sdk_obj hdr;
	uint32_t id;
	sdk_array *boards;
} scores_response;

static void scores_response_destroy(void *obj)
{
	sdk_release(((scores_response *)obj)->boards);
}

static void *scores_response_copy(const void *obj);
static const sdk_type SCORES_RESPONSE_TYPE = { "SCGetScoresResponse", scores_response_destroy, scores_response_copy };

static scores_response *scores_response_new(uint32_t id)
{
	scores_response *response = (scores_response *)sdk_alloc(&SCORES_RESPONSE_TYPE, sizeof(scores_response));
	response->id = id;
	response->boards = sdk_array_new(&BOARD_DATA_TYPE);
	return response;
}

static void *scores_response_copy(const void *obj)
{
	const scores_response *response = (const scores_response *)obj;
	scores_response *copy = scores_response_new(response->id);
	sdk_release(copy->boards);
	copy->boards = (sdk_array *)SDK_ARRAY_TYPE.copy(response->boards);
	return copy;
}

static scores_response *as_scores_response(void *handle)
{
	return sdk_type_of(handle) == &SCORES_RESPONSE_TYPE ? (scores_response *)handle : NULL;
}

SDK_EXPORT void *Native_SCGetScoresResponse_GetBoards(void *handle)
{
	scores_response *response = as_scores_response(handle);
	return response != NULL ? SDK_ARRAY_TYPE.copy(response->boards) : NULL;
}

SDK_EXPORT void Native_SCGetScoresResponse_SetId(void *handle, uint32_t id)
{
	scores_response *response = as_scores_response(handle);
	if (response != NULL)
	{
		response->id = id;
	}
}

SDK_EXPORT uint32_t Native_SCGetScoresResponse_GetId(void *handle)
{
	scores_response *response = as_scores_response(handle);
	return response != NULL ? response->id : 0;
}

/* GetScoresAskDataCollection: the entries of one GetScores request, copied on intake. */

enum { ASK_RANGE, ASK_PLAYER, ASK_POSITIONS, ASK_FRIENDS, ASK_SCORES_RANGE };

typedef struct scores_ask
{
	int kind;
	uint8_t id;
	int64_t from;
	int64_t to;
	int64_t count;
	int32_t position_count;
	int64_t *positions;
	int32_t board_count;
	uint32_t *boards;
} scores_ask;

typedef struct scores_ask_collection
{
	sdk_obj hdr;
	int32_t count;
	scores_ask *asks;
} scores_ask_collection;

static void collection_destroy(void *obj)
{
	scores_ask_collection *collection = (scores_ask_collection *)obj;
	for (int32_t i = 0; i < collection->count; i++)
	{
		free(collection->asks[i].positions);
		free(collection->asks[i].boards);
	}
	free(collection->asks);
}

static void *collection_copy(const void *obj);
static const sdk_type COLLECTION_TYPE = { "GetScoresAskDataCollection", collection_destroy, collection_copy };

static scores_ask *collection_add(void *handle, int kind, uint8_t id, const int32_t *boards, int32_t board_count)
{
	if (sdk_type_of(handle) != &COLLECTION_TYPE)
	{
		return NULL;
	}
	scores_ask_collection *collection = (scores_ask_collection *)handle;
	collection->asks = (scores_ask *)realloc(collection->asks, sizeof(scores_ask) * (size_t)(collection->count + 1));
	scores_ask *ask = &collection->asks[collection->count++];
	memset(ask, 0, sizeof(scores_ask));
	ask->kind = kind;
	ask->id = id;
	ask->board_count = boards != NULL && board_count > 0 ? board_count : 0;
	ask->boards = (uint32_t *)calloc((size_t)ask->board_count + 1, sizeof(uint32_t));
	for (int32_t i = 0; i < ask->board_count; i++)
	{
		ask->boards[i] = (uint32_t)boards[i];
	}
	return ask;
}

static void *collection_copy(const void *obj)
{
	const scores_ask_collection *collection = (const scores_ask_collection *)obj;
	scores_ask_collection *copy = (scores_ask_collection *)sdk_alloc(&COLLECTION_TYPE, sizeof(scores_ask_collection));
	for (int32_t i = 0; i < collection->count; i++)
	{
		const scores_ask *ask = &collection->asks[i];
		scores_ask *added = collection_add(copy, ask->kind, ask->id, (const int32_t *)ask->boards, ask->board_count);
		added->from = ask->from;
		added->to = ask->to;
		added->count = ask->count;
		added->position_count = ask->position_count;
		added->positions = (int64_t *)calloc((size_t)ask->position_count + 1, sizeof(int64_t));
		memcpy(added->positions, ask->positions, sizeof(int64_t) * (size_t)ask->position_count);
	}
	return copy;
}

SDK_EXPORT void *Native_CreateSCUGetScoresAskDataCollection(void)
{
	return sdk_alloc(&COLLECTION_TYPE, sizeof(scores_ask_collection));
}

SDK_EXPORT void Native_SCUGetScoresAskDataCollection_AddRange(void *handle, uint8_t id, const char *from, const char *count,
	const int32_t *boards, int32_t board_count)
{
	scores_ask *ask = collection_add(handle, ASK_RANGE, id, boards, board_count);
	if (ask != NULL)
	{
		ask->from = from != NULL ? strtoll(from, NULL, 10) : 0;
		ask->count = count != NULL ? strtoll(count, NULL, 10) : 0;
	}
}

SDK_EXPORT void Native_SCUGetScoresAskDataCollection_AddPlayer(void *handle, uint8_t id, const int32_t *boards, int32_t board_count)
{
	collection_add(handle, ASK_PLAYER, id, boards, board_count);
}

SDK_EXPORT void Native_SCUGetScoresAskDataCollection_AddPosition(void *handle, uint8_t id, const char **positions,
	int32_t position_count, const int32_t *boards, int32_t board_count)
{
	scores_ask *ask = collection_add(handle, ASK_POSITIONS, id, boards, board_count);
	if (ask != NULL)
	{
		ask->position_count = positions != NULL && position_count > 0 ? position_count : 0;
		ask->positions = (int64_t *)calloc((size_t)ask->position_count + 1, sizeof(int64_t));
		for (int32_t i = 0; i < ask->position_count; i++)
		{
			ask->positions[i] = positions[i] != NULL ? strtoll(positions[i], NULL, 10) : -1;
		}
	}
}

SDK_EXPORT void Native_SCUGetScoresAskDataCollection_AddFriend(void *handle, uint8_t id, const int32_t *boards, int32_t board_count)
{
	collection_add(handle, ASK_FRIENDS, id, boards, board_count);
}

SDK_EXPORT void Native_SCUGetScoresAskDataCollection_AddScoresRange(void *handle, uint8_t id, int32_t from, int32_t to, int32_t count,
	const int32_t *boards, int32_t board_count)
{
	scores_ask *ask = collection_add(handle, ASK_SCORES_RANGE, id, boards, board_count);
	if (ask != NULL)
	{
		ask->from = from;
		ask->to = to;
		ask->count = count;
	}
}

/* GetScores */

static void add_row(board_data *data, const board *b, int32_t index, void *map, int32_t **accounts, int32_t *account_count)
{
	const score_entry *entry = &b->entries[index];
	board_player *row = (board_player *)sdk_alloc(&BOARD_PLAYER_TYPE, sizeof(board_player));
	row->account = (uint32_t)entry->account;
	row->position = (uint32_t)index;
	row->score = entry->value;
	row->time = entry->time;
	sdk_array_push(data->players, row);
	for (int32_t i = 0; i < *account_count; i++)
	{
		if ((*accounts)[i] == entry->account)
		{
			return;
		}
	}
	*accounts = (int32_t *)realloc(*accounts, sizeof(int32_t) * (size_t)(*account_count + 1));
	(*accounts)[(*account_count)++] = entry->account;
	const sdk_player *player = sdk_player_get(entry->account);
	if (player != NULL)
	{
		sdk_player_map_add(map, player);
	}
}

/* The rows one entry asks for on one board. */
static void fill_board(board_data *data, const board *b, const scores_ask *ask, void *map, int32_t **accounts, int32_t *account_count)
{
	int32_t account = sdk_current_account();
	switch (ask->kind)
	{
	case ASK_RANGE:
		for (int64_t i = ask->from < 0 ? 0 : ask->from; i < b->count && i < ask->from + ask->count; i++)
		{
			add_row(data, b, (int32_t)i, map, accounts, account_count);
		}
		break;
	case ASK_PLAYER:
		if (board_position(b, account) >= 0)
		{
			add_row(data, b, board_position(b, account), map, accounts, account_count);
		}
		break;
	case ASK_POSITIONS:
		for (int32_t i = 0; i < ask->position_count; i++)
		{
			if (ask->positions[i] >= 0 && ask->positions[i] < b->count)
			{
				add_row(data, b, (int32_t)ask->positions[i], map, accounts, account_count);
			}
		}
		break;
	case ASK_FRIENDS:
		for (int32_t i = 0; i < b->count; i++)
		{
			if (b->entries[i].account == account || sdk_are_friends(account, b->entries[i].account))
			{
				add_row(data, b, i, map, accounts, account_count);
			}
		}
		break;
	case ASK_SCORES_RANGE:
	{
		int64_t low = ask->from < ask->to ? ask->from : ask->to;
		int64_t high = ask->from < ask->to ? ask->to : ask->from;
		int64_t added = 0;
		for (int32_t i = 0; i < b->count && added < ask->count; i++)
		{
			if ((int64_t)b->entries[i].value >= low && (int64_t)b->entries[i].value <= high)
			{
				add_row(data, b, i, map, accounts, account_count);
				added++;
			}
		}
		break;
	}
	}
}

SDK_EXPORT void GetScores(uint32_t ask_id, const char *label, get_scores_fn fn, void *collection_handle)
{
	ensure_seeded();
	if (fn == NULL)
	{
		return;
	}
	if (sdk_current_account() == 0 || sdk_type_of(collection_handle) != &COLLECTION_TYPE)
	{
		post_answer(deliver_get_scores, ask_id, label, (void *)fn, NULL, NULL, 0);
		return;
	}
	const scores_ask_collection *collection = (const scores_ask_collection *)collection_handle;
	void *map = sdk_player_map_new();
	int32_t *accounts = NULL;
	int32_t account_count = 0;
	sdk_array *responses = sdk_array_new(&SCORES_RESPONSE_TYPE);
	for (int32_t i = 0; i < collection->count; i++)
	{
		const scores_ask *ask = &collection->asks[i];
		scores_response *response = scores_response_new(ask->id);
		for (int32_t k = 0; k < ask->board_count; k++)
		{
			const board *b = board_get(ask->boards[k]);
			if (b != NULL)
			{
				board_data *data = board_data_new(b->key, (uint32_t)b->count, b->direction);
				fill_board(data, b, ask, map, &accounts, &account_count);
				sdk_array_push(response->boards, data);
			}
		}
		sdk_array_push(responses, response);
	}
	free(accounts);
	post_answer(deliver_get_scores, ask_id, label, (void *)fn, map, responses, 1);
}
