# A stand-in for www.google.com: answers every GET on 127.0.0.1:8080 with 200 and a short page.
from http.server import BaseHTTPRequestHandler, HTTPServer


class Google(BaseHTTPRequestHandler):
    def do_GET(self):
        page = b"<html><body>Google</body></html>"
        self.send_response(200)
        self.send_header("Content-Length", str(len(page)))
        self.end_headers()
        self.wfile.write(page)


HTTPServer(("127.0.0.1", 8080), Google).serve_forever()
