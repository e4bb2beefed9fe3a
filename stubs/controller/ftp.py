# FTP of the controller stand-in, on Debian's python3-pyftpdlib: user admin with the controller's
# password over the controller's disk, on 127.0.0.1. Arguments: folder, port, password. A linked
# folder (a link to a folder) is listed with owner and group "lnked group", as the controller does;
# the end of a listing ("226 ...") gives the disk's capacity and free bytes and the bytes of the
# files deleted since the start. It prints one line once it listens and ends when its input (a pipe
# from the stand-in) closes.
import logging
import os
import shutil
import sys
import threading
import time

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import DTPHandler, FTPHandler
from pyftpdlib.servers import FTPServer

root, port, password = sys.argv[1], int(sys.argv[2]), sys.argv[3]
deleted = [0]


class Disk(AbstractedFS):
    def format_list(self, basedir, listing, ignore_err=True):
        for name in listing:
            path = os.path.join(basedir, name)
            if os.path.islink(path) and os.path.isdir(path):
                when = time.strftime("%b %d %H:%M", time.gmtime(os.lstat(path).st_mtime))
                yield ("drwxr-xr-x   1 lnked group        0 %s %s\r\n" % (when, name)).encode("utf8")
            else:
                yield from AbstractedFS.format_list(self, basedir, [name], ignore_err)


class Transfer(DTPHandler):
    def close(self):
        if self._resp and self._resp[0].startswith("226") and getattr(self, "cmd", None) == "LIST":
            usage = shutil.disk_usage(root)
            self._resp = ("226 Transfer complete. Capacity %d bytes, free %d bytes, deleted %d bytes."
                          % (usage.total, usage.free, deleted[0]), self._resp[1])
        DTPHandler.close(self)


class Session(FTPHandler):
    dtp_handler = Transfer
    abstracted_fs = Disk

    def ftp_DELE(self, path):
        size = os.path.getsize(path) if os.path.isfile(path) else 0
        result = FTPHandler.ftp_DELE(self, path)
        if not os.path.exists(path):
            deleted[0] += size
        return result


authorizer = DummyAuthorizer()
authorizer.add_user("admin", password, root, perm="elradfmwMT")
Session.authorizer = authorizer
logging.basicConfig(level=logging.ERROR)
for attempt in range(50):
    try:
        server = FTPServer(("127.0.0.1", port), Session)
        break
    except OSError:
        # the port of a stand-in that just ended may not be free yet
        time.sleep(0.1)
print("ftp on 127.0.0.1:%d" % port, flush=True)
threading.Thread(target=server.serve_forever, daemon=True).start()
sys.stdin.read()
