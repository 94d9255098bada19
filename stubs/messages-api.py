"""Stand-in for the Claude Messages API (POST /v1/messages), on this machine only.

It answers in the service's shape, {"content": [{"type": "text", "text": ...}]}, where
the text is the JSON that AIAnalysisEngine's system prompt asks for, worked out from
the request's own context: message counts, the RX/TX split, the time span and the
contents that repeat. Without an x-api-key header it answers 401, as the service does.
Usage: python3 stubs/messages-api.py [port]   (default 8765, bound to 127.0.0.1)
"""
import json
import re
import sys
from collections import Counter
from http.server import BaseHTTPRequestHandler, HTTPServer


def number(pattern, text):
    match = re.search(pattern, text)
    return float(match.group(1)) if match else 0.0


def analyse(context):
    total = int(number(r"Total Messages: (\d+)", context))
    span = number(r"Time Span: ([\d.]+) seconds", context)
    rx = int(number(r"RX Messages: (\d+)", context))
    tx = int(number(r"TX Messages: (\d+)", context))
    contents = Counter(re.findall(r"^  Content: (.*)$", context, re.M))
    patterns = [f"{rx} RX and {tx} TX messages over {span:.2f} s"]
    recommendations = []
    health = "Normal"
    repeats = [(content, count) for content, count in contents.most_common() if count >= 3]
    patterns += [f"'{content.strip()}' repeated {count} times" for content, count in repeats]
    if repeats:
        health = "Degraded"
        recommendations.append({"action": "Check why the same message repeats",
                                "reasoning": patterns[1], "priority": "Medium",
                                "confidence": round(min(0.95, 0.5 + repeats[0][1] / 20), 2)})
    if rx == 0:
        health = "Unstable"
        patterns.append("No RX messages: the device sent nothing back")
        recommendations.append({"action": "Check the device's power, cable and baud rate",
                                "reasoning": f"{tx} messages were sent and none received",
                                "priority": "High", "confidence": 0.8})
    rate = total / span if span > 0 else 0.0
    return {
        "summary": f"{total} messages ({rx} RX, {tx} TX) over {span:.2f} s, {rate:.1f} msg/s",
        "patterns": patterns,
        "assessment": f"Communication looks {health.lower()}: {len(contents)} distinct contents in {total} messages.",
        "health_status": health,
        "recommendations": recommendations,
        "confidence": round(min(0.95, 0.5 + total / 200), 2),
    }


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path != "/v1/messages":
            return self.answer(404, {"type": "error", "error": {"type": "not_found_error", "message": self.path}})
        if not self.headers.get("x-api-key"):
            return self.answer(401, {"type": "error", "error": {"type": "authentication_error",
                                                                "message": "x-api-key header is required"}})
        request = json.loads(body)
        context = request["messages"][-1]["content"]
        self.answer(200, {"type": "message", "role": "assistant", "model": request.get("model"),
                          "content": [{"type": "text", "text": json.dumps(analyse(context))}],
                          "stop_reason": "end_turn"})

    def answer(self, status, payload):
        data = json.dumps(payload).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
