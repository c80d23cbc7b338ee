/*
 * Stand-in for the machine's controller. It keeps an in table of 25 modules x 8 ports, the
 * outputs it last got from the panel, the charger state and the settings held on its card, and
 * answers the panel on a serial port (the far end of a socat pty pair; frames as described at the
 * top of src/ComFunc.cs) and on the CAN stand-in (UDP on this machine, see calnoria.c).
 *   usage: controller SERIALPORT UDPPORT [PASSKEY]
 * Lines on standard input: "ID PORT VALUE" sets an input, "charger 0|1" unplugs or plugs the
 * charger. It prints every output change ("ut ID PORT VALUE") and setting written ("inst N V").
 * Outputs are echoed into the in table, as a controller reports the state of its outputs.
 */
#include <fcntl.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <termios.h>
#include <unistd.h>

static unsigned char in[25][8], out[25][8], settings[256], charger = 1;
static unsigned key;

static void setOut(int id, const unsigned char *v)
{
    for (int p = 0; p < 8; p++) {
        if (out[id - 1][p] != v[p]) printf("ut %d %d %d\n", id, p + 1, v[p]);
        out[id - 1][p] = in[id - 1][p] = v[p];
    }
}

static void sendFrame(int fd, char cmd, const unsigned char *data, int n)
{
    unsigned char f[260];
    int sum = 0;
    f[0] = n + 3; f[1] = cmd; f[2] = key; f[3] = key >> 8;
    memcpy(f + 4, data, n);
    for (int i = 0; i < n + 4; i++) sum += f[i];
    f[n + 4] = (256 - sum % 256) % 256;
    write(fd, f, n + 5);
}

static void serialFrame(int fd, const unsigned char *f)
{
    int len = f[0];
    unsigned char d[1 + 25 * 9];
    if (f[1] == 'U') {
        for (int i = 4; i + 9 <= len + 1; i += 9)
            if (f[i] >= 1 && f[i] <= 25) setOut(f[i], f + i + 1);
        d[0] = charger;
        for (int id = 1; id <= 25; id++) {
            d[1 + (id - 1) * 9] = id;
            memcpy(d + 2 + (id - 1) * 9, in[id - 1], 8);
        }
        sendFrame(fd, 'I', d, sizeof d);
    }
    if ((f[1] == 'W' && len == 5) || (f[1] == 'R' && len == 4)) {
        if (f[1] == 'W') { settings[f[4]] = f[5]; printf("inst %d %d\n", f[4], f[5]); }
        d[0] = f[4]; d[1] = settings[f[4]];
        sendFrame(fd, 'S', d, 2);
    }
}

static void canSend(int s, struct sockaddr_in *to, unsigned id, const unsigned char *data, int dlc)
{
    unsigned char f[13] = {id, id >> 8, 0, 0, dlc};
    memcpy(f + 5, data, dlc);
    sendto(s, f, sizeof f, 0, (struct sockaddr *)to, sizeof *to);
}

int main(int argc, char **argv)
{
    if (argc < 3) { fprintf(stderr, "usage: controller SERIALPORT UDPPORT [PASSKEY]\n"); return 2; }
    key = argc > 3 ? atoi(argv[3]) : 0;
    setvbuf(stdout, NULL, _IOLBF, 0);
    setvbuf(stdin, NULL, _IONBF, 0); /* lines left in a stdio buffer would wait for the next poll */
    int fd = open(argv[1], O_RDWR | O_NOCTTY);
    if (fd < 0) { perror(argv[1]); return 1; }
    tcflush(fd, TCIOFLUSH);
    int s = socket(AF_INET, SOCK_DGRAM, 0);
    struct sockaddr_in a = {0};
    a.sin_family = AF_INET;
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    a.sin_port = htons(atoi(argv[2]));
    if (bind(s, (struct sockaddr *)&a, sizeof a) < 0) { perror("udp"); return 1; }
    unsigned char buf[1024];
    int n = 0;
    char line[100];
    struct pollfd p[3] = {{0, POLLIN, 0}, {fd, POLLIN, 0}, {s, POLLIN, 0}};
    for (;;) {
        poll(p, 3, -1);
        if (p[0].revents) {
            int id, port, v;
            if (!fgets(line, sizeof line, stdin)) return 0;
            if (sscanf(line, "charger %d", &v) == 1) charger = v != 0;
            else if (sscanf(line, "%d %d %d", &id, &port, &v) == 3 && id >= 1 && id <= 25 && port >= 1 && port <= 8)
                in[id - 1][port - 1] = v;
        }
        if (p[1].revents) {
            int r = read(fd, buf + n, sizeof buf - n);
            if (r > 0) n += r;
            /* whole frames off the buffer; a bad checksum drops one byte */
            while (n >= 2 && n >= buf[0] + 2) {
                int len = buf[0], sum = 0, used = 1;
                for (int i = 0; i < len + 2; i++) sum += buf[i];
                if (len >= 3 && sum % 256 == 0) { serialFrame(fd, buf); used = len + 2; }
                memmove(buf, buf + used, n - used);
                n -= used;
            }
        }
        if (p[2].revents) {
            unsigned char f[13];
            struct sockaddr_in from;
            socklen_t fl = sizeof from;
            if (recvfrom(s, f, sizeof f, 0, (struct sockaddr *)&from, &fl) != sizeof f) continue;
            unsigned id = f[0] | f[1] << 8;
            if (id > 0x200 && id <= 0x200 + 25) setOut(id - 0x200, f + 5);
            if (id == 0) {
                unsigned char h[3] = {key, key >> 8, charger};
                canSend(s, &from, 0x080, h, 3);
                for (int m = 1; m <= 25; m++) canSend(s, &from, 0x100 + m, in[m - 1], 8);
            }
        }
    }
}
