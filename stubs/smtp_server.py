# Stand-in for an SMTP server at IP:PORT: takes any login and keeps each mail in the Maildir FOLDER.
import sys, threading
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

ip, port, folder = sys.argv[1:]
Controller(Mailbox(folder), ip, int(port), authenticator=lambda *_: AuthResult(success=True), auth_require_tls=False).start()
print(f"SMTP stand-in listening on {ip}:{port}", flush=True)
threading.Event().wait()
