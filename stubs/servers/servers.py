# Stand-in for the launcher's file servers and account service: one process, two threads,
# both on 127.0.0.1.
#   HTTP (default port 8765): GET serves WORKDIR/http (app zips, world screenshots);
#        POST /v1/auth/login and /v1/auth/signup are the account service (users kept in memory).
#   FTP  (default port 2121): pyftpdlib, read-only, home WORKDIR/ftp (Windows/Editor, Windows/Viewer,
#        Windows/Assets with their chks.md5), logged in with the launcher's FTP credential settings
#        (BRALALOR_FTP_USER, BRALALOR_FTP_PASSWORD).
# Usage: python3 stubs/servers/servers.py WORKDIR [--http-port 8765] [--ftp-port 2121]
# Prints "servers ready" on stdout once both listen; stops cleanly on SIGTERM/SIGINT.

import argparse
import email.parser
import email.policy
import functools
import hashlib
import http.server
import json
import logging
import os
import secrets
import signal
import struct
import sys
import threading
import urllib.parse
import zipfile
import zlib

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.log import config_logging
from pyftpdlib.servers import FTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
PROGRAMS_DIR = os.path.join(HERE, "..", "programs")
PARSE_DATA = os.path.join(HERE, "parse-data.json")

FTP_USER = os.environ["BRALALOR_FTP_USER"]
FTP_PASSWORD = os.environ["BRALALOR_FTP_PASSWORD"]

# Files of each app folder on the FTP server: relative path -> text content.
FTP_APPS = {
    "Windows/Editor": {
        "readme.txt": "Bralalor Creator stand-in files.\n",
        "Data/level0.dat": "".join("creator level line %04d: the quick brown fox\n" % i for i in range(80)),
        "Data/Config/settings.ini": "[editor]\nquality=low\n",
    },
    "Windows/Viewer": {
        "readme.txt": "Bralalor Viewer stand-in files.\n",
        "version.txt": "1.0.0\n",
        "Data/world.dat": "".join("viewer world line %04d: jumps over the lazy dog\n" % i for i in range(60)),
        "Data/cache.log": "",
    },
    "Windows/Assets": {"Assets/asset%03d.txt" % i: "asset %03d\n" % i for i in range(120)},
}


def log(msg):
    sys.stderr.write(msg + "\n")
    sys.stderr.flush()


# ---------------------------------------------------------------- work directory layout

def png_bytes(width, height, rgb):
    """A valid single-colour RGB PNG."""
    def chunk(kind, data):
        return (struct.pack(">I", len(data)) + kind + data
                + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF))
    row = b"\x00" + bytes(rgb) * width
    ihdr = struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", ihdr)
            + chunk(b"IDAT", zlib.compress(row * height)) + chunk(b"IEND", b""))


def make_zip(zip_path, program):
    info = zipfile.ZipInfo(program + ".exe", date_time=(2024, 1, 1, 0, 0, 0))
    info.create_system = 3  # Unix, so the mode below is honoured
    info.external_attr = (0o100755 << 16)
    info.compress_type = zipfile.ZIP_DEFLATED
    with open(os.path.join(PROGRAMS_DIR, program + ".exe"), "rb") as f:
        data = f.read()
    with zipfile.ZipFile(zip_path, "w") as z:
        z.writestr(info, data)


def write_ftp_app(folder, files):
    lines = []
    for rel, text in files.items():
        data = text.encode("utf-8")
        path = os.path.join(folder, *rel.split("/"))
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, "wb") as f:
            f.write(data)
        lines.append("%s |-| %d |-| %s" % (rel, len(data), hashlib.md5(data).hexdigest()))
    with open(os.path.join(folder, "chks.md5"), "w", newline="\n") as f:
        f.write("\n".join(lines) + "\n")


def lay_out(workdir):
    apps = os.path.join(workdir, "http", "apps")
    shots = os.path.join(workdir, "http", "screenshots")
    os.makedirs(apps, exist_ok=True)
    os.makedirs(shots, exist_ok=True)
    for program in ("BralalorViewer", "BralalorDesktop"):
        make_zip(os.path.join(apps, program + ".zip"), program)
    with open(PARSE_DATA) as f:
        worlds = json.load(f).get("World", [])
    for i, world in enumerate(worlds):
        name = os.path.basename(world["screenshot"]["name"])
        colour = ((40 + 50 * i) % 256, 120, (200 + 30 * i) % 256)
        with open(os.path.join(shots, name), "wb") as f:
            f.write(png_bytes(64, 36, colour))
    for rel, files in FTP_APPS.items():
        write_ftp_app(os.path.join(workdir, "ftp", *rel.split("/")), files)


# ---------------------------------------------------------------- HTTP: files + account service

USERS = {"tester": {"password": "secret", "email": "tester@example.com"}}
USERS_LOCK = threading.Lock()


def parse_form(content_type, body):
    """Form fields from an urlencoded or multipart/form-data body."""
    if content_type.startswith("multipart/form-data"):
        msg = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
            b"Content-Type: " + content_type.encode() + b"\r\n\r\n" + body)
        fields = {}
        for part in msg.iter_parts():
            name = part.get_param("name", header="content-disposition")
            if name:
                fields[name] = part.get_payload(decode=True).decode("utf-8", "replace")
        return fields
    pairs = urllib.parse.parse_qs(body.decode("utf-8", "replace"), keep_blank_values=True)
    return {k: v[0] for k, v in pairs.items()}


def auth(path, fields):
    username = fields.get("username", "")
    password = fields.get("password", "")
    if path == "/v1/auth/signup":
        email_addr = fields.get("email", "")
        if not username or not password or not email_addr:
            return {"error": "Username, password and email are required"}
        with USERS_LOCK:
            if username in USERS:
                return {"error": "Username already taken"}
            USERS[username] = {"password": password, "email": email_addr}
        return {"token": secrets.token_hex(16)}
    if not username or not password:
        return {"error": "Username and password are required"}
    with USERS_LOCK:
        user = USERS.get(username)
    if user is None or user["password"] != password:
        return {"error": "Invalid username or password"}
    return {"token": secrets.token_hex(16)}


class HttpHandler(http.server.SimpleHTTPRequestHandler):
    def do_POST(self):
        path = urllib.parse.urlsplit(self.path).path
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length)
        if path in ("/v1/auth/login", "/v1/auth/signup"):
            # Refusals are answered 200 with an "error" field: the launcher reads the body.
            status, answer = 200, auth(path, parse_form(self.headers.get("Content-Type", ""), body))
        else:
            status, answer = 404, {"error": "Not found"}
        data = json.dumps(answer).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        log("http: " + (fmt % args))


# ---------------------------------------------------------------- FTP

class AsciiSizeFTPHandler(FTPHandler):
    """Answers SIZE in ASCII mode too (.NET's FtpWebRequest sends it before TYPE I)."""

    def ftp_SIZE(self, path):
        saved = self._current_type
        self._current_type = "i"
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = saved


# ---------------------------------------------------------------- main

def main():
    parser = argparse.ArgumentParser(description="Stand-in HTTP + FTP servers for the launcher")
    parser.add_argument("workdir")
    parser.add_argument("--http-port", type=int, default=8765)
    parser.add_argument("--ftp-port", type=int, default=2121)
    args = parser.parse_args()

    workdir = os.path.abspath(args.workdir)
    lay_out(workdir)

    httpd = http.server.ThreadingHTTPServer(
        ("127.0.0.1", args.http_port),
        functools.partial(HttpHandler, directory=os.path.join(workdir, "http")))

    config_logging(level=logging.WARNING)
    authorizer = DummyAuthorizer()
    authorizer.add_user(FTP_USER, FTP_PASSWORD, os.path.join(workdir, "ftp"), perm="elr")
    AsciiSizeFTPHandler.authorizer = authorizer
    AsciiSizeFTPHandler.passive_ports = list(range(args.ftp_port + 1, args.ftp_port + 21))
    AsciiSizeFTPHandler.banner = "Bralalor FTP stand-in ready."
    ftpd = FTPServer(("127.0.0.1", args.ftp_port), AsciiSizeFTPHandler)

    stop = threading.Event()

    def ftp_loop():
        while not stop.is_set():
            ftpd.serve_forever(timeout=0.2, blocking=False, handle_exit=False)
        ftpd.close_all()

    signal.signal(signal.SIGTERM, lambda *_: stop.set())
    signal.signal(signal.SIGINT, lambda *_: stop.set())

    threads = [threading.Thread(target=httpd.serve_forever, name="http"),
               threading.Thread(target=ftp_loop, name="ftp")]
    for t in threads:
        t.start()
    log("http on 127.0.0.1:%d, ftp on 127.0.0.1:%d, workdir %s" % (args.http_port, args.ftp_port, workdir))
    print("servers ready", flush=True)

    while not stop.wait(0.5):
        pass
    httpd.shutdown()
    httpd.server_close()
    for t in threads:
        t.join()
    log("servers stopped")


if __name__ == "__main__":
    main()
