#!/usr/bin/env bash
# Builds the solution and runs the tests; exits non-zero when either fails.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build MegauploadDownloader.slnx
MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Tests.dll -noshadow
