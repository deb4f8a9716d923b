#!/usr/bin/env python3
"""Stand-in for the USB cash drawer: a pseudo-terminal that answers the drawer's commands.

drawer.py PORT COMMAND... links the terminal as PORT (a name that Mono's SerialPort.GetPortNames()
lists, such as /dev/ttyUSB9) and as PORT upper-cased, the name that the service object opens;
then runs COMMAND with DRAWER_PORT=PORT and ends with it, with its exit code.
Commands come framed STX text ETX: CMD_OPEN opens the drawer and answers "OK\\n"; GET_STATE
answers "HIGH\\n" while it is open, "LOW\\n" while it is shut. It starts shut.
"""
import os
import pty
import subprocess
import sys
import threading
import tty


def serve(master):
    opened, pending = False, b""
    while True:
        pending += os.read(master, 64)
        while b"\x03" in pending:
            frame, _, pending = pending.partition(b"\x03")
            command = frame.rpartition(b"\x02")[2]
            if command == b"CMD_OPEN":
                opened = True
                os.write(master, b"OK\n")
            elif command == b"GET_STATE":
                os.write(master, b"HIGH\n" if opened else b"LOW\n")


port = sys.argv[1]
master, slave = pty.openpty()
tty.setraw(slave)
links = [port, port.upper()]
os.makedirs(os.path.dirname(links[1]), exist_ok=True)
for link in links:
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
threading.Thread(target=serve, args=(master,), daemon=True).start()
try:
    code = subprocess.call(sys.argv[2:], env=dict(os.environ, DRAWER_PORT=port))
finally:
    for link in links:
        os.remove(link)
sys.exit(code)
