/*
 * Supplies the game side that the tests drive. TestGame answers the library's hooks from public
 * fields the tests set, records achievements and sync messages in lists instead of sending them,
 * and exposes challenges by ID. GameTest clears the static prefs and live components before each
 * test and starts components through AddComponent, as Unity does.
 */
using System.Collections;
using System.Collections.Generic;
using dwd.core.Unity.DWD;
using offlineChallenges;
using offlineChallenges.events;
using offlineChallenges.NetworkCommands;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using zen.src.challenges.definitions;

// The stand-ins hold static state (prefs, live components), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace offlineChallenges.Tests
{
    /// <summary>
    /// Carries no data; only MatchEndedWithoutEvent watches for it.
    /// </summary>
    public class LossEvent : OfflineChallenges.Event { }

    /// <summary>
    /// Scores 1 for each T event; a CampaignGameFinishedEvent counts only when won.
    /// </summary>
    public class CountChallenge<T> : BaseChallengeDefinition where T : OfflineChallenges.Event
    {
        public CountChallenge(int id, string locKey, int amount) : base(id, locKey, "icon", amount)
        {
        }

        protected override int scoreEvent(OfflineChallenges.Event evt)
        {
            var finished = evt as CampaignGameFinishedEvent;
            // For T of CampaignGameFinishedEvent a won game scores 1 and a lost one 0; for any
            // other T the cast is null, so each T event scores 1.
            return evt is T && (finished == null || finished.youWon) ? 1 : 0;
        }
    }

    /// <summary>
    /// The game's part: challenges 1 (2 wins), 2 (two wins in one match) and 3 (a match without
    /// a loss), all active.
    /// </summary>
    public class TestGame : OfflineChallenges
    {
        public bool Active = true;
        public int Level = 1;
        /// <summary>
        /// Level and ServerLevel both start at 1, so a sync with no gains sends nothing until a
        /// test changes one.
        /// </summary>
        public int ServerLevel = 1;
        /// <summary>
        /// Holds each sync message in call order; tests read it by index.
        /// </summary>
        public List<SyncChallenges> Sent = new List<SyncChallenges>();
        public List<int> Achievements = new List<int>();

        public ChallengeDefinition this[int id] { get { return ChallengesByID[id]; } }

        protected override bool ChallengesActive { get { return Active; } }
        public override UnityEvent ChallengeCompleted { get { return challengeCompleted; } }
        public override IEnumerable<ChallengeDefinition> ActiveChallenges { get { return Challenges; } }

        protected override IEnumerable<ChallengeDefinition> Queue()
        {
            yield return new CountChallenge<CampaignGameFinishedEvent>(1, "Win {0} games", 2).TaggedAs(SteamAchievement);
            // Scored by the complex events set up in InitialComplexEvents, as is challenge 3.
            yield return new CountChallenge<NEventsInOneGameEvent<CampaignGameFinishedEvent>>(2, "Win twice in a match", 1);
            yield return new CountChallenge<MatchEndedWithoutEvent<LossEvent>>(3, "End a match without a loss", 1).TaggedAs(AndroidAchievement("CgkI"));
        }

        protected override IEnumerable<ComplexEvent> InitialComplexEvents()
        {
            yield return new NEventsInOneGameEvent<CampaignGameFinishedEvent>(1, 2);
            yield return new MatchEndedWithoutEvent<LossEvent>(2);
        }

        protected override int NumberOfChallengesActive() { return Challenges.Count; }
        protected override int GetLevel() { return Level; }
        protected override int GetServerLevel() { return ServerLevel; }

        protected override void AttemptAchievementCompletion(ChallengeDefinition challenge)
        {
            Achievements.Add(challenge.ChallengeID);
        }

        protected override IEnumerator SendSyncChallengesToServer(Dictionary<int, int> challengeDeltas, int level)
        {
            Sent.Add(new SyncChallenges(challengeDeltas, level));
            // Does not call SyncSucceeded, so the sync stays unconfirmed until a test calls it.
            yield break;
        }
    }

    /// <summary>
    /// Each test starts with empty prefs and no live component, then starts one as Unity does.
    /// </summary>
    public abstract class GameTest
    {
        protected GameTest()
        {
            // Clears only the prefs held in memory.
            DWDPlayerPrefs.DeleteAll();
            TestGame live;
            // Removes every component left by an earlier test, so only the one this test starts is
            // live.
            while ((live = Object.FindObjectOfType<TestGame>()) != null)
            {
                Object.Destroy(live);
            }
        }

        protected static TestGame Start()
        {
            return new GameObject().AddComponent<TestGame>();
        }

        protected static TestGame Restart(TestGame game)
        {
            // Destroyed first, so the new component is the only live one and must load its state
            // from prefs.
            Object.Destroy(game);
            return Start();
        }

        protected static void Win(int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Uses Fire, so these wins score only while Active is true.
                new CampaignGameFinishedEvent(true, "scenario").Fire();
            }
        }
    }
}
