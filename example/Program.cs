// A game's challenges, started the way Unity starts them. Progress is kept in PlayerPrefs.json in
// the working directory, so each run starts from the last one's progress.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Canis.utils.ids;
using offlineChallenges;
using offlineChallenges.events;
using offlineChallenges.NetworkCommands;
using UnityEngine;
using UnityEngine.Events;
using zen.src.challenges.definitions;

namespace example
{
    /// <summary>
    /// Scores 1 for each won CampaignGameFinishedEvent, so with the amount of 4 given in Queue four
    /// wins are needed.
    /// </summary>
    class WinChallenge : BaseChallengeDefinition
    {
        public WinChallenge(int id, string locKey, int amount) : base(id, locKey, "win.png", amount)
        {
        }

        protected override int scoreEvent(OfflineChallenges.Event evt)
        {
            var finished = evt as CampaignGameFinishedEvent;
            // The cast gives null for any other event type, so the null check makes those events
            // score 0, as a lost game does.
            return finished != null && finished.youWon ? 1 : 0;
        }
    }

    class DoubleWinChallenge : BaseChallengeDefinition
    {
        public DoubleWinChallenge(int id, string locKey, int amount) : base(id, locKey, "double.png", amount)
        {
        }

        protected override int scoreEvent(OfflineChallenges.Event evt)
        {
            // Scores only the complex event set up in InitialComplexEvents and never a single
            // game, so this challenge rests on that event.
            return evt is NEventsInOneGameEvent<CampaignGameFinishedEvent> ? 1 : 0;
        }
    }

    class ExampleGame : OfflineChallenges
    {
        /// <summary>
        /// The level that the last accepted sync reported, returned by GetServerLevel; it starts at
        /// 0.
        /// </summary>
        int serverLevel;

        protected override bool ChallengesActive { get { return true; } }
        public override UnityEvent ChallengeCompleted { get { return challengeCompleted; } }
        public override IEnumerable<ChallengeDefinition> ActiveChallenges { get { return Challenges; } }

        protected override IEnumerable<ChallengeDefinition> Queue()
        {
            // Each challenge's number is its ID, the key its progress is synced under.
            yield return new WinChallenge(1, "Win {0} games", 4).TaggedAs(SteamAchievement);
            yield return new DoubleWinChallenge(2, "Win twice in one match, {0} times", 3);
        }

        protected override IEnumerable<ComplexEvent> InitialComplexEvents()
        {
            yield return new NEventsInOneGameEvent<CampaignGameFinishedEvent>(1, 2);
        }

        protected override int NumberOfChallengesActive() { return Challenges.Count; }
        /// <summary>
        /// The fixed level 3 differs from serverLevel's starting 0, so the first sync is sent even
        /// when there are no gains.
        /// </summary>
        protected override int GetLevel() { return 3; }
        protected override int GetServerLevel() { return serverLevel; }

        protected override void AttemptAchievementCompletion(ChallengeDefinition challenge)
        {
            // Only prints the challenge's name here, in place of a real achievement report.
            Console.WriteLine("Steam achievement: " + challenge.Name);
        }

        protected override IEnumerator SendSyncChallengesToServer(Dictionary<int, int> challengeDeltas, int level)
        {
            var message = new SyncChallenges(challengeDeltas, level);
            Console.WriteLine("To the server: level " + message.Level + ", gains "
                + string.Join(", ", message.progress.Select(p => p.key + ":+" + p.value)));
            // The lines after the yield play the server's accepting answer.
            yield return null;
            // The server's answer.
            serverLevel = level;
            // Until this is called the gains stay pending, as JobTests shows for a win made during
            // a sync.
            SyncSucceeded();
        }
    }

    static class Program
    {
        static void Main()
        {
            // Unity's part: it creates the component and calls its Awake.
            var game = new GameObject().AddComponent<ExampleGame>();
            // Added after AddComponent, which has already run Awake.
            game.ChallengeCompleted.AddListener(() => Console.WriteLine("A challenge is complete"));

            // The game's part.
            game.SwitchAccount(new AccountID("player-1"));
            // The ticks make each run's match ID new, so a match from an earlier run is never
            // resumed.
            game.MatchStarted(new GameID("match-" + DateTime.Now.Ticks));
            new CampaignGameFinishedEvent(true, "forest").Fire();
            new CampaignGameFinishedEvent(false, "river").Fire();
            // Two wins out of three games: the win challenge gains 2 and the match holds two wins.
            new CampaignGameFinishedEvent(true, "hills").Fire();
            // The match end is what lets the two-wins event score the double-win challenge.
            new MatchEndedEvent().Fire();
            // Moves the turn progress into saved progress.
            new SaveProgressEvent().Fire();

            foreach (var challenge in game.ActiveChallenges)
            {
                // On a first run with no PlayerPrefs.json this shows 2 of 4 and 1 of 3; later runs
                // add to these.
                Console.WriteLine(challenge.Name + ": " + challenge.Progress + "/" + challenge.Required);
            }
            game.MarkAllProgressAsChecked();
            // Completions count only once marked as checked, which is why the line above comes
            // first.
            Console.WriteLine("Completed challenges: " + game.CompletedChallenges);
            // Level 3 against a server level of 0 makes this sync go out.
            game.TryToSyncProgressWithServer();
        }
    }
}
