/*
 * Ad placement names: four rewarded placements, a one-more-chance offer and two interstitial
 * points, kept as constants so callers share one spelling.
 */
namespace Core.Ads
{
	public class AdLocations
	{
		public const string REWARD_MISSION_SWAP = "reward_mission_swap";
		public const string REWARD_ASTERIOD = "reward_asteriod";
		public const string REWARD_PLANET_TRAVEL = "reward_planet_travel";
		public const string REWARD_UNLOCK_SHIP = "reward_unlock_ship";
		public const string ONE_MORE_CHANCE = "one_more_chance";
		public const string INTERSTITAL_PLAY = "interstitial_play";
		public const string INTERSTITAL_GAMEOVER = "interstitial_gameover";
	}
}
