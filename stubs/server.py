#!/usr/bin/python3
"""Stand-in for the PartsPortal back end, which cannot be had here.

One small program plays every server the client names: the REST service under
/partsportal/PHP/, the host of the form layouts and uploaded files, and the FTP
server that takes datasheets. It keeps its data in SQLite under the folder given
as the first argument. It listens on 127.0.0.1 only: HTTP on 80, HTTPS on 443
(with the certificate start.sh makes) and FTP on 21.
"""
import hashlib
import hmac
import json
import os
import re
import sqlite3
import ssl
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

DATA = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(__file__), "data"))
LAYOUTS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Layouts")
UPLOADS = {"Datasheets": os.path.join(DATA, "ftp", "Datasheets"), "Images": os.path.join(DATA, "Images")}
# The client hashes passwords with this passphrase before it sends them (UserAccountController)
PASSPHRASE = b"ENCRYPTION_PASSPHRASE_PLACEHOLDER"
APP_VERSION = "1.0.0"

USER_COLUMNS = ["Name", "Username", "Email", "Company", "PhoneNumber", "Locked", "PrimaryRole", "Password"]
TABLES = {
    # part requests
    "requests": ["Status", "Librarian", "FootprintStatus", "FootprintLibrarian", "ReqDate", "ContactName",
                 "ContactEmail", "Company", "ReqOrigin", "Priority", "ptFN", "ptCC", "ptM", "ptPN", "ptLD", "ptD",
                 "LogicRequired", "FootprintRequired", "LogicName", "Comments", "Requestor", "ProjectName",
                 "InternalPN"],
    "services": ["Status", "Librarian", "ReqDate", "SubDate", "ContactName", "ContactEmail", "Company", "ReqOrigin",
                 "Priority", "ServiceType", "Description", "ptD", "ImageURL", "ImageURL2"],
    # design requests: the ones DesignRequestForm inserts and the design quotes
    "podrequests": ["Status", "Librarian", "ReqDate", "ContactName", "ContactEmail", "Company", "ReqOrigin",
                    "ProjectName", "Description", "SchematicRequired", "LayoutRequired", "Priority", "ptD", "ContactCompanyName", "ContactTelephone",
                    "Attachment", "Screenshot"],
}
STATUS_CODES = [(1, "Requested"), (2, "Hold for Info"), (3, "Checked out"), (4, "QC - Ready"),
                (5, "QC - Reviewing"), (6, "QC - OK"), (7, "QC - Changes Required"), (8, "Released"),
                (9, "Approved"), (10, "Cancelled"), (9999, "Not Required")]
CHECKED_OUT, QC_READY = "3", "4"
# login name, password, full name, email, company, role
SEED_USERS = [("admin", "admin-pass", "Ada Admin", "admin@partsportal.example", "Acme Electronics", "Admin"),
              ("librarian", "librarian-pass", "Lee Librarian", "librarian@partsportal.example", "Acme Electronics", "Librarian"),
              ("buyer", "buyer-pass", "Casey Buyer", "buyer@globex.example", "Globex Industries", "Company")]

lock = threading.Lock()
db = None


def password_hash(password):
    return hmac.new(PASSPHRASE, password.encode("utf-8"), hashlib.sha256).hexdigest()


def open_db():
    conn = sqlite3.connect(os.path.join(DATA, "portal.db"), check_same_thread=False)
    conn.row_factory = sqlite3.Row
    conn.execute("CREATE TABLE IF NOT EXISTS users (Id INTEGER PRIMARY KEY AUTOINCREMENT, %s)"
                 % ", ".join(c + " TEXT" for c in USER_COLUMNS))
    for table, columns in TABLES.items():
        conn.execute("CREATE TABLE IF NOT EXISTS %s (Id INTEGER PRIMARY KEY AUTOINCREMENT, %s)"
                     % (table, ", ".join(c + " TEXT DEFAULT '1'" if c == "Status" else c + " TEXT" for c in columns)))
    conn.execute("CREATE TABLE IF NOT EXISTS statuscodes (StatusId INTEGER PRIMARY KEY, Status TEXT, displayOrder INTEGER)")
    conn.execute("CREATE TABLE IF NOT EXISTS companies (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT)")
    if conn.execute("SELECT count(1) FROM statuscodes").fetchone()[0] == 0:
        conn.executemany("INSERT INTO statuscodes VALUES (?, ?, ?)",
                         [(code, label, order) for order, (code, label) in enumerate(STATUS_CODES, 1)])
        conn.executemany("INSERT INTO companies (Name) VALUES (?)", [("Acme Electronics",), ("Globex Industries",)])
        for name, password, full, email, company, role in SEED_USERS:
            conn.execute("INSERT INTO users (Name, Username, Email, Company, PhoneNumber, Locked, PrimaryRole, Password)"
                         " VALUES (?, ?, ?, ?, '', '0', ?, ?)", (name, full, email, company, role, password_hash(password)))
    conn.commit()
    return conn


def rows(sql, args=()):
    with lock:
        return [{k: "" if r[k] is None else str(r[k]) for k in r.keys()} for r in db.execute(sql, args)]


def write(sql, args=()):
    with lock:
        cur = db.execute(sql, args)
        db.commit()
        return cur


class Refused(Exception):
    def __init__(self, code, text):
        Exception.__init__(self, text)
        self.code = code


def insert(table, values, columns):
    values = {k: v for k, v in values.items() if k in columns}
    if "Status" in columns and not values.get("Status"):
        values["Status"] = "1"
    names = list(values)
    sql = "INSERT INTO %s (%s) VALUES (%s)" % (table, ", ".join(names), ", ".join("?" * len(names)))
    return str(write(sql, [values[n] for n in names]).lastrowid)


def update(table, key, values, columns):
    values = {k: v for k, v in values.items() if k in columns}
    if values:
        sql = "UPDATE %s SET %s WHERE Id = ?" % (table, ", ".join(n + " = ?" for n in values))
        if write(sql, list(values.values()) + [key]).rowcount == 0:
            raise Refused(404, "No such record")
    return ""


def one(table, key, columns="*"):
    found = rows("SELECT %s FROM %s WHERE Id = ?" % (columns, table), (key,))
    if not found:
        raise Refused(404, "No such record")
    return found


def check_in(key, component, user):
    part = one("requests", key)[0]
    fields = {1: ["Status"], 2: ["FootprintStatus"], 3: ["Status", "FootprintStatus"]}.get(component, [])
    ready = {f: QC_READY for f in fields if part[f] == CHECKED_OUT}
    if not ready:
        raise Refused(409, "Not checked out")
    return update("requests", key, ready, ready)


def update_row(table, body):
    values = json.loads(body)
    return update(table, values.get("Id"), values, TABLES[table])


def design_insert(sql):
    # DesignRequestForm builds this statement itself; only that one statement is run
    if not re.match(r"\s*INSERT\s+INTO\s+podrequests\s*\(", sql, re.I):
        raise Refused(400, "Only INSERT INTO podrequests is taken")
    try:
        return str(write(sql).lastrowid)
    except sqlite3.Error as ex:
        raise Refused(400, str(ex))


def authorize(body):
    found = rows("SELECT * FROM users WHERE Name = ? AND Password = ? AND Locked = '0'",
                 (body.get("Name", ""), body.get("Password", "")))
    if not found:
        raise Refused(401, "Refused")
    del found[0]["Password"]
    return found


def add_user(body):
    if rows("SELECT Id FROM users WHERE Name = ?", (body.get("Name", ""),)):
        raise Refused(409, "The name is taken")
    body = dict(body, Locked="1", PrimaryRole="Unregistered")
    return insert("users", body, USER_COLUMNS[:-2] + ["Password", "Locked", "PrimaryRole"])


def users_named(name):
    found = rows("SELECT * FROM users" + ("" if name == "0" else " WHERE Name = ?"), () if name == "0" else (name,))
    for user in found:
        del user["Password"]
    return found


STATUS_COLUMNS = {"part": "Status, Librarian, FootprintStatus, FootprintLibrarian", "design": "Status, Librarian",
                  "service": "Status, Librarian"}
KIND_TABLE = {"part": "requests", "design": "podrequests", "service": "services"}

# (method, pattern under /partsportal/PHP/, handler(match, text body) -> reply)
ROUTES = [
    ("PUT", r"v1/user/auth", lambda m, b: authorize(json.loads(b))),
    ("GET", r"v1/user/get/name/(.*)", lambda m, b: users_named(m.group(1))),
    ("POST", r"v1/user/add", lambda m, b: add_user(json.loads(b))),
    ("PUT", r"v1/user/update/(?:pwd/)?key/(\d+)", lambda m, b: update("users", m.group(1), json.loads(b), USER_COLUMNS)),
    ("GET", r"v1/request/statuscodes/list", lambda m, b: rows("SELECT * FROM statuscodes ORDER BY displayOrder")),
    ("POST", r"request/part/add", lambda m, b: insert("requests", json.loads(b), TABLES["requests"])),
    ("PUT", r"requests/service/add", lambda m, b: insert("services", json.loads(b), TABLES["services"])),
    ("POST", r"request/design/add", lambda m, b: insert("podrequests", json.loads(b), TABLES["podrequests"])),
    ("PUT", r"requests/add", lambda m, b: design_insert(b)),
    ("GET", r"requests/id/(\d+)", lambda m, b: one("requests", m.group(1))),
    ("GET", r"requests/service/id/(\d+)", lambda m, b: one("services", m.group(1))),
    ("GET", r"request/design/id/(\d+)", lambda m, b: one("podrequests", m.group(1))),
    ("GET", r"request/design/list", lambda m, b: rows("SELECT * FROM podrequests ORDER BY Id")),
    ("GET", r"requests/count", lambda m, b: rows("SELECT count(1) FROM requests WHERE Status = '1' OR FootprintStatus = '1'")),
    ("GET", r"v1/request/(part|design|service)/status/(\d+)",
     lambda m, b: one(KIND_TABLE[m.group(1)], m.group(2), STATUS_COLUMNS[m.group(1)])),
    ("PUT", r"v1/request/(design|service)/checkout/(\d+)",
     lambda m, b: update(KIND_TABLE[m.group(1)], m.group(2), json.loads(b), ["Status", "Librarian"])),
    ("PUT", r"v1/request/part/update/checkout/(\d+)",
     lambda m, b: update("requests", m.group(1), json.loads(b), ["Status", "Librarian", "FootprintStatus", "FootprintLibrarian"])),
    ("PUT", r"v1/request/(design|service)/update/status/(\d+)",
     lambda m, b: update(KIND_TABLE[m.group(1)], m.group(2), {"Status": b.strip()}, ["Status"])),
    ("PUT", r"v1/request/part/update/(status|fpstatus)/(\d+)",
     lambda m, b: update("requests", m.group(2), {"Status" if m.group(1) == "status" else "FootprintStatus": b.strip()},
                         ["Status", "FootprintStatus"])),
    ("PUT", r"v1/request/part/checkin/key/(\d+)/component/(\d+)/user/(.*)",
     lambda m, b: check_in(m.group(1), int(m.group(2)), m.group(3))),
    ("PUT", r"requests/update", lambda m, b: update_row("requests", b)),
    ("PUT", r"request/design/update", lambda m, b: update_row("podrequests", b)),
    ("POST", r"requests/service/update", lambda m, b: update_row("services", b) or []),
    ("GET", r"companies", lambda m, b: rows("SELECT * FROM companies ORDER BY Id")),
    ("GET", r"app/telrerix/version", lambda m, b: [{"Value": APP_VERSION}]),
]


def keep(folder, name, data):
    name = os.path.basename(name)
    if not name:
        raise Refused(400, "No file name")
    with open(os.path.join(UPLOADS[folder], name), "wb") as f:
        f.write(data)
    return ""


def serve_file(folder, name):
    path = os.path.join(folder, os.path.basename(name))
    if not os.path.isfile(path):
        raise Refused(404, "Not found")
    with open(path, "rb") as f:
        return f.read()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.command, fmt % args))

    def handle_any(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        path = unquote(self.path.split("?")[0])
        try:
            reply = self.route(path, raw)
            code = 200
        except Refused as ex:
            code, reply = ex.code, str(ex)
        except (ValueError, KeyError, TypeError, AttributeError) as ex:
            code, reply = 400, "Bad request: %s" % ex
        if isinstance(reply, (list, dict)):
            reply = json.dumps(reply)
        body = reply if isinstance(reply, bytes) else reply.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/xml" if path.endswith(".xml") else "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_PUT = do_POST = handle_any

    def route(self, path, raw):
        if path == "/partsportal/ping.php":
            return "OK"
        m = re.match(r"/portal/PHP/(Datasheets|Images)/upload/(.+)$", path)
        if m and self.command == "POST":
            return keep(m.group(1), m.group(2), raw)
        # The attachment of a design quote, kept as it came, under a name of its own
        if path == "/partsportal/PHP/Images/upload" and self.command == "POST":
            return keep("Images", uuid.uuid4().hex, raw)
        m = re.match(r"/(?:cadlibrarian/Datasheets|library/Images)/(.+)$", path)
        if m:
            return serve_file(UPLOADS["Datasheets" if path.startswith("/cadlibrarian/") else "Images"], m.group(1))
        m = re.match(r"/cadlibrarian/([^/]+\.xml)$", path)
        if m:
            return serve_file(LAYOUTS, m.group(1))
        if path.startswith("/partsportal/PHP/"):
            rest = path[len("/partsportal/PHP/"):]
            for method, pattern, handler in ROUTES:
                m = re.match(pattern + "$", rest)
                if m and method == self.command:
                    return handler(m, raw.decode("utf-8"))
        raise Refused(404, "Not found")


class DatasheetFTPHandler(FTPHandler):
    # The client asks a datasheet's size, to see whether the name is taken, without switching to binary
    def ftp_SIZE(self, path):
        self._current_type = "i"
        return FTPHandler.ftp_SIZE(self, path)


def serve(server):
    threading.Thread(target=server.serve_forever, daemon=True).start()


def main():
    global db
    for folder in UPLOADS.values():
        os.makedirs(folder, exist_ok=True)
    db = open_db()
    serve(ThreadingHTTPServer(("127.0.0.1", 80), Handler))
    https = ThreadingHTTPServer(("127.0.0.1", 443), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(DATA, "server.crt"), os.path.join(DATA, "server.key"))
    https.socket = context.wrap_socket(https.socket, server_side=True)
    serve(https)
    # The two accounts the request forms log in with to upload datasheets
    authorizer = DummyAuthorizer()
    for user, password in (("<FTP_USER>", "<FTP_PASSWORD>"), ("ftp-user", "<ftp-password>")):
        authorizer.add_user(user, password, os.path.join(DATA, "ftp"), perm="elrw")
    DatasheetFTPHandler.authorizer = authorizer
    DatasheetFTPHandler.passive_ports = range(30000, 30100)
    FTPServer(("127.0.0.1", 21), DatasheetFTPHandler).serve_forever()


if __name__ == "__main__":
    main()
