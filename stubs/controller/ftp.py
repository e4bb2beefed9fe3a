# FTP of the controller stand-in, on Debian's python3-pyftpdlib: user admin with the controller's
# password over the controller's disk, on 127.0.0.1. Arguments: folder, port, password. It prints
# one line once it listens and ends when its input (a pipe from the stand-in) closes.
import logging
import sys
import threading
import time

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

root, port, password = sys.argv[1], int(sys.argv[2]), sys.argv[3]
authorizer = DummyAuthorizer()
authorizer.add_user("admin", password, root, perm="elradfmwMT")
FTPHandler.authorizer = authorizer
logging.basicConfig(level=logging.ERROR)
for attempt in range(50):
    try:
        server = FTPServer(("127.0.0.1", port), FTPHandler)
        break
    except OSError:
        # the port of a stand-in that just ended may not be free yet
        time.sleep(0.1)
print("ftp on 127.0.0.1:%d" % port, flush=True)
threading.Thread(target=server.serve_forever, daemon=True).start()
sys.stdin.read()
