#!/usr/bin/env python3
# Stand-in for the vendor's web site: serves files from a folder on 127.0.0.1, reached either
# as an HTTP proxy (request line "GET http://www.escvendor.example/path HTTP/1.1", as Mono's
# WebClient/HttpWebRequest send it when http_proxy is set) or directly ("GET /path").
# Usage: python3 server.py [PORT (default 8088)] [FOLDER (default www/ beside this file)]
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, unquote

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8088
ROOT = os.path.realpath(sys.argv[2] if len(sys.argv) > 2
                        else os.path.join(os.path.dirname(os.path.abspath(__file__)), "www"))


class Handler(BaseHTTPRequestHandler):
    def file_for(self):
        path = unquote(urlsplit(self.path).path) or "/"   # absolute or plain request target
        if path.endswith("/"):
            path += "index.html"
        full = os.path.realpath(os.path.join(ROOT, path.lstrip("/")))
        if full != ROOT and not full.startswith(ROOT + os.sep):
            return None
        return full if os.path.isfile(full) else None

    def answer(self, send_body):
        full = self.file_for()
        if full is None:
            body, code, ctype = b"Not found\n", 404, "text/plain"
        else:
            with open(full, "rb") as f:
                body = f.read()
            code = 200
            ctype = "text/html" if full.endswith((".html", ".htm")) else "text/plain"
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if send_body:
            self.wfile.write(body)

    def do_GET(self):
        self.answer(True)

    def do_HEAD(self):
        self.answer(False)

    def log_message(self, fmt, *args):
        pass  # quiet


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
