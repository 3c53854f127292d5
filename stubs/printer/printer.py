#!/usr/bin/env python3
"""Stand-in for a printer's embedded web server (a device, not rebuilt).

Serves the sample pages in pages/ beside this script. GET ignores the query; POST answers 303
with Location to the page posted to. Given a password, it asks for Basic authorization and
answers 401 without it (any user name).

Usage: printer.py ADDRESS PORT [PASSWORD]
"""
import base64
import functools
import os
import socket
import sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer

PAGES = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'pages')


class Printer(SimpleHTTPRequestHandler):
    password = None

    def authorized(self):
        if self.password is None:
            return True
        scheme, _, credentials = self.headers.get('Authorization', '').partition(' ')
        if scheme == 'Basic':
            try:
                if base64.b64decode(credentials).decode().partition(':')[2] == self.password:
                    return True
            except ValueError:
                pass
        self.send_response(401)
        self.send_header('WWW-Authenticate', 'Basic realm="printer"')
        self.send_header('Content-Length', '0')
        self.end_headers()
        return False

    def do_GET(self):
        if self.authorized():
            super().do_GET()

    def do_POST(self):
        self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if not self.authorized():
            return
        page = self.path.split('?')[0]
        body = ('See ' + page).encode()
        self.send_response(303)
        self.send_header('Location', page)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    address, port = sys.argv[1], int(sys.argv[2])
    Printer.password = sys.argv[3] if len(sys.argv) > 3 else None
    ThreadingHTTPServer.address_family = socket.AF_INET6 if ':' in address else socket.AF_INET
    server = ThreadingHTTPServer((address, port), functools.partial(Printer, directory=PAGES))
    server.serve_forever()


if __name__ == '__main__':
    main()
