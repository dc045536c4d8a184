/* Stand-in device state shared by the native device library stand-ins (winmm, mpusbapi, inpout32).
   The devices are not here: their state is a text file of "key value" lines, named by the
   environment variable DEVICE_STATE. A run writes the device's inputs there and reads back what
   the driver put on its outputs. Without the variable no device is connected. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STATE_MAX 65536

static int state_load(char *buf)
{
	const char *path = getenv("DEVICE_STATE");
	FILE *f;
	size_t n;
	buf[0] = '\0';
	if (path == NULL || (f = fopen(path, "r")) == NULL)
		return 0;
	n = fread(buf, 1, STATE_MAX - 1, f);
	buf[n] = '\0';
	fclose(f);
	return 1;
}

/* Finds the line "key value" and returns the start of its line, or NULL. */
static char *state_find(char *buf, const char *key)
{
	size_t k = strlen(key);
	char *p = buf;
	while (*p) {
		if (strncmp(p, key, k) == 0 && (p[k] == ' ' || p[k] == '\n' || p[k] == '\0'))
			return p;
		p = strchr(p, '\n');
		if (p == NULL)
			break;
		p++;
	}
	return NULL;
}

/* Copies the value of key (the rest of its line) into val; returns 0 when the key is absent. */
static int state_get(const char *key, char *val, size_t n)
{
	static char buf[STATE_MAX];
	char *p, *e;
	size_t len;
	val[0] = '\0';
	if (!state_load(buf) || (p = state_find(buf, key)) == NULL)
		return 0;
	p += strlen(key);
	if (*p == ' ')
		p++;
	e = strchr(p, '\n');
	len = e ? (size_t)(e - p) : strlen(p);
	if (len >= n)
		len = n - 1;
	memcpy(val, p, len);
	val[len] = '\0';
	return 1;
}

static long state_int(const char *key, long def)
{
	char val[64];
	if (!state_get(key, val, sizeof val) || val[0] == '\0')
		return def;
	return strtol(val, NULL, 0);
}

/* Sets key to val in the state file, keeping the other lines. */
static void state_set(const char *key, const char *val)
{
	static char buf[STATE_MAX];
	const char *path = getenv("DEVICE_STATE");
	char *p, *e;
	FILE *f;
	if (path == NULL)
		return;
	state_load(buf);
	if ((f = fopen(path, "w")) == NULL)
		return;
	p = state_find(buf, key);
	if (p != NULL) {
		e = strchr(p, '\n');
		fwrite(buf, 1, p - buf, f);
		fprintf(f, "%s %s\n", key, val);
		if (e != NULL)
			fputs(e + 1, f);
	} else {
		fputs(buf, f);
		if (buf[0] && buf[strlen(buf) - 1] != '\n')
			fputc('\n', f);
		fprintf(f, "%s %s\n", key, val);
	}
	fclose(f);
}
