#!/bin/bash
# Builds everything into bin/ and runs all tests under Mono inside Xvfb.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Embedded.sln -nologo -v minimal || exit 1
PKGS="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
RUNNER="$PKGS/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd bin
# A run that hangs prints every thread's stack (SIGQUIT) and is stopped after 15 minutes.
xvfb-run -a timeout -k 10 -s QUIT 900 mono "$RUNNER" Tests.dll -noshadow -parallel none "$@" 2>&1 | tee ../TestResult.log
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' ../TestResult.log |
    awk '{ print $1-$2-$3-$4 " passed, " $2+$3 " failed, " $4 " skipped" }'
exit $rc
