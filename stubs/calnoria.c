/*
 * Stand-in for the CAN card's driver (calnoria), which the program calls through P/Invoke from
 * CALNORIA_wrapper. Instead of a CAN bus it carries each frame as one UDP datagram (id as 4 bytes
 * little-endian, dlc, 8 data bytes) to the stand-in controller at the address in the environment
 * variable CALNORIA_BUS ("host:port", e.g. localhost:5500), and reads the controller's frames back.
 */
#include <netdb.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

static struct sockaddr_storage bus;
static socklen_t buslen;

/* Opens channel 1..3; returns a handle, or -1 when the bus is not set or not found. */
int CAN_Open(unsigned channel)
{
    char host[256], *port;
    const char *env = getenv("CALNORIA_BUS");
    struct addrinfo hints = {0}, *ai;
    if (!env || channel < 1 || channel > 3 || strlen(env) >= sizeof host) return -1;
    strcpy(host, env);
    if (!(port = strrchr(host, ':'))) return -1;
    *port++ = 0;
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_DGRAM;
    if (getaddrinfo(host, port, &hints, &ai) != 0) return -1;
    memcpy(&bus, ai->ai_addr, ai->ai_addrlen);
    buslen = ai->ai_addrlen;
    freeaddrinfo(ai);
    return socket(AF_INET, SOCK_DGRAM, 0);
}

int CAN_Write(int h, unsigned id, unsigned char dlc, const unsigned char *data)
{
    unsigned char f[13] = {id, id >> 8, id >> 16, id >> 24, dlc};
    memcpy(f + 5, data, dlc > 8 ? 8 : dlc);
    return sendto(h, f, sizeof f, 0, (struct sockaddr *)&bus, buslen) == sizeof f ? 1 : -1;
}

/* Returns 1 with a frame, 0 when none came within timeoutMs, -1 on an error. */
int CAN_Read(int h, unsigned *id, unsigned char *dlc, unsigned char *data, int timeoutMs)
{
    unsigned char f[13];
    struct pollfd p = {h, POLLIN, 0};
    if (poll(&p, 1, timeoutMs) <= 0) return 0;
    if (recv(h, f, sizeof f, 0) != sizeof f) return -1;
    *id = f[0] | f[1] << 8 | f[2] << 16 | (unsigned)f[3] << 24;
    *dlc = f[4];
    memcpy(data, f + 5, 8);
    return 1;
}

void CAN_Close(int h)
{
    close(h);
}
