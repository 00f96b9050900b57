#!/usr/bin/env bash
# Builds everything, starts the hosted server's stand-in (stubs/HostedServer) on 127.0.0.1,
# runs the xunit tests under Xvfb, and stops the stand-in. Arguments go to the xunit runner.
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
dotnet build stubs/HostedServer/HostedServer.csproj -nologo -v q
export MONO_IOMAP=all HOSTED_PORT="${HOSTED_PORT:-18080}" HOSTED_DATA="$(mktemp -d)"
mono stubs/HostedServer/bin/Debug/HostedServer.exe "$HOSTED_PORT" "$HOSTED_DATA" > "$HOSTED_DATA/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (echo > "/dev/tcp/127.0.0.1/$HOSTED_PORT") 2>/dev/null && break; sleep 0.2; done
log="$HOSTED_DATA/tests.log"
run_tests() {
    timeout -k 10 600 xvfb-run -a -s "-screen 0 1280x1024x24" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/Tests.dll "$@" 2>&1 | tee "$log"
    return "${PIPESTATUS[0]}"
}
# Mono's Windows Forms, with windows on two threads, now and then hangs or crashes the whole
# process (not a test's failure): then the tests run once more.
rc=0
run_tests "$@" || rc=$?
if [ $rc -eq 124 ] || [ $rc -ge 128 ] || ! grep -q "Total:" "$log"; then
    echo "The test process hung or crashed (exit $rc); running the tests once more."
    rc=0
    run_tests "$@" || rc=$?
fi
exit $rc
