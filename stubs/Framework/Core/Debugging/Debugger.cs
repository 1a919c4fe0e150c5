// Stand-in for the framework's Debugger: is handed the game's enum of debug systems (no debug console here).
using System;

namespace Core.Debugging
{
    public static class Debugger
    {
        public static void Init(Type systemsEnum)
        {
        }
    }
}
