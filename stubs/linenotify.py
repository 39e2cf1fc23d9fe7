# LINE Notify API 的替代品 (stand-in)，只聽 127.0.0.1。
# 只收 linenotify_tokens.txt 列出的權杖 (Authorization: Bearer)，其餘回 401；
# 收下的通知 (token、message、imageThumbnail、imageFullsize) 一則一行 JSON 附加到記錄檔，回 200。
# 用法：python3 stubs/linenotify.py PORT LOGFILE
import json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

TOKENS = open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "linenotify_tokens.txt")).read().split()

class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        token = self.headers.get("Authorization", "")[len("Bearer "):]
        form = parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode())
        status = 200 if token in TOKENS else 401
        if status == 200:
            with open(sys.argv[2], "a", encoding="utf-8") as log:
                log.write(json.dumps(dict({k: v[0] for k, v in form.items()}, token=token), ensure_ascii=False) + "\n")
        body = json.dumps({"status": status, "message": "ok" if status == 200 else "Invalid access token"}).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
