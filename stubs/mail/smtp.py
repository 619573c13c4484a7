# Stand-in for the mail server smtp.gmail.com:587 that AutoUpdateErrorMailSender sends the error mail to:
# an SMTP server (aiosmtpd) with STARTTLS required and any login accepted, which keeps each message it
# receives as a file <time>.eml in the given folder.
# Usage: /usr/bin/python3 smtp.py <port> <cert.pem> <key.pem> <folder>
import ssl
import sys
import threading
import time
from pathlib import Path

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult


class Mailbox:
    def __init__(self, folder):
        self.folder = Path(folder)
        self.folder.mkdir(parents=True, exist_ok=True)

    async def handle_DATA(self, server, session, envelope):
        (self.folder / f"{time.time_ns()}.eml").write_bytes(envelope.original_content)
        return "250 OK"


def accept_login(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=True)


port, cert, key, folder = sys.argv[1:5]
context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)
# Mono's TLS client offers only signature algorithms below OpenSSL 3's default security level.
context.set_ciphers("DEFAULT:@SECLEVEL=0")
controller = Controller(Mailbox(folder), hostname="127.0.0.1", port=int(port), tls_context=context,
                        require_starttls=True, authenticator=accept_login)
controller.start()
threading.Event().wait()
