/* Stand-in for inpout32.dll (libinpout32.so): the port reads and writes of the ParallelPort
   driver on the registers kept in the device state file (devstate.h) as "port_<address> value",
   e.g. port_888 (data register of 0x378) and port_889 (its status register). */
#include "devstate.h"

void Out32(int port, int data)
{
	char key[32], val[32];
	snprintf(key, sizeof key, "port_%d", port);
	snprintf(val, sizeof val, "%d", data & 0xFF);
	state_set(key, val);
}

int Inp32(int port)
{
	char key[32];
	snprintf(key, sizeof key, "port_%d", port);
	return (int)(state_int(key, 0) & 0xFF);
}
