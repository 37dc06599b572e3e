#!/bin/bash
# Builds everything (the user32 stand-in included) and runs the tests under Xvfb, which keeps
# its key state (-noreset) when a client such as xdotool disconnects.
set -e
cd "$(dirname "$0")"
dotnet build tests -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
export MONO_REGISTRY_PATH=$(mktemp -d) TMPDIR=$(mktemp -d) LD_LIBRARY_PATH=$PWD/stubs/user32 PATH=$PWD/stubs/bin:$PATH MONO_IOMAP=all
xvfb-run -a -s "-ac -noreset -screen 0 1280x1024x24" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/tests.dll -parallel none -noappdomain "$@"
