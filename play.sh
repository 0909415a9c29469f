#!/usr/bin/env bash
# 启动替身游戏服务器和一个游戏 (命令从标准输入读入)。
# "bash play.sh second" 另开一个游戏连到同一个服务器 (用另一份本地存档), 用于两人对战。
set -e
cd "$(dirname "$0")"
export QUIZ_SOCKET_SERVER=127.0.0.1:6650 QUIZ_HTTP_SERVER=127.0.0.1:8080
dotnet build QuizDuel.slnx -v q --nologo > /dev/null
if [ "$1" = "second" ]; then
    export QUIZ_DATA_PATH="$PWD/.play/second"
else
    export QUIZ_DATA_PATH="$PWD/.play/first"
    dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
    trap 'kill $!' EXIT
    sleep 1
fi
dotnet example/bin/Debug/net10.0/Example.dll
