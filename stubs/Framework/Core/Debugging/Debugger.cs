// Stand-in for the framework's Debugger: keeps the game's enum of debug systems (no debug console here).
using System;

namespace Core.Debugging
{
    public static class Debugger
    {
        private static Type s_systemsEnum;

        public static void Init(Type systemsEnum)
        {
            s_systemsEnum = systemsEnum;
        }
    }
}
