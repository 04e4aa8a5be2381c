#!/usr/bin/env python3
"""Stand-in for the touch-display controller, which these machines lack.

Not the device's firmware: a plain Modbus TCP slave (function codes 3, 4, 6 and 16) that answers
what the program asks of a controller and keeps what is written to it:
- identity: input registers 1000-1002 (HW id, FW, FS) and 31-33 (the same, for the HW check);
- the clock: input registers 34-40 (seconds, minutes, hours, weekday, day, month, year - 2000),
  set by the SET_RTC command (10) of the command mailbox;
- the command mailbox at holding register 0xFF72 with the bootloader: REBOOT (6) enters it (after
  --reboot-seconds, while the application still answers),
  ERASE (1) clears an image of the given length, DATA (2) writes words at a byte offset,
  VERIFY (0) compares the image's CRC with the one sent and puts 0xD0FE (or 0xBAD0) into the
  result register 0xFFFC, START (5) leaves it; holding registers 0xFFFD-0xFFFF give FS, HW and
  FW (FW + 0x8000 while in the bootloader);
- real-time debug: input register 100 (count of debug values), 101 (used RAM x10), 102... (the
  values); holding registers 150, 20670 (active scheme), 20671 (logic config CRC) and 20672...
  (commands) keep what is written.
Every other register reads as what was last written to it, else 0.

Run: python3 stubs/controller/controller.py --port 1502 [--image FILE] [--reboot-seconds S]
With --image, the image held after a firmware update is written to FILE.
"""
import argparse
import datetime
import socketserver
import struct
import threading
import time

HW_ID = 0x0A41
MAILBOX, USB_FLAG, RESULT, BOOT_FS, BOOT_HW, BOOT_FW = 0xFF72, 0xFFFB, 0xFFFC, 0xFFFD, 0xFFFE, 0xFFFF
VERIFY_OK, VERIFY_BAD = 0xD0FE, 0xBAD0
DEBUG_COUNT, DEBUG_VALUES = 4, 102


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


class Controller:
    def __init__(self, fw, fs, image_file, reboot_seconds):
        self.lock = threading.Lock()
        self.holding = {}
        self.inputs = {1000: HW_ID, 1001: fw, 1002: fs, 31: HW_ID, 32: fw, 33: fs, 100: DEBUG_COUNT, 101: 123}
        self.fw, self.fs = fw, fs
        self.boot_at = None
        self.reboot_seconds = reboot_seconds
        self.image = bytearray()
        self.clock_offset = 0.0
        self.image_file = image_file
        self.started = time.time()

    def now(self):
        return datetime.datetime.now() + datetime.timedelta(seconds=self.clock_offset)

    def read_input(self, reg):
        t = self.now()
        clock = {34: t.second, 35: t.minute, 36: t.hour, 37: t.isoweekday() % 7, 38: t.day, 39: t.month, 40: t.year - 2000}
        if reg in clock:
            return clock[reg]
        if DEBUG_VALUES <= reg < DEBUG_VALUES + DEBUG_COUNT:
            return (int(time.time() - self.started) + reg - DEBUG_VALUES) & 0xFFFF
        return self.inputs.get(reg, 0)

    def read_holding(self, reg):
        boot = {BOOT_FS: self.fs, BOOT_HW: HW_ID, BOOT_FW: (self.fw | 0x8000) if self.in_bootloader() else self.fw}
        return boot.get(reg, self.holding.get(reg, 0))

    def in_bootloader(self):
        return self.boot_at is not None and time.time() >= self.boot_at

    def write(self, start, values):
        for i, v in enumerate(values):
            self.holding[start + i] = v
        if start == MAILBOX:
            self.command(values)

    def command(self, v):
        cmd = v[0]
        if cmd == 6:
            self.boot_at = time.time() + self.reboot_seconds
        elif cmd == 1:
            self.image = bytearray(b'\xff' * (v[4] | v[5] << 16))
            self.holding[RESULT] = 0
        elif cmd == 2:
            offset = v[4] | v[5] << 16
            for w in v[6:-1]:
                for b in (w & 0xFF, w >> 8):
                    if offset < len(self.image):
                        self.image[offset] = b
                    offset += 1
        elif cmd == 0:
            length = v[4] | v[5] << 16
            self.holding[RESULT] = VERIFY_OK if crc16(self.image[:length]) == v[6] else VERIFY_BAD
        elif cmd == 5:
            self.boot_at = None
            if self.image_file:
                with open(self.image_file, 'wb') as f:
                    f.write(self.image)
        elif cmd == 10:
            ts = v[4] | v[5] << 16
            set_to = datetime.datetime(1970, 1, 1) + datetime.timedelta(seconds=ts)
            self.clock_offset = (set_to - datetime.datetime.now()).total_seconds()

    def handle(self, pdu):
        fc = pdu[0]
        with self.lock:
            if fc in (3, 4):
                start, count = struct.unpack('>HH', pdu[1:5])
                if not 1 <= count <= 125:
                    return bytes([fc | 0x80, 3])
                read = self.read_holding if fc == 3 else self.read_input
                values = [read((start + i) & 0xFFFF) for i in range(count)]
                return bytes([fc, 2 * count]) + struct.pack('>%dH' % count, *values)
            if fc == 6:
                start, value = struct.unpack('>HH', pdu[1:5])
                self.write(start, [value])
                return pdu[:5]
            if fc == 16:
                start, count, nbytes = struct.unpack('>HHB', pdu[1:6])
                values = list(struct.unpack('>%dH' % count, pdu[6:6 + 2 * count]))
                self.write(start, values)
                return pdu[:5]
        return bytes([fc | 0x80, 1])


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        buf = b''
        while True:
            data = self.request.recv(4096)
            if not data:
                return
            buf += data
            while len(buf) >= 7:
                tid, pid, length, unit = struct.unpack('>HHHB', buf[:7])
                if len(buf) < 6 + length:
                    break
                pdu, buf = buf[7:6 + length], buf[6 + length:]
                reply = self.server.controller.handle(pdu)
                self.request.sendall(struct.pack('>HHHB', tid, 0, len(reply) + 1, unit) + reply)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    p = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    p.add_argument('--port', type=int, default=1502)
    p.add_argument('--fw', type=int, default=1)
    p.add_argument('--fs', type=int, default=1)
    p.add_argument('--image', default=None)
    p.add_argument('--reboot-seconds', type=float, default=0)
    a = p.parse_args()
    server = Server(('127.0.0.1', a.port), Handler)
    server.controller = Controller(a.fw, a.fs, a.image, a.reboot_seconds)
    print('controller stand-in on 127.0.0.1:%d' % a.port, flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
