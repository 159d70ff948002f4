/* Stand-in for the browser's part of the WebGL build: the openWindow function Link calls through [DllImport("__Internal")]; it prints the window the browser would open. */
#include <stdio.h>

void openWindow(const char* url)
{
	printf("[browser] open window: %s\n", url ? url : "");
	fflush(stdout);
}
