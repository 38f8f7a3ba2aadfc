#!/usr/bin/env python3
"""Stand-in for the update server updates.example, which can't be had here.

Usage: update_server.py PORT FOLDER. Listens on 127.0.0.1:PORT; point the launcher at it with
http_proxy=http://127.0.0.1:PORT. Each requested path is served from FOLDER, 404 where no file is.
Releases lie in FOLDER/updates/<number>/Ultimate TALMEVIO Control Center.exe; updates/eldevex_data.xml
is written from them: the highest release number and the byte size of its exe."""
import http.server, os, sys, urllib.parse

EXE = "Ultimate TALMEVIO Control Center.exe"


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path).lstrip("/")
        if path == "updates/eldevex_data.xml":
            body = self.versions_xml()
        else:
            local = os.path.join(FOLDER, path)
            body = None
            if path and os.path.isfile(local):
                with open(local, "rb") as f:
                    body = f.read()
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def versions_xml(self):
        updates = os.path.join(FOLDER, "updates")
        numbers = [int(n) for n in (os.listdir(updates) if os.path.isdir(updates) else [])
                   if n.isdigit() and os.path.isfile(os.path.join(updates, n, EXE))]
        if not numbers:
            return None
        size = os.path.getsize(os.path.join(updates, str(max(numbers)), EXE))
        return ('<versions><latest number="%d" size="%d"/></versions>' % (max(numbers), size)).encode()


if __name__ == "__main__":
    FOLDER = sys.argv[2]
    http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
