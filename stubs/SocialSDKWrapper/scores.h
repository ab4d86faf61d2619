/* Stand-in for the native social SDK and its server, written from the managed side's calls: the boards that
 * scores.c keeps, as tournaments.c opens them for its rooms. */
#ifndef SCORES_H
#define SCORES_H

#include "sdk.h"

/* Board directions: which score ranks first. */
#define BOARD_HIGHEST_FIRST 0
#define BOARD_LOWEST_FIRST 1

/* True when the server keeps a board with this key. */
int scores_board_exists(uint32_t key);
/* Opens an empty board (nothing when the key is taken); true when it was opened. */
int scores_open_board(uint32_t key, uint8_t direction);
/* Puts the account's score on the board (a seeded room's score; nothing when it has one there). */
void scores_put(uint32_t key, int32_t account, uint32_t value);
/* The account's position on the board (0 first) and its score, or -1 when it has none there. */
int32_t scores_position(uint32_t key, int32_t account, uint32_t *value);

#endif
