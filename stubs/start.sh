#!/usr/bin/env bash
# Starts the built launcher with the stand-ins (see README): a stand-in content server on
# 127.0.0.1 serving stubs/server's example mods, its modlist.json and more.zip; the launcher's
# settings pointed at it; and the Java/game stand-in in place as java.exe and javaw.exe.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
config=${XDG_CONFIG_HOME:-$HOME/.config}
port=${PORT:-$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')}
served=$(mktemp -d)

# 1. The content server: example mods, a modlist.json in the launcher's format, and more.zip.
cp -r "$root/stubs/server/mods" "$served/mods"
(cd "$root/stubs/server/more" && python3 -m zipfile -c "$served/more.zip" *)
python3 - "$served" "$port" <<'PY'
import hashlib, json, os, sys
served, port = sys.argv[1], sys.argv[2]
mods = {}
for jar in sorted(os.listdir(os.path.join(served, "mods"))):
    name = jar[:-len(".jar")]
    with open(os.path.join(served, "mods", jar), "rb") as f:
        mods[name] = {"hash": hashlib.md5(f.read()).hexdigest(),
                      "url": f"http://127.0.0.1:{port}/mods/{jar}"}
with open(os.path.join(served, "modlist.json"), "w") as f:
    json.dump({"mods": mods}, f, indent=2)
PY
python3 -m http.server --bind 127.0.0.1 --directory "$served" "$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server; rm -rf "$served"' EXIT

# 2. The launcher's settings point ModListUrl and AdditionalFilesUrl at that server.
mkdir -p "$config/SelriRen"
python3 - "$config/SelriRen/settings.json" "$port" <<'PY'
import json, os, sys
path, port = sys.argv[1], sys.argv[2]
settings = {}
if os.path.exists(path):
    with open(path, encoding="utf-8-sig") as f:
        settings = json.load(f)
settings["ModListUrl"] = f"http://127.0.0.1:{port}/modlist.json"
settings["AdditionalFilesUrl"] = f"http://127.0.0.1:{port}/more.zip"
with open(path, "w", encoding="utf-8") as f:
    json.dump(settings, f, indent=2, ensure_ascii=False)
PY

# 3. The Java 21 and game stand-in, as java.exe and javaw.exe.
bin="$config/.belvovel_minecraft/Java/jdk-21.0.6+7-jre/bin"
mkdir -p "$bin"
install -m 755 "$root/stubs/java/java.exe" "$bin/java.exe"
install -m 755 "$root/stubs/java/java.exe" "$bin/javaw.exe"

# 4. The launcher itself.
mono "$root/src/bin/Debug/net48/SelriRen.exe"
