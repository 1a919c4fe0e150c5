/*
 * Holds a placement name, reward name and reward amount, set once in the constructor and read back
 * through getters; no setters are shown, so the three values stay as constructed.
 */
namespace Core.Ads
{
    public class AdPlacement
    {
        private string rewardName;
        private int rewardAmount;
        private string placementName;

        public AdPlacement(string placementName, string rewardName, int rewardAmount)
        {
            this.placementName = placementName;
            this.rewardName = rewardName;
            this.rewardAmount = rewardAmount;
        }

        public string getRewardName()
        {
            return this.rewardName;
        }
        public int getRewardAmount()
        {
            return this.rewardAmount;
        }
        public string getPlacementName()
        {
            return this.placementName;
        }

        public override string ToString()
        {
            // Joins the three values with " : ", so placement "p", reward "coin" and amount 5 give
            // "p : coin : 5".
            return this.placementName + " : " + this.rewardName + " : " + this.rewardAmount;
        }
    }
}
