/* Stand-in for the MySQL server (MySQL5/bin/mysqld.exe) and the mail server (cms206/CourierMS.exe):
   a native program that stays running until it is killed, so that the manager can start, find and
   stop it by name and path. */
#include <unistd.h>

int main(void) {
    for (;;)
        pause();
}
