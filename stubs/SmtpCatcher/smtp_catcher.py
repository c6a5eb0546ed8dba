#!/usr/bin/env python3
# Stand-in for the mail server that the ExchangeServer setting names: a minimal SMTP receiver on
# 127.0.0.1 that stores every message it accepts as DIR/<time>-<n>.eml (the message text as
# received, after an "X-Envelope-To:" line). Nothing is relayed anywhere.
# usage: smtp_catcher.py PORT DIR
import itertools
import os
import socketserver
import sys
import threading
import time

counter = itertools.count(1)
lock = threading.Lock()


class Handler(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode("ascii"))

    def handle(self):
        self.reply("220 localhost SMTP stand-in")
        rcpts = []
        while True:
            line = self.rfile.readline()
            if not line:
                return
            cmd = line.decode("latin-1").strip()
            verb = cmd[:4].upper()
            if verb in ("EHLO", "HELO"):
                self.reply("250 localhost")
            elif verb == "MAIL":
                rcpts = []
                self.reply("250 OK")
            elif verb == "RCPT":
                rcpts.append(cmd.split(":", 1)[1].strip().strip("<>"))
                self.reply("250 OK")
            elif verb == "DATA":
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                data = []
                while True:
                    l = self.rfile.readline()
                    if not l or l in (b".\r\n", b".\n"):
                        break
                    data.append(l[1:] if l.startswith(b"..") else l)
                with lock:
                    n = next(counter)
                name = os.path.join(sys.argv[2], "%s-%04d.eml" % (time.strftime("%Y%m%d-%H%M%S"), n))
                with open(name + ".tmp", "wb") as f:
                    f.write(("X-Envelope-To: %s\r\n" % ", ".join(rcpts)).encode("ascii"))
                    f.writelines(data)
                os.rename(name + ".tmp", name)
                self.reply("250 OK stored")
            elif verb in ("RSET", "NOOP"):
                rcpts = [] if verb == "RSET" else rcpts
                self.reply("250 OK")
            elif verb == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("502 Command not implemented")


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    os.makedirs(sys.argv[2], exist_ok=True)
    with Server(("127.0.0.1", int(sys.argv[1])), Handler) as server:
        print("SMTP stand-in on 127.0.0.1:%s, messages in %s" % (sys.argv[1], sys.argv[2]), flush=True)
        server.serve_forever()
