/*
 * Covers the rules the jobs rely on: a save that lacks a challenge or cannot be parsed, a sync
 * with nothing new, and match-bound complex events fired outside a match.
 */
using dwd.core.Unity.DWD;
using offlineChallenges.events;
using Xunit;

namespace offlineChallenges.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : GameTest
    {
        [Fact]
        public void ASaveMissingAChallengeStartsItAtZeroAndAnUnreadableSaveStartsFresh()
        {
            DWDPlayerPrefs.SetString(".ChallengeProgress", "{\"challenges\":[{\"ChallengeID\":1,\"Progress\":1}]}");
            var game = Start();
            game.CheatChallengeProgress(1, 3, 3);
            game = Restart(game);
            Assert.Equal(1, game[1].Progress);
            // The guest save lists only challenge 1, so challenge 3 started at 0 and kept the
            // cheat's 1.
            Assert.Equal(1, game[3].Progress);

            DWDPlayerPrefs.SetString(".ChallengeProgress", "{not json");
            game = Restart(game);
            // A save that does not parse leaves every challenge at 0, without an exception.
            Assert.Equal(0, game[1].Progress);
        }

        [Fact]
        public void NoSyncIsSentWithoutGainsUnlessTheLevelDiffers()
        {
            var game = Start();
            game.TryToSyncProgressWithServer();
            // Levels both 1 and no gains, so nothing is sent; a differing server level sends an
            // empty list.
            Assert.Empty(game.Sent);

            game.ServerLevel = 0;
            game.TryToSyncProgressWithServer();
            Assert.Empty(game.Sent[0].progress);
        }

        [Fact]
        public void EventsOutsideAStartedMatchRunNoComplexEvent()
        {
            var game = Start();
            // No MatchStarted was called, so neither complex event counts these wins.
            Win(2);
            new MatchEndedEvent().Fire();
            new SaveProgressEvent().Fire();

            Assert.Equal(0, game[2].Progress);
            Assert.Equal(0, game[3].Progress);
        }
    }
}
