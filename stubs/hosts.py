#!/usr/bin/env python3
"""Stand-in for the download hosts that the client names (static.node-config.example,
files.node-host.example, cdn.file-mirror.example), which can't be reached here. It is an
HTTP proxy on 127.0.0.1: run the client with http_proxy=http://127.0.0.1:PORT. CONNECT to
those hosts is answered with TLS under a certificate for the three names, made once with
openssl and added to Mono's trust with `cert-sync --user` at each start. GET is served from
a folder with one subfolder a host, which it fills at start: placeholder exes in their zips,
7zr.exe, static-nodes.json, qk_poa.json and config.json with the SHA1s of those exes.

    python3 stubs/hosts.py [--port 8080] [--root stubs/www] [--exe bin/lansavex.exe]

--port 0 takes a free port. --exe serves that file as the client's new version at
https://files.node-host.example/lansavex.exe. It prints the port, then that file's SHA1.
"""
import argparse, datetime, hashlib, io, json, os, secrets, shutil, ssl, subprocess, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
CONFIG, FILES, CDN = "static.node-config.example", "files.node-host.example", "cdn.file-mirror.example"
CERT, KEY = os.path.join(HERE, "hosts-cert.pem"), os.path.join(HERE, "hosts-key.pem")


def trust_cert():
    if not os.path.exists(CERT):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-keyout", KEY, "-out", CERT, "-subj", "/CN=download hosts stand-in " + secrets.token_hex(4),
                        "-addext", "subjectAltName=DNS:%s,DNS:%s,DNS:%s" % (CONFIG, FILES, CDN)],
                       check=True, capture_output=True)
    # the user store keeps only the last list synced into it, so this cert goes in at every start;
    # its name is its own, since a store file is named by the subject's hash
    subprocess.run(["cert-sync", "--user", CERT], check=True, capture_output=True)


def write(root, host, path, data):
    path = os.path.join(root, host, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def placeholder(name):
    return ("MZ placeholder for %s, made by stubs/hosts.py\n" % name).encode()


def zipped(root, name, entry, exe):
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w") as z:
        z.writestr(entry, exe)
    write(root, FILES, name, data.getvalue())
    return "https://%s/%s" % (FILES, name)


def sha1(data):
    return hashlib.sha1(data).hexdigest()


def fill(root, exe):
    shutil.rmtree(root, ignore_errors=True)
    node, node_win7, qkfile = placeholder("qk_node.exe"), placeholder("qk_node.exe (win7)"), placeholder("qkfile.exe")
    config = {
        "file_url_x64": zipped(root, "qk_node-windows-amd64.zip", "qk_node.exe", node),
        "file_hash_x64": sha1(node),
        "file_win7_url_x64": zipped(root, "qk_node-windows-amd64-win7.zip", "qk_node.exe", node_win7),
        "file_win7_hash_x64": sha1(node_win7),
        "qkfile_url_x64": zipped(root, "qkfile-windows-amd64.zip", "qkfile.exe", qkfile),
        "qkfile_hash_x64": sha1(qkfile),
        "chaindata_date": datetime.date.today().strftime("%Y%m%d"),
        "file_host": "https://%s/" % FILES,
    }
    write(root, CONFIG, "app/qk-node/config.json", json.dumps(config, indent=2).encode())
    # the names that the client has built in
    zipped(root, "qkfile-windows-amd64-0.26.0-win7-096f510.zip", "qkfile.exe", qkfile)
    zipped(root, "rclone-v1.65.2-windows-amd64.zip", "rclone-v1.65.2-windows-amd64/rclone.exe", placeholder("rclone.exe"))
    write(root, CDN, "ipfs/QmVqEMYpLNLZFkgP4wJiczx8QFydxsAeFnSS8s4QAnLF9A/index.html", placeholder("7zr.exe"))
    peers = ["enode://%s@127.0.0.1:%d" % (secrets.token_hex(64), 30303 + i) for i in range(2)]
    write(root, CONFIG, "app/pc/static-nodes.json", json.dumps(peers, indent=2).encode())
    signer = secrets.token_hex(20)
    genesis = {"config": {"chainId": 1337, "clique": {"period": 5, "epoch": 30000}},
               "difficulty": "0x1", "gasLimit": "0x1c9c380",
               "extraData": "0x" + "00" * 32 + signer + "00" * 65,
               "alloc": {"0x" + signer: {"balance": "0x0"}}}
    write(root, CONFIG, "app/pc/qk_poa.json", json.dumps(genesis, indent=2).encode())
    if exe:
        with open(exe, "rb") as f:
            data = f.read()
        write(root, FILES, "lansavex.exe", data)
        return sha1(data).upper()


class Handler(BaseHTTPRequestHandler):
    def do_CONNECT(self):
        host = self.path.rsplit(":", 1)[0]
        if host not in (CONFIG, FILES, CDN):
            return self.send_error(502, "no such host here")
        self.send_response(200, "Connection established")
        self.end_headers()
        self.wfile.flush()
        tls = self.server.tls.wrap_socket(self.connection, server_side=True)
        Handler(tls, self.client_address, self.server)
        self.close_connection = True

    def do_GET(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        path = url.path + ("index.html" if url.path.endswith("/") else "")
        file = os.path.join(self.server.root, host, path.lstrip("/"))
        if not os.path.isfile(file):
            return self.send_error(404)
        with open(file, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    parser = argparse.ArgumentParser(description="stand-in for the client's download hosts")
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--root", default=os.path.join(HERE, "www"), help="folder to fill and serve")
    parser.add_argument("--exe", help="file to serve as the client's new version")
    args = parser.parse_args()
    trust_cert()
    root = os.path.abspath(args.root)
    exe_sha1 = fill(root, args.exe)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.root = root
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(CERT, KEY)
    print("hosts stand-in on 127.0.0.1:%d" % server.server_port, flush=True)
    if exe_sha1:
        print("lansavex.exe SHA1 %s" % exe_sha1, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
