# 中央氣象局城市天氣服務的替代品 (stand-in)，只聽 127.0.0.1。
# 收 JSON 查詢 (WcfCWB，area = 城市)，回傳自己的預報檔 cwb.json 中該城市的項目清單，沒有的城市回傳空清單。
# 用法：python3 stubs/cwb.py PORT
import json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer

FORECAST = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "cwb.json"), encoding="utf-8"))

class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        area = json.loads(self.rfile.read(int(self.headers["Content-Length"]))).get("area")
        items = [dict(FORECAST[area], url=self.path, area=area)] if area in FORECAST else []
        body = json.dumps(items).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
