#!/usr/bin/env python3
# Stand-in for the radio: answers Yaesu, Kenwood or ICOM CAT commands on a port (a virtual pair's far end),
# keeping a frequency that its set commands change. Usage: radio.py yaesu|kenwood|icom PORT
import os, sys

kind, port = sys.argv[1], os.open(sys.argv[2], os.O_RDWR | os.O_NOCTTY)
freq, buf = 7074000, b""
# Yaesu answer lengths by opcode, as FormMain.GetYaesuCatCmdresponsByte gives them (0x03 apart)
YAESU = {0xE7: 1, 0xF7: 1, 0xBB: 2, 0x00: 1, 0x80: 1, 0x08: 1, 0x88: 1}


def bcd(n, count):  # most significant byte first
    return bytes.fromhex("%0*d" % (count * 2, n))


while True:
    data = os.read(port, 256)
    if not data:
        break
    buf += data
    if kind == "yaesu":
        while len(buf) >= 5:
            cmd, buf = buf[:5], buf[5:]
            if cmd[4] == 0x01:
                freq = int(cmd[:4].hex()) * 10
            elif cmd[4] == 0x03:
                os.write(port, bcd(freq // 10, 4) + b"\x01")
            else:
                os.write(port, bytes(YAESU.get(cmd[4], 0)))
    elif kind == "kenwood":
        while b";" in buf:
            cmd, buf = buf.split(b";", 1)
            if cmd == b"FA":
                os.write(port, b"FA%011d;" % freq)
            elif cmd[:2] == b"FA" and len(cmd) == 13 and cmd[2:].isdigit():
                freq = int(cmd[2:])
            else:
                os.write(port, b"ID019;" if cmd == b"ID" else b"?;")
    else:
        while b"\xfd" in buf:
            frame, buf = buf.split(b"\xfd", 1)
            os.write(port, frame + b"\xfd")  # echo
            head = b"\xfe\xfe" + bytes([frame[3], frame[2]])
            if frame[4] == 0x03:
                os.write(port, head + b"\x03" + bcd(freq, 5)[::-1] + b"\xfd")
            elif frame[4] == 0x05:
                freq = int(frame[5:10][::-1].hex())
                os.write(port, head + b"\xfb\xfd")
            else:
                os.write(port, head + b"\xfa\xfd")
