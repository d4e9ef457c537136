#!/usr/bin/env python3
"""Stand-in for the partner API: signs in and serves each PAN's enquiries from enquiries.json.
Binds to 127.0.0.1 on the port of PartnerApiUrl in src/WalkInConsole/App.config."""
import json, os, re, secrets, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

HERE = os.path.dirname(os.path.abspath(__file__))
CONFIG = os.path.join(HERE, '..', '..', 'src', 'WalkInConsole', 'App.config')
PORT = urlparse(ET.parse(CONFIG).find(".//add[@key='PartnerApiUrl']").get('value')).port
with open(os.path.join(HERE, 'enquiries.json')) as f:
    ENQUIRIES = json.load(f)
PAN = re.compile(r'[A-Z]{5}[0-9]{4}[A-Z]')
tokens = set()


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        url = urlparse(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if url.path.endswith('/signIn/authenticate'):
            try:
                login = json.loads(body)
            except ValueError:
                login = {}
            if not (isinstance(login, dict) and login.get('email') and login.get('password')):
                return self.answer(401, {'error': 'email and password are required'})
            token = secrets.token_hex(16)
            tokens.add(token)
            return self.answer(200, {'token': token})
        if url.path.endswith('/getViewEnquirys'):
            if self.headers.get('Authorization', '').removeprefix('Bearer ') not in tokens:
                return self.answer(401, {'error': 'invalid token'})
            pan = parse_qs(url.query).get('pancrd', [''])[0]
            if not PAN.fullmatch(pan):
                return self.answer(400, {'error': 'invalid PAN'})
            return self.answer(200, ENQUIRIES.get(pan, []))
        self.answer(404, {'error': 'not found'})


server = HTTPServer(('127.0.0.1', PORT), Handler)
print('listening on port', PORT, flush=True)
server.serve_forever()
