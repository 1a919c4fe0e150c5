using Core.Utils;

/// <summary>
/// The run's score and the best score of each planet. A run starts at RocketUIEvents'
/// GameStartPressed. The best score is saved at each game over: the score only grows within a run,
/// so after the final game over the saved best is the same as if saved then.
/// </summary>
public static class Scoring
{
    private const string BEST_SCORE = "BestScore";
    private const string CURRENT_PLANET = "currentPlanet";

    private static int s_score;
    private static int s_bestMultiplier;

    static Scoring()
    {
        RocketUIEvents.GameStartPressed += GameStartPressed;
        GameEvents.GameOver += GameOver;
    }

    /// <summary>
    /// The highest multiplier AddScore was given in this run.
    /// </summary>
    public static int BestMultiplier
    {
        get { return s_bestMultiplier; }
    }

    /// <summary>
    /// Each explosion scores the combo multiplier it happened at.
    /// </summary>
    public static void AddScore(int multiplier)
    {
        s_score += multiplier;
        if (multiplier > s_bestMultiplier)
        {
            s_bestMultiplier = multiplier;
        }
        GameEvents.SendScoreUpdatedEvent();
    }

    public static int GetScore()
    {
        return s_score;
    }

    /// <summary>
    /// The best score of the current planet (the planet index PlanetSystem saves).
    /// </summary>
    public static int GetBestScore()
    {
        return GetBestScore(SaveDataManager.GetInt(CURRENT_PLANET));
    }

    public static int GetBestScore(int planetIndex)
    {
        return SaveDataManager.GetInt(BEST_SCORE, planetIndex.ToString(), 0);
    }

    private static void GameStartPressed()
    {
        s_score = 0;
        s_bestMultiplier = 0;
    }

    private static void GameOver()
    {
        int planetIndex = SaveDataManager.GetInt(CURRENT_PLANET);
        if (s_score > GetBestScore(planetIndex))
        {
            SaveDataManager.SetInt(BEST_SCORE, planetIndex.ToString(), s_score);
        }
    }
}
