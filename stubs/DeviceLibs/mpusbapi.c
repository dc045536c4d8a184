/* Stand-in for mpusbapi.dll (libmpusbapi.so): the _MPUSB* calls of the SysaZa driver and the
   LCD plug-in, answering for two devices kept in the device state file (devstate.h):
   - the USB IO board (vid_04d8&pid_fa4b): usb_board (boards connected), usb_board_serial,
     usb_inputs (three input bytes, sent back for the read request 0x03) and usb_outputs (the two
     output bytes of the last 0xFF packet);
   - the 16x2 LCD (vid_04d8&pid_01ff): lcd (displays connected), lcd_serial (sent back for 0x79),
     lcd_text (0x80: count, characters), lcd_cursor (0x81: x, y), both reset by 0x82.
   A handle serves the one direction it was opened for (dwDir: 0 write, 1 read), as the real
   library's does. A write to a device no longer connected fails, and a read with no reply
   pending times out. */
#include "devstate.h"

#define BOARD 0
#define LCD 1
#define MAX_HANDLES 32
#define MP_WRITE 0
#define MP_READ 1

static const char *vid_pid[2] = { "vid_04d8&pid_fa4b", "vid_04d8&pid_01ff" };
static const char *count_key[2] = { "usb_board", "lcd" };
static const char *serial_key[2] = { "usb_board_serial", "lcd_serial" };

static int handles[MAX_HANDLES]; /* device + 1 of each open handle, 0 when free */
static unsigned int dirs[MAX_HANDLES]; /* direction each handle was opened for */
static unsigned char reply[2][64];
static unsigned int reply_len[2];

/* The device a VID/PID string names; serial points at the serial number after '\', if any. */
static int device_of(const char *pVID_PID, const char **serial)
{
	int d;
	for (d = 0; d < 2; d++) {
		size_t n = strlen(vid_pid[d]);
		if (strncmp(pVID_PID, vid_pid[d], n) == 0) {
			*serial = pVID_PID[n] == '\\' ? pVID_PID + n + 1 : NULL;
			return d;
		}
	}
	return -1;
}

unsigned int _MPUSBGetDeviceCount(const char *pVID_PID)
{
	const char *serial;
	char sn[64];
	int d = device_of(pVID_PID, &serial);
	long n;
	if (d < 0)
		return 0;
	n = state_int(count_key[d], 0);
	if (serial != NULL) {
		state_get(serial_key[d], sn, sizeof sn);
		return n > 0 && strcmp(serial, sn) == 0 ? 1 : 0;
	}
	return (unsigned int)n;
}

int _MPUSBOpen(unsigned int instance, const char *pVID_PID, const char *pEP, unsigned int dwDir, unsigned int dwReserved)
{
	int h;
	const char *serial;
	int d = device_of(pVID_PID, &serial);
	if (d < 0 || instance >= _MPUSBGetDeviceCount(pVID_PID))
		return -1;
	for (h = 0; h < MAX_HANDLES; h++) {
		if (handles[h] == 0) {
			handles[h] = d + 1;
			dirs[h] = dwDir;
			return h;
		}
	}
	return -1;
}

static int is_open(int handle)
{
	return handle >= 0 && handle < MAX_HANDLES && handles[handle] != 0;
}

static int device_of_handle(int handle, unsigned int dir)
{
	if (!is_open(handle) || dirs[handle] != dir)
		return -1;
	if (state_int(count_key[handles[handle] - 1], 0) == 0)
		return -1;
	return handles[handle] - 1;
}

int _MPUSBWrite(int handle, const unsigned char *pData, unsigned int dwLen, unsigned int *pLength, unsigned int dwMilliseconds)
{
	char val[64];
	int d = device_of_handle(handle, MP_WRITE);
	*pLength = 0;
	if (d < 0 || dwLen == 0)
		return 0;
	if (d == BOARD) {
		if (pData[0] == 0xFF && dwLen >= 3) {
			snprintf(val, sizeof val, "%d %d", pData[1], pData[2]);
			state_set("usb_outputs", val);
		} else if (pData[0] == 0x03) {
			int b0 = 0, b1 = 0, b2 = 0;
			state_get("usb_inputs", val, sizeof val);
			sscanf(val, "%i %i %i", &b0, &b1, &b2);
			reply[d][0] = (unsigned char)b0;
			reply[d][1] = (unsigned char)b1;
			reply[d][2] = (unsigned char)b2;
			reply_len[d] = 3;
		}
	} else if (pData[0] == 0x80 && dwLen >= 2) {
		unsigned int n = pData[1];
		if (n > 16 || n + 2 > dwLen)
			n = 0;
		memcpy(val, pData + 2, n);
		val[n] = '\0';
		state_set("lcd_text", val);
	} else if (pData[0] == 0x81 && dwLen >= 3) {
		snprintf(val, sizeof val, "%d %d", pData[1], pData[2]);
		state_set("lcd_cursor", val);
	} else if (pData[0] == 0x82) {
		state_set("lcd_text", "");
		state_set("lcd_cursor", "1 1");
	} else if (pData[0] == 0x79) {
		memset(reply[d], 0, 8);
		state_get(serial_key[d], val, sizeof val);
		strncpy((char *)reply[d], val, 7);
		reply_len[d] = 8;
	}
	*pLength = dwLen;
	return 1;
}

int _MPUSBRead(int handle, unsigned char *pData, unsigned int dwLen, unsigned int *pLength, unsigned int dwMilliseconds)
{
	int d = device_of_handle(handle, MP_READ);
	*pLength = 0;
	if (d < 0 || reply_len[d] == 0)
		return 0;
	*pLength = reply_len[d] < dwLen ? reply_len[d] : dwLen;
	memcpy(pData, reply[d], *pLength);
	reply_len[d] = 0;
	return 1;
}

int _MPUSBClose(int handle)
{
	if (!is_open(handle))
		return 0;
	handles[handle] = 0;
	return 1;
}
