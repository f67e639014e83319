#!/bin/bash
# Runs each of the launcher's jobs against a fresh registry folder: bash tests/run.sh
cd "$(dirname "$0")/.."
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
pass=0; fail=0

begin() { name=$1; bad=0; export MONO_REGISTRY_PATH=$(mktemp -d -p "$tmp"); reg=$MONO_REGISTRY_PATH/ClassesRoot; }
check() { grep -qF -- "$1" <<< "$2" || { bad=1; printf 'FAIL %s: no "%s" in:\n%s\n' "$name" "$1" "$2"; }; }
end() { if [ $bad = 0 ]; then pass=$((pass+1)); echo "ok $name"; else fail=$((fail+1)); fi; }
# The launcher does not wait for the jar; $(...) does, as the jar writes to the same pipe.
run() { PATH="$PWD/stubs:$PATH" mono "${exe:-bin/Cynotec.exe}" "$@" 2>&1; }
value() { cat "$reg/$1/values.xml" 2>&1; }

begin "one file registers the types and reaches the jar"
out=$(bash stubs/start.sh some.con 2>&1)
check "0: some.con" "$out"
check "Cynotec opens: some.con" "$out"
for ext in .con .cons .cynotec .xml; do
    check ">Cynotec_file<" "$(value $ext)"
    check ">$PWD/bin/Cynotec.exe,0<" "$(value $ext/defaulticon)"
done
check ">&quot;$PWD/bin/Cynotec.exe&quot; &quot;%1&quot;<" "$(value cynotec_file/shell/open/command)"
end

begin "a path with a double quote stays one argument"
check 'Cynotec opens: say "hi".con' "$(run 'say "hi".con')"
end

begin "no argument, or two, start the jar with no file"
out=$(run)
check "javaw.exe -jar \"$PWD/bin/cynotec.jar\"" "$out"
check "Cynotec starts with no file" "$out"
check "Cynotec starts with no file" "$(run a.con b.con)"
end

begin "existing keys are kept, OpenWithList gains Cynotec.exe, a moved folder rewrites the command"
mkdir -p "$reg/.con" "$reg/.xml/openwithlist"
printf '<values>\n<value name=""\ntype="string">Other_file</value>\n</values>\n' > "$reg/.con/values.xml"
run x.con > /dev/null
check ">Other_file<" "$(value .con)"
check "cynotec.exe" "$(ls "$reg/.xml/openwithlist")"
cp -r bin "$tmp/moved"
exe=$tmp/moved/Cynotec.exe run x.con > /dev/null
check ">&quot;$tmp/moved/Cynotec.exe&quot; &quot;%1&quot;<" "$(value cynotec_file/shell/open/command)"
end

begin "without cynotec.jar the folder and the German message are shown"
mkdir "$tmp/alone"; cp bin/Cynotec.exe "$tmp/alone"
out=$(exe=$tmp/alone/Cynotec.exe run <<< "")
check "$tmp/alone/cynotec.jar" "$out"
check "Die Cynotec.exe muss im Ausführungsverzeichnis der Cynotec.jar liegen!" "$out"
end

begin "an unwritable registry prints the errors and still starts the jar"
touch "$tmp/file"; MONO_REGISTRY_PATH=$tmp/file/registry
out=$(run f.con)
check "__ con" "$out"
check "Cynotec opens: f.con" "$out"
end

echo "$pass passed, $fail failed"
[ $fail = 0 ]
