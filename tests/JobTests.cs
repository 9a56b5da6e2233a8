/*
 * Runs TestGame through each job of the library: events scored into turn progress that is saved or
 * reverted, progress read back after Restart, complex events tied to a match, per-account saves
 * that absorb guest progress, syncs recorded by a fake server, completion counts and achievement
 * tags. Each test starts from the empty prefs and lone component that GameTest's constructor
 * leaves, and reads challenges by ID through TestGame's indexer.
 */
using System.Collections.Generic;
using System.Linq;
using Canis.utils.ids;
using dwd.core.Unity.DWD;
using offlineChallenges.events;
using offlineChallenges.NetworkCommands;
using Xunit;

namespace offlineChallenges.Tests
{
    /// <summary>
    /// One test for each job of the library, as a game joins it.
    /// </summary>
    public class JobTests : GameTest
    {
        [Fact]
        public void EventsScoreTurnProgressThatIsSavedOrReverted()
        {
            var game = Start();
            int completions = 0;
            game.ChallengeCompleted.AddListener(() => completions++);

            Win(1);
            // One win shows as turn progress before any save.
            Assert.Equal(1, game[1].TurnProgress);
            // Discards that win, so after two more wins and a save Progress is 2, not 3.
            new RevertProgressEvent().Fire();
            Win(2);
            new SaveProgressEvent().Fire();
            Assert.Equal(2, game[1].Progress);
            Assert.Equal(0, game[1].TurnProgress);
            new LossEvent().Fire();
            // Exactly one completion, for challenge 1 at 2 of 2; the loss adds none.
            Assert.Equal(1, completions);

            // With ChallengesActive false, Fire scores nothing, while FireWithoutCheck below still
            // scores.
            game.Active = false;
            Win(1);
            Assert.Equal(0, game[1].TurnProgress);
            new CampaignGameFinishedEvent(true, "scenario").FireWithoutCheck();
            Assert.Equal(1, game[1].TurnProgress);
        }

        [Fact]
        public void SavedProgressIsReadBackByANewComponent()
        {
            var game = Start();
            Win(1);
            new SaveProgressEvent().Fire();

            // The new component's Awake reads progress only from the saved prefs.
            game = Restart(game);

            Assert.Equal(1, game[1].Progress);
        }

        [Fact]
        public void ComplexEventsFireAtMatchEndAndKeepTheirStateAcrossARestart()
        {
            var game = Start();
            Win(1);
            game.MatchStarted(new GameID("first"));
            // Starting the match dropped the unsaved win from before it.
            Assert.Equal(0, game[1].TurnProgress);
            Win(2);
            new MatchEndedEvent().Fire();
            new SaveProgressEvent().Fire();
            Assert.Equal(1, game[2].Progress);
            // Two wins and a match end with no loss give challenge 2 and challenge 3 one each.
            Assert.Equal(1, game[3].Progress);

            game.MatchStarted(new GameID("second"));
            Win(1);
            new LossEvent().Fire();
            new SaveProgressEvent().Fire();
            game = Restart(game);
            // Resumes the second match's count after the restart, so its second win completes a
            // pair: challenge 2 reaches 2, while the loss saved earlier keeps challenge 3 at 1.
            game.SwitchToMatch(new GameID("second"));
            Win(1);
            new MatchEndedEvent().Fire();
            new SaveProgressEvent().Fire();

            Assert.Equal(2, game[2].Progress);
            Assert.Equal(1, game[3].Progress);
        }

        [Fact]
        public void GuestProgressIsAddedOnceToTheFirstAccountAndEachAccountKeepsItsOwn()
        {
            // Saves are keyed by account ID plus ".ChallengeProgress"; the guest's key has nothing
            // before the dot.
            DWDPlayerPrefs.SetString("first.ChallengeProgress", "{\"challenges\":[{\"ChallengeID\":1,\"Progress\":1}]}");
            var game = Start();
            Win(1);
            new SaveProgressEvent().Fire();

            game.SwitchAccount(new AccountID("first"));
            Assert.Equal(2, game[1].Progress);
            // Guest 1 plus the account's 1 gives 2, and the guest save is emptied so it is not
            // added again.
            Assert.Equal("", DWDPlayerPrefs.GetString(".ChallengeProgress", "unset"));
            game.SwitchAccount(new AccountID("second"));
            Assert.Equal(0, game[1].Progress);
            game.SwitchAccount(new AccountID("first"));
            // Coming back to the first account gives 2, not 3, so guest progress was added just
            // once.
            Assert.Equal(2, game[1].Progress);
        }

        [Fact]
        public void SyncSendsGainsAndKeepsLocalGainsPendingWhenTheServersProgressIsApplied()
        {
            var game = Start();
            Win(2);
            new SaveProgressEvent().Fire();
            game.MarkAllProgressAsChecked();
            // Level 2 against ServerLevel 1 means the sync also reports a new level.
            game.Level = 2;

            game.TryToSyncProgressWithServer();
            Win(1);
            new SaveProgressEvent().Fire();
            // The win made after sending stays pending after SyncSucceeded, and the second sync
            // below sends it.
            game.SyncSucceeded();

            Assert.Equal(2, game.Sent[0].Level);
            Assert.Equal(1, game.Sent[0].progress.Single().key);
            Assert.Equal(2, game.Sent[0].progress.Single().value);
            Assert.Equal(new List<int> { 1 }, game.Achievements);

            game.LoadFromDictionary(null);
            game.LoadFromDictionary(new SyncChallenges(new Dictionary<int, int> { { 9, 1 }, { 1, 5 } }, 2));
            // Null is ignored and unknown ID 9 is skipped; challenge 1 takes the server's 5 plus
            // the pending local 1, giving 6.
            Assert.Equal(6, game[1].Progress);
            game.ServerLevel = 2;
            game.TryToSyncProgressWithServer();
            // Levels now match, so only the pending gain of 1 is sent.
            Assert.Equal(1, game.Sent[1].progress.Single().value);
        }

        [Fact]
        public void CompletionCountsOnlyOnceChecked()
        {
            var game = Start();
            Win(2);
            new SaveProgressEvent().Fire();
            Assert.Equal(0, game.CompletedChallenges);

            game.MarkAllProgressAsChecked();
            game = Restart(game);

            Assert.Equal(1, game.CompletedChallenges);
            Assert.True(game.IsChallengeComplete("Win 2 games"));
        }

        [Fact]
        public void CheatSetsAOneBasedInclusiveRangeClampedToRequired()
        {
            var game = Start();
            // Sets progress 5 on IDs 1 through 2, clamped to each Required: 2 for challenge 1, 1
            // for challenge 2, and challenge 3 stays 0.
            game.CheatChallengeProgress(5, 1, 2);
            game = Restart(game);

            Assert.Equal(2, game[1].Progress);
            Assert.Equal(1, game[2].Progress);
            Assert.Equal(0, game[3].Progress);
        }

        [Fact]
        public void AchievementTagsAreReadBack()
        {
            var game = Start();

            Assert.True(game[1].HasTag(OfflineChallenges.SteamAchievement));
            Assert.Equal("CgkI", game[3].GetGooglePlayID());
            // Challenge 1 has no Android tag, so its ID is empty.
            Assert.Equal("", game[1].GetGooglePlayID());
        }
    }
}
