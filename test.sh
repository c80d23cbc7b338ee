#!/usr/bin/env bash
# Builds the native stand-ins and the program, and runs the tests under Mono inside Xvfb. When
# Mono's test host itself dies (it does now and then under Xvfb, with no test failing), the run is
# made once more; a failing test fails at once.
set -u
cd "$(dirname "$0")"
stubs/build.sh || exit 1
export MONO_IOMAP=all
export LD_PRELOAD="$PWD/stubs/bin/libptyshim.so"
out=$(mktemp)
for try in 1 2; do
  xvfb-run -a dotnet test tests "$@" 2>&1 | tee "$out"
  status=${PIPESTATUS[0]}
  grep -q "Test host process crashed" "$out" || break
  echo "The test host crashed; running the tests again."
done
rm -f "$out"
exit $status
