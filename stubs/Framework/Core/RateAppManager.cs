// Stand-in for the framework's RateAppManager: is told on which screen a rate-app prompt may appear (nothing prompts).
using Core.Utils;

namespace Core
{
    public class RateAppManager : MonoSingleton<RateAppManager>
    {
        /// <summary>
        /// A value of the game's own screen id enum, which the framework does not know.
        /// </summary>
        public void SetPopupScreen(object screen)
        {
        }
    }
}
