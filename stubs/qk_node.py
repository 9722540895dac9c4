#!/usr/bin/env python3
"""Stand-in for the node's JSON-RPC server (fullnode/qk_node.exe, a go-ethereum node with
clique proof-of-authority), which can't be run here. It answers, on 127.0.0.1, the methods
that the client calls, as the real node does. It seals no blocks: it is the only sealer.

    python3 stubs/qk_node.py [--port 8545] [--hash 0x...] [--current N] [--highest N]

--port 0 takes a free port. It prints the port it serves on.
"""
import argparse, json, re, secrets
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

EXPECTED_GENESIS = "0xbd034f687d3173c1ab178d81f06406d1fc32bbd9a7a0681d2dcb6d68d499737e"
ENODE = re.compile(r"^enode://[0-9a-f]{128}@[^:@/]+:\d+$")
ADDRESS = re.compile(r"^0x[0-9a-fA-F]{40}$")


class RpcError(Exception):
    def __init__(self, code, message):
        self.code, self.message = code, message


class Node:
    def __init__(self, genesis_hash, current, highest):
        self.genesis_hash, self.current, self.highest = genesis_hash, current, highest
        self.node_id = secrets.token_hex(64)
        self.address = "0x" + secrets.token_hex(20)
        self.signers = [self.address]
        self.peers = []

    def eth_getBlockByNumber(self, number, full):
        if number != "0x0":
            return None
        return {"number": "0x0", "hash": self.genesis_hash, "parentHash": "0x" + "0" * 64}

    def eth_syncing(self):
        if self.highest <= self.current:
            return False
        return {"startingBlock": "0x0", "currentBlock": hex(self.current), "highestBlock": hex(self.highest)}

    def admin_nodeInfo(self):
        return {"id": self.node_id, "enode": "enode://%s@127.0.0.1:30303" % self.node_id}

    def admin_addPeer(self, url):
        if not isinstance(url, str) or not ENODE.match(url):
            raise RpcError(-32000, "invalid enode: %s" % url)
        self.peers.append(url)
        return True

    def clique_propose(self, address, auth):
        if not isinstance(address, str) or not ADDRESS.match(address):
            raise RpcError(-32602, "invalid argument 0: hex string has wrong length or is not an address")
        address = address.lower()
        if auth and address not in self.signers:
            self.signers.append(address)
        elif not auth and address in self.signers:
            self.signers.remove(address)
        return None

    def clique_status(self):
        share = 100 / len(self.signers)
        return {"inturnPercent": int(share) if share == int(share) else share,
                "numBlocks": self.current,
                "sealerActivity": {s: self.current if s == self.address else 0 for s in self.signers}}

    def call(self, request):
        if not isinstance(request, dict) or request.get("jsonrpc") != "2.0":
            raise RpcError(-32600, "invalid request")
        method = request.get("method")
        if method not in ("eth_getBlockByNumber", "eth_syncing", "admin_nodeInfo", "admin_addPeer",
                          "clique_propose", "clique_status"):
            raise RpcError(-32601, "the method %s does not exist/is not available" % method)
        try:
            return getattr(self, method)(*request.get("params", []))
        except TypeError as e:
            raise RpcError(-32602, "invalid argument: %s" % e)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.headers.get("Content-Type", "").split(";")[0].strip() != "application/json":
            return self.reply(415, b"invalid content type, only application/json is supported\n")
        response = {"jsonrpc": "2.0", "id": None}
        try:
            request = json.loads(body)
            response["id"] = request.get("id") if isinstance(request, dict) else None
            response["result"] = self.server.node.call(request)
        except RpcError as e:
            response["error"] = {"code": e.code, "message": e.message}
        except ValueError:
            response["error"] = {"code": -32700, "message": "parse error"}
        self.reply(200, (json.dumps(response) + "\n").encode())

    def reply(self, status, body):
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    parser = argparse.ArgumentParser(description="stand-in for the node's JSON-RPC server")
    parser.add_argument("--port", type=int, default=8545)
    parser.add_argument("--hash", default=EXPECTED_GENESIS, help="genesis block hash")
    parser.add_argument("--current", type=int, default=0, help="own current block")
    parser.add_argument("--highest", type=int, default=0, help="highest block seen; above --current means syncing")
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.node = Node(args.hash, args.current, args.highest)
    print("qk_node stand-in on 127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
