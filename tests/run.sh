#!/usr/bin/env bash
# One test a job: the built launcher started by mono as a user starts it, in a folder laid out as
# an install would be, with stubs/javaw.exe as the Java runtime. Needs a display (xvfb-run).
root=$PWD exe=$PWD/src/bin/Debug/net48/Launcher.exe jar=Client_LangLaLau.jar
passed=0 failed=0
unset JAVA_HOME

# A new folder $d with the exe in its sub-folder $1.
fresh() { d=$(mktemp -d); mkdir -p "$d/$1"; cp "$exe" "$d/$1"; }
# What the game printed: its folder, its class path, then its arguments, a line each.
run() { timeout 60 mono "$@" 2>&1; }
check() {
    if [ "$2" = "$3" ]; then passed=$((passed + 1)); else
        failed=$((failed + 1)); printf 'FAIL %s\nwant: %s\ngot:  %s\n' "$1" "$3" "$2"; fi
}
javaw() { mkdir -p "$1"; cp "$root/stubs/javaw.exe" "$1"; }
# A javaw.exe that is not the game's runtime, to show which one ran.
decoy() { mkdir -p "$1"; printf '#!/bin/sh\necho decoy\n' > "$1/javaw.exe"; chmod +x "$1/javaw.exe"; }

fresh .
out=$(PATH=$root/stubs:$PATH run "$d/Launcher.exe" hello "two words" 'a"b' 'C:\dir\')
check start_with_arguments "$out" "$d
$jar
hello
two words
a\"b
C:\\dir\\"
# That start found no jar on disk, so it wrote out the embedded one.
check unpack_embedded_jar "$(sed -n 2p <<< "$out"; ls "$d")" "$jar
$jar
Launcher.exe"

fresh bin
mkdir -p "$d/resource" "$d/lib" "$d/dist/lib"
cp "$root/src/obj/$jar" "$d/dist"; : > "$d/lib/gdx.jar"; : > "$d/dist/lib/extra.jar"
out=$(PATH=$root/stubs:$PATH run "$d/bin/Launcher.exe")
check installed_layout "$out
$(find "$d" -name "$jar")" "$d
dist/$jar:lib/gdx.jar:lib/gdx.jar:dist/lib/extra.jar
$d/dist/$jar"

# jre/bin in the work directory comes before JAVA_HOME, and JAVA_HOME before PATH.
fresh .
javaw "$d/jre/bin"; decoy "$d/home/bin"; decoy "$d/path"
a=$(PATH=$d/path:$PATH JAVA_HOME=$d/home run "$d/Launcher.exe")
rm -r "$d/jre"; javaw "$d/home/bin"
b=$(PATH=$d/path:$PATH JAVA_HOME=$d/home run "$d/Launcher.exe")
check pick_java_runtime "$a
$b" "$d
$jar
$d
$jar"

# With no javaw.exe anywhere, the error dialog shows and Return closes it.
fresh .
timeout 60 mono "$d/Launcher.exe" & p=$!
w=$(timeout 30 xdotool search --sync --name '^Lang La PC - Error$' | head -1)
xdotool windowfocus --sync "$w" key Return
wait $p
check report_failed_start "${w:+window} $?" "window 0"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
