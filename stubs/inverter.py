#!/usr/bin/env python3
# Stands in for the battery inverter/charger on the panel's inverter port (CVictron's serial
# link). Run on one end of a socat pty pair: `inverter.py PTY`. Every frame is LEN, bytes, and a
# checksum that makes the whole frame sum to 0 mod 256. It answers the LED request ('L') with an
# LED frame and each state frame ('S': state, shore limit as 255 = 100 % of max, max current) with a
# DC frame, both computed from its own state: a 12 V battery whose volts rise while the charger
# runs on shore power (limited by the last limit and max received) and fall while the inverter
# feeds its load. It prints each state, limit and maximum it takes.
import os, sys, time, tty

OFF, CHARGE_ONLY, INVERTER_ONLY, ON = 4, 1, 2, 3
state, lim, mx, cv = OFF, 0, 0, 1260      # cv: battery volts in hundredths
LOAD = 345                                # the inverter's load, hundredths of an ampere


def frame(payload):
    b = bytes([len(payload)]) + bytes(payload)
    return b + bytes([-sum(b) & 255])


def mains():
    return state in (CHARGE_ONLY, ON) and lim > 0


def inverting():
    return state == INVERTER_ONLY or (state == ON and not mains())


def charger():
    """Charger current in hundredths of an ampere: the shore limit's share of max, a tenth at float."""
    c = lim * mx * 100 // 255 if mains() else 0
    return c // 10 if cv >= 1440 else c


def leds():
    on = blink = 0
    if mains():
        on |= 1 | (4 if cv < 1380 else 2 if cv < 1440 else 8)   # mains + bulk / absorption / float
        if lim < 255:                                          # held back by the shore limit: mains blinks
            blink |= 1
            if int(time.time() * 2) % 2:
                on &= ~1
    if inverting():
        on |= 16
        if cv < 1200:
            on |= 64                                           # low battery
    return frame([0xFF, ord('L'), on, blink, 0])


def dc():
    global cv
    used = LOAD if inverting() else 0
    cv = max(1100, min(1440, cv + (charger() - used) / 2000))
    c = charger()
    v = round(cv)
    return frame([0x20, 0, 0, 0, 0, 0, v & 255, v >> 8, used & 255, used >> 8 & 255, used >> 16,
                  c & 255, c >> 8 & 255, c >> 16, 0])


def main():
    global state, lim, mx
    fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    buf = b''
    while True:
        try:
            data = os.read(fd, 256)
        except OSError:
            return
        if not data:
            return
        buf += data
        while len(buf) >= 2 and len(buf) >= buf[0] + 2:
            n = buf[0] + 2
            if buf[0] > 16 or buf[1] != 0xFF or sum(buf[:n]) & 255:
                buf = buf[1:]                                  # not a frame start: resync
                continue
            f, buf = buf[:n], buf[n:]
            if f[2] == ord('L'):
                os.write(fd, leds())
            elif f[2] == ord('S') and n == 9:
                if (f[3], f[4], f[5]) != (state, lim, mx) or f[7] == 0x16:
                    state, lim, mx = f[3], f[4], f[5]
                    print('state %d limit %d max %d%s' % (state, lim, mx, ' (stop)' if f[7] == 0x16 else ''), flush=True)
                os.write(fd, dc())


if __name__ == '__main__':
    main()
