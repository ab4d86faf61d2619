/* Stand-in for the native social SDK's server-side IAP verification and consumption (the exports of
 * Internal/NativeIAPVerificationFunctions.cs) and the part of the server behind them, written from the managed side's
 * calls. It is a plain stand-in of a game's server, not the real SDK or server.
 *
 * The server keeps the transactions it verified and whether each was consumed. A receipt is verified from its text
 * alone, the way a server checks a Google Play purchase: the purchase json must carry the signature made with the
 * app's Google Play key, be a purchased (purchaseState 0) purchase of the product asked about, and be the transaction
 * asked about. The only such receipts are those the billing stand-in (stubs/UnityEngine.Purchasing) issues for a
 * paid purchase; a forged, edited or unsigned receipt is Invalid. A transaction verified before is a duplicate;
 * IAPConsume marks it consumed. Each answer is delivered once, from Tick. */
#include "sdk.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* EAppStore: the only store whose key the server holds is Google Play's. */
#define IAP_STORE_GOOGLE_PLAY 1

/* EIAPVerificationResult */
#define IAP_RESULT_INVALID 0
#define IAP_RESULT_VALID 1

/* The app's Google Play key as the server is configured with it: the billing stand-in's placeholder key, the bytes
 * that GooglePlayTangle.Data() returns (stubs/UnityEngine.Purchasing/Security/Tangles.cs). */
static const char IAP_GOOGLE_PLAY_KEY[] = "stand-in Google Play key: placeholder, not a secret";

typedef void (*iap_verification_cb)(uint32_t ask_id, const char *transaction_id, int32_t result, BOOL32 is_duplicate,
	BOOL32 is_consumed, BOOL32 succeded);
typedef void (*iap_consume_cb)(uint32_t ask_id, BOOL32 succeded);

typedef struct iap_transaction
{
	int32_t store;
	char *transaction_id;
	int consumed;
	struct iap_transaction *next;
} iap_transaction;

static iap_transaction *s_transactions;

static iap_transaction *find_transaction(int32_t store, const char *transaction_id)
{
	for (iap_transaction *t = s_transactions; t != NULL; t = t->next)
	{
		if (t->store == store && strcmp(t->transaction_id, transaction_id) == 0)
		{
			return t;
		}
	}
	return NULL;
}

/* The billing stand-in's receipt signature: 64-bit FNV-1a over the key bytes and then the purchase json's bytes, as
 * 16 lower-case hex digits (BillingService.Sign). */
static void sign(const char *json, char out[17])
{
	uint64_t hash = 14695981039346656037ULL;
	for (const unsigned char *p = (const unsigned char *)IAP_GOOGLE_PLAY_KEY; *p != '\0'; p++)
	{
		hash = (hash ^ *p) * 1099511628211ULL;
	}
	for (const unsigned char *p = (const unsigned char *)json; *p != '\0'; p++)
	{
		hash = (hash ^ *p) * 1099511628211ULL;
	}
	snprintf(out, 17, "%016llx", (unsigned long long)hash);
}

/* Reads a JSON string at *p (which points at its opening quote) into out (UTF-8); returns 0 on malformed text. */
static int read_string(const char **p, char *out, size_t size)
{
	const char *s = *p + 1;
	size_t n = 0;
	while (*s != '"')
	{
		unsigned int c = (unsigned char)*s++;
		if (c == '\0')
		{
			return 0;
		}
		if (c == '\\')
		{
			char e = *s++;
			switch (e)
			{
			case '"': case '\\': case '/': c = (unsigned char)e; break;
			case 'b': c = '\b'; break;
			case 'f': c = '\f'; break;
			case 'n': c = '\n'; break;
			case 'r': c = '\r'; break;
			case 't': c = '\t'; break;
			case 'u':
				if (strlen(s) < 4 || sscanf(s, "%4x", &c) != 1 || c == 0)
				{
					return 0;
				}
				s += 4;
				break;
			default:
				return 0;
			}
		}
		char bytes[3];
		size_t count;
		if (c < 0x80)
		{
			bytes[0] = (char)c;
			count = 1;
		}
		else if (c < 0x800)
		{
			bytes[0] = (char)(0xC0 | (c >> 6));
			bytes[1] = (char)(0x80 | (c & 0x3F));
			count = 2;
		}
		else
		{
			bytes[0] = (char)(0xE0 | (c >> 12));
			bytes[1] = (char)(0x80 | ((c >> 6) & 0x3F));
			bytes[2] = (char)(0x80 | (c & 0x3F));
			count = 3;
		}
		if (n + count >= size)
		{
			return 0;
		}
		memcpy(out + n, bytes, count);
		n += count;
	}
	out[n] = '\0';
	*p = s + 1;
	return 1;
}

static void skip_space(const char **p)
{
	while (**p == ' ' || **p == '\t' || **p == '\r' || **p == '\n')
	{
		(*p)++;
	}
}

/* The purchase fields the server checks, read from a Google Play purchase json (a flat object). */
typedef struct purchase
{
	char order_id[256];
	char product_id[256];
	char purchase_state[32];
} purchase;

/* Returns 0 when json is not a flat JSON object. */
static int read_purchase(const char *json, purchase *out)
{
	memset(out, 0, sizeof(*out));
	const char *p = json;
	skip_space(&p);
	if (*p++ != '{')
	{
		return 0;
	}
	skip_space(&p);
	if (*p == '}')
	{
		return 1;
	}
	for (;;)
	{
		char key[64];
		char value[256];
		skip_space(&p);
		if (*p != '"' || !read_string(&p, key, sizeof(key)))
		{
			return 0;
		}
		skip_space(&p);
		if (*p++ != ':')
		{
			return 0;
		}
		skip_space(&p);
		if (*p == '"')
		{
			if (!read_string(&p, value, sizeof(value)))
			{
				return 0;
			}
		}
		else
		{
			/* A number, true, false or null; nested objects and arrays are not part of a purchase. */
			size_t n = strcspn(p, ",} \t\r\n");
			if (n == 0 || n >= sizeof(value) || strchr("{[", *p) != NULL)
			{
				return 0;
			}
			memcpy(value, p, n);
			value[n] = '\0';
			p += n;
		}
		if (strcmp(key, "orderId") == 0)
		{
			strcpy(out->order_id, value);
		}
		else if (strcmp(key, "productId") == 0)
		{
			strcpy(out->product_id, value);
		}
		else if (strcmp(key, "purchaseState") == 0 && strlen(value) < sizeof(out->purchase_state))
		{
			strcpy(out->purchase_state, value);
		}
		skip_space(&p);
		if (*p == ',')
		{
			p++;
			continue;
		}
		if (*p != '}')
		{
			return 0;
		}
		p++;
		skip_space(&p);
		return *p == '\0';
	}
}

typedef struct verification_answer
{
	iap_verification_cb callback;
	uint32_t ask_id;
	char *transaction_id;
	int32_t result;
	BOOL32 is_duplicate;
	BOOL32 is_consumed;
} verification_answer;

static void deliver_verification(void *ctx)
{
	verification_answer *a = (verification_answer *)ctx;
	a->callback(a->ask_id, a->transaction_id, a->result, a->is_duplicate, a->is_consumed, 1);
}

static void free_verification(void *ctx)
{
	verification_answer *a = (verification_answer *)ctx;
	free(a->transaction_id);
	free(a);
}

/* Verifies the receipt and records its transaction; the answer waits for the next Tick. The price, currency,
 * quantity and user id play no part in whether the purchase was paid. */
static void verify(uint32_t ask_id, iap_verification_cb callback, int32_t store, const char *product_id,
	const char *receipt, const char *transaction_id, const char *signature)
{
	verification_answer *a = (verification_answer *)calloc(1, sizeof(verification_answer));
	a->callback = callback;
	a->ask_id = ask_id;
	a->result = IAP_RESULT_INVALID;

	purchase bought;
	char expected[17];
	int valid = store == IAP_STORE_GOOGLE_PLAY && receipt != NULL && signature != NULL && product_id != NULL
		&& read_purchase(receipt, &bought);
	if (valid)
	{
		sign(receipt, expected);
		valid = strcmp(expected, signature) == 0
			&& strcmp(bought.purchase_state, "0") == 0
			&& bought.order_id[0] != '\0'
			&& strcmp(bought.product_id, product_id) == 0
			&& (transaction_id == NULL || transaction_id[0] == '\0' || strcmp(transaction_id, bought.order_id) == 0);
	}

	if (!valid)
	{
		a->transaction_id = sdk_strdup(transaction_id);
	}
	else
	{
		a->result = IAP_RESULT_VALID;
		a->transaction_id = sdk_strdup(bought.order_id);
		iap_transaction *known = find_transaction(store, bought.order_id);
		if (known != NULL)
		{
			a->is_duplicate = 1;
			a->is_consumed = known->consumed;
		}
		else
		{
			iap_transaction *t = (iap_transaction *)calloc(1, sizeof(iap_transaction));
			t->store = store;
			t->transaction_id = sdk_strdup(bought.order_id);
			t->next = s_transactions;
			s_transactions = t;
		}
	}
	sdk_post(deliver_verification, a, free_verification);
}

SDK_EXPORT void IAPVerification(uint32_t AskID, iap_verification_cb Delegate, int32_t StoreID, const char *ProductId,
	double Price, const char *Currency, int32_t Qunatity, const char *Receipt, const char *TransactionId,
	const char *Signature, const char *UserId)
{
	(void)Price;
	(void)Currency;
	(void)Qunatity;
	(void)UserId;
	verify(AskID, Delegate, StoreID, ProductId, Receipt, TransactionId, Signature);
}

SDK_EXPORT void IAPVerificationNoPrice(uint32_t AskID, iap_verification_cb Delegate, int32_t StoreID,
	const char *ProductId, int32_t Qunatity, const char *Receipt, const char *TransactionId, const char *Signature,
	const char *UserId)
{
	(void)Qunatity;
	(void)UserId;
	verify(AskID, Delegate, StoreID, ProductId, Receipt, TransactionId, Signature);
}

typedef struct consume_answer
{
	iap_consume_cb callback;
	uint32_t ask_id;
	BOOL32 succeded;
} consume_answer;

static void deliver_consume(void *ctx)
{
	consume_answer *a = (consume_answer *)ctx;
	a->callback(a->ask_id, a->succeded);
}

/* Consumes a verified transaction once; an unknown or already consumed one (or a NULL id) is not consumed. */
SDK_EXPORT void IAPConsume(uint32_t AskID, iap_consume_cb Delegate, int32_t StoreID, const char *TransactionID)
{
	consume_answer *a = (consume_answer *)calloc(1, sizeof(consume_answer));
	a->callback = Delegate;
	a->ask_id = AskID;
	iap_transaction *known = TransactionID == NULL ? NULL : find_transaction(StoreID, TransactionID);
	if (known != NULL && !known->consumed)
	{
		known->consumed = 1;
		a->succeded = 1;
	}
	sdk_post(deliver_consume, a, free);
}
