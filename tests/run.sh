#!/usr/bin/env bash
# Builds and runs all tests. The groups that talk to the server stand-in each run in a process of
# their own: the program's static parts (folder watcher, timers, sync state) live as long as the
# process, and would otherwise go on working while the next group runs.
set -u
cd "$(dirname "$0")/.."
dotnet build stubs/NorvinixServer && dotnet build tests || exit 1
export MONO_IOMAP=all
status=0
for filter in "FullyQualifiedName!~LoginTests&FullyQualifiedName!~SyncTests&FullyQualifiedName!~AuditTests&FullyQualifiedName!~ProcessorTests&FullyQualifiedName!~SettingsTests" \
    "FullyQualifiedName~LoginTests" "FullyQualifiedName~SyncTests" "FullyQualifiedName~AuditTests" "FullyQualifiedName~ProcessorTests" \
    "FullyQualifiedName~SettingsTests"; do
  xvfb-run -a dotnet test tests --no-build --filter "$filter" || status=1
done
exit $status
