/* For the RS232 route through a pseudo terminal (socat): Mono 6.8's SerialPort.Open fails on a pty, which has
   no modem lines (TIOCMGET gives ENOTTY). This answers TIOCMGET there with "no lines set".
   gcc -shared -fPIC -o /tmp/ptyshim.so ptyshim.c -ldl;  LD_PRELOAD=/tmp/ptyshim.so mono WatchDogPRO.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
	static int (*echt)(int, unsigned long, void *);
	va_list ap;
	va_start(ap, req);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!echt)
		echt = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	int r = echt(fd, req, arg);
	if (r == -1 && errno == ENOTTY && req == TIOCMGET)
	{
		*(int *)arg = 0;
		return 0;
	}
	return r;
}
