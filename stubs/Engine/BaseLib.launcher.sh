#!/bin/sh
# Stand-in for the outside backup engine (BaseLib.exe) on Linux/Mono: the test/run copies this script,
# executable, to the path the client computes (PipeServiceClient.ServiceExecutablePath():
# <client dir>/<Name>.exe) and the stand-in build (stubs/Engine) to <client dir>/engine/, with BaseLib.exe
# copied there under the same file name <Name>.exe.
# The client looks for the engine by process name (Process.GetProcessesByName(Name)). Under Mono a managed
# exe the client starts is listed as "mono-sgen"; a script it starts is listed by the loaded module whose
# file name matches the script's, hence the same name in engine/.
exec mono "$(dirname "$0")/engine/$(basename "$0")" "$@"
