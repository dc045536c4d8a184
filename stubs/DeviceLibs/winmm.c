/* Stand-in for winmm.dll (libwinmm.so): the joystick calls of the Joystick1 driver, answered
   from the device state file (devstate.h): joy_devs (joysticks connected), joy_x, joy_y, joy_z
   and joy_buttons (bit n is button n+1). */
#include "devstate.h"

#define JOYERR_UNPLUGGED 167

typedef struct {
	unsigned int wXpos;
	unsigned int wYpos;
	unsigned int wZpos;
	unsigned int wButtons;
} JOYINFO;

unsigned int joyGetNumDevs(void)
{
	return (unsigned int)state_int("joy_devs", 0);
}

unsigned int joyGetPos(unsigned int uJoyID, JOYINFO *pji)
{
	if (uJoyID >= (unsigned int)state_int("joy_devs", 0))
		return JOYERR_UNPLUGGED;
	pji->wXpos = (unsigned int)state_int("joy_x", 0);
	pji->wYpos = (unsigned int)state_int("joy_y", 0);
	pji->wZpos = (unsigned int)state_int("joy_z", 0);
	pji->wButtons = (unsigned int)state_int("joy_buttons", 0);
	return 0;
}
