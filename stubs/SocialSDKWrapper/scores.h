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

#endif
