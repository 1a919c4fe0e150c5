/*
 * Two xUnit facts run the built game through GameRun and check its printed output and exit code.
 * The second fact plays once and then again with the same GameRun, so the second boot finds the
 * save that the first one wrote.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The game boots from ApolloBootstrap, first and later boots, and ends.</summary>
    public class BootTests
    {
        [Fact]
        public void FirstBootAsksPermissionOnceAndOpensTheGameScreenWithTheTutorial()
        {
            var run = new GameRun();
            string output = run.Play("wait 1", "show", "quit");

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("[device] permission dialog: Storage | The game needs storage access to save your progress. | Okay", output);
            Assert.Contains("[server] GET /apollo/rockets", output);
            Assert.Contains("XPBar", output);
            Assert.Contains("GameScreen", output);
            Assert.Contains("FTUEWidget", output);
        }

        [Fact]
        public void SecondBootOpensTheStartScreenWithThePlanetAndBestScore()
        {
            var run = new GameRun();
            // This first run only creates the saved state in this run's data folder; its output is
            // not checked.
            run.Play("wait 1");
            string output = run.Play("wait 1", "show");

            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain("permission dialog", output);
            Assert.Contains("StartScreen", output);
            Assert.Contains("PlanetName: \"Terra\"", output);
            Assert.Contains("BestScore: \"0\"", output);
        }
    }
}
