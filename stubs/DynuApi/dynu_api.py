#!/usr/bin/env python3
# Stand-in for the Dynu DNS web API that DynuApiManager (External/Dynu) calls, on 127.0.0.1: it keeps
# the DNS records it is sent in a JSON file instead of publishing them. Point the DynuBaseUrl setting at
# http://127.0.0.1:PORT/ and DynuUpdateUrl at http://127.0.0.1:PORT/nic/update.
#   GET  oauth2/token   (Basic client id:secret)  -> {"accessToken", "tokenType", "expiresIn", ...}
#   GET  dns/domains    (Bearer token)            -> the records kept
#   POST dns/add        {"name", "ipv4_address"}  -> the new record; an error object has a "type" key
#   GET  dns/delete/N   (Bearer token)            -> true
#   GET  nic/update?hostname=&myip=&username=&password=  -> "good IP" / "nochg IP" / "nohost"
# usage: dynu_api.py PORT RECORDS.json
import base64
import json
import os
import secrets
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

store_path = sys.argv[2]
lock = threading.Lock()
tokens = set()


def load():
    if os.path.exists(store_path):
        with open(store_path) as f:
            return json.load(f)
    return []


def save(records):
    tmp = store_path + ".tmp"
    with open(tmp, "w") as f:
        json.dump(records, f, indent=1)
    os.replace(tmp, store_path)


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, content_type="application/json"):
        data = (body if isinstance(body, str) else json.dumps(body)).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def authorized(self):
        auth = self.headers.get("Authorization", "")
        if auth.split(" ", 1)[-1] in tokens:
            return True
        self.send(401, {"type": "Authentication Exception", "message": "Invalid or expired access token."})
        return False

    def do_GET(self):
        url = urlparse(self.path)
        path = url.path.strip("/")
        if path == "oauth2/token":
            auth = self.headers.get("Authorization", "")
            try:
                client_id, _, secret = base64.b64decode(auth.split(" ", 1)[1]).decode().partition(":")
            except Exception:
                client_id = secret = ""
            if not client_id or not secret:
                return self.send(401, {"type": "Authentication Exception", "message": "Client credentials missing."})
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.send(200, {"accessToken": token, "tokenType": "Bearer", "expiresIn": "3600", "scope": "dns", "roles": ["user"]})
        if path == "dns/domains":
            if self.authorized():
                with lock:
                    self.send(200, load())
            return
        if path.startswith("dns/delete/"):
            if not self.authorized():
                return
            name = path[len("dns/delete/"):].lower()
            with lock:
                records = load()
                kept = [r for r in records if r["name"].lower() != name]
                if len(kept) == len(records):
                    return self.send(404, {"type": "Not Found Exception", "message": "Domain not found."})
                save(kept)
            return self.send(200, "true")
        if path == "nic/update":
            q = {k: v[0] for k, v in parse_qs(url.query).items()}
            with lock:
                records = load()
                match = [r for r in records if r["name"].lower() == q.get("hostname", "").lower()]
                if not match:
                    return self.send(200, "nohost", "text/plain")
                if match[0]["ipv4_address"] == q.get("myip", ""):
                    return self.send(200, "nochg " + match[0]["ipv4_address"], "text/plain")
                match[0]["ipv4_address"] = q.get("myip", "")
                match[0]["updated_at"] = time.strftime("%Y-%m-%dT%H:%M:%S")
                save(records)
            return self.send(200, "good " + q.get("myip", ""), "text/plain")
        self.send(404, {"type": "Not Found Exception", "message": "Unknown path."})

    def do_POST(self):
        path = urlparse(self.path).path.strip("/")
        if path != "dns/add":
            return self.send(404, {"type": "Not Found Exception", "message": "Unknown path."})
        if not self.authorized():
            return
        try:
            body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", "0"))))
            name, ip = body["name"].strip(), body.get("ipv4_address", "")
        except Exception:
            return self.send(400, {"type": "Argument Exception", "message": "Invalid request body."})
        with lock:
            records = load()
            if any(r["name"].lower() == name.lower() for r in records):
                return self.send(200, {"type": "Duplicate Exception", "message": "Domain already exists."})
            now = time.strftime("%Y-%m-%dT%H:%M:%S")
            record = {"id": str(max([int(r["id"]) for r in records] + [0]) + 1), "user_id": "1", "name": name,
                      "token": secrets.token_hex(8), "state": "active", "ipv4_address": ip, "ipv6_address": "",
                      "wildcard_alias": "false", "ttl": "90", "created_at": now, "updated_at": now}
            records.append(record)
            save(records)
        self.send(200, record)

    def log_message(self, fmt, *args):
        sys.stderr.write("dynu-api: " + (fmt % args) + "\n")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
