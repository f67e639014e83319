#!/bin/bash
# Builds bin/Cynotec.exe and the stand-in bin/cynotec.jar, then starts the launcher
# with the stand-in javaw.exe first on PATH: bash stubs/start.sh [file]
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/Cynotec.csproj" -c Release -o "$root/bin" -nologo -v q >&2
javac -d "$root/obj/java" "$root/stubs/Cynotec.java"
jar cfe "$root/bin/cynotec.jar" Cynotec -C "$root/obj/java" .
PATH="$root/stubs:$PATH" exec mono "$root/bin/Cynotec.exe" "$@"
