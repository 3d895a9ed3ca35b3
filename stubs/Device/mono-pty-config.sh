#!/bin/sh
# Device stand-in helper: Mono 6.8 opens a serial port only after setting its DTR line, and on Linux 5.13 and later a
# pseudo-terminal refuses that with ENOTTY (older kernels said EINVAL, which Mono lets pass). This writes a copy of
# Mono's configuration in which that one call (set_signal) does nothing, and prints its path for MONO_CONFIG:
#     MONO_CONFIG=$(sh stubs/Device/mono-pty-config.sh) mono ...
# A library mapped entry by entry gives only the entries named, so every other function the helper library exports
# (nm, from binutils) is named too.
out=${1:-${TMPDIR:-/tmp}/mono-pty.config}
helper=$(ls /usr/lib/libMonoPosixHelper.so /usr/lib/*/libMonoPosixHelper.so 2>/dev/null | head -n 1)
entries=""
for f in $(nm -D --defined-only "$helper" | awk '$2 == "T" && $3 != "set_signal" { print $3 }'); do
    entries="$entries<dllentry dll=\"$helper\" name=\"$f\" target=\"$f\"/>"
done
entries="$entries<dllentry dll=\"libc.so.6\" name=\"set_signal\" target=\"abs\"/>"
awk -v e="$entries" -v h="$helper" '/<dllmap dll="MonoPosixHelper"/ { print "\t<dllmap dll=\"MonoPosixHelper\" target=\"" h "\" os=\"!windows\">" e "</dllmap>"; next } { print }' \
    /etc/mono/config > "$out"
echo "$out"
