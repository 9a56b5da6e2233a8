/*
 * Owns the challenge definitions and routes game events to them, persisting progress per account
 * in player prefs and syncing gains with a server. An event's Fire call finds this component and
 * hands the event to FireEvent. There active challenges score it and save or revert their turn,
 * and the current match's complex events may fire further events. Progress is saved as
 * ChallengesModel JSON under the last account's key prefix, with complex-event state in a
 * delimited string beside it. Sync sends positive deltas and marks them synced only in
 * SyncSucceeded.
 */
using dwd.core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using dwd.core.Unity.DWD;
using Canis.utils.ids;
using offlineChallenges.events;
using Canis.utils.localization;
using offlineChallenges.NetworkCommands;

namespace offlineChallenges
{
    public abstract class OfflineChallenges : MonoBehaviour
    {
        /// <summary>
        /// Key suffix. The full key is the last account string followed by this suffix, so before
        /// any account is recorded the key is the suffix alone.
        /// </summary>
        private const string ProgressPrefKey = ".ChallengeProgress";
        private const string LastAccountKey = "LastAccount";

        public const string Special = "Special";
        public const string SteamAchievement = "SteamAchievement";

        /// <summary>
        /// Builds the tag that ChallengeDefinition.GetGooglePlayID strips back down to
        /// googlePlayID.
        /// </summary>
        public string AndroidAchievement(string googlePlayID)
        {
            return $"GooglePlay-{googlePlayID}";
        }

        protected abstract bool ChallengesActive { get; }
        public abstract UnityEvent ChallengeCompleted { get;}

        protected UnityEvent challengeCompleted = new UnityEvent();

        /// <summary>
        /// Counts only completions that have been checked, so a new completion shows up after
        /// MarkAllProgressAsChecked.
        /// </summary>
        public int CompletedChallenges { get { return Challenges.Count(c => c.LastCheckedProgressCompleted); } }

        public bool IsChallengeComplete(string name)
        {
            return Challenges.Any(c => c.LastCheckedProgressCompleted && c.Name == name);
        }

        protected abstract IEnumerable<ComplexEvent> InitialComplexEvents();
        protected abstract int NumberOfChallengesActive();

        private GameID currentMatch;
        /// <summary>
        /// Complex-event state per match, keyed by event ID within each match. A match's entries
        /// are built from InitialComplexEvents the first time that match is seen.
        /// </summary>
        Dictionary<GameID, Dictionary<int, ComplexEvent>> complexEvents = new Dictionary<GameID, Dictionary<int, ComplexEvent>>();

        protected abstract IEnumerable<ChallengeDefinition> Queue();


        #region  challenge menu

        protected List<ChallengeDefinition> Challenges = new List<ChallengeDefinition>();
        protected Dictionary<int, ChallengeDefinition> ChallengesByID = new Dictionary<int, ChallengeDefinition>();
        ChallengesModel challengesModel;

        /// <summary>
        /// Definitions must exist before LoadProgress, because it maps saved models onto them by
        /// ID.
        /// </summary>
        void Awake()
        {
            ResetChallenges();
            LoadProgress();
        }

        void ResetChallenges()
        {
            Challenges = Queue().ToList();
            // ToDictionary throws if Queue yields two challenges with the same ID.
            ChallengesByID = Challenges.ToDictionary(c => c.ChallengeID);
        }

        void initModel()
        {
            // Collects each definition's current model by reference, so later progress changes are
            // included when this model is saved.
            challengesModel = new ChallengesModel();

            foreach(var c in Challenges)
            {
                challengesModel.Add(c.GetModel());
            }
        }

        public void MatchStarted(GameID gameID)
        {
            // Reloads challenge and complex-event state from prefs before this match's events are
            // ensured.
            SwitchToMatch(gameID);
            if (!complexEvents.ContainsKey(currentMatch))
            {
                complexEvents[currentMatch] = InitialComplexEvents().ToDictionary(c => c.EventID);
            }
            // Discards leftover TurnProgress. Like every Fire call, it reaches challenges only
            // while ChallengesActive is true.
            new RevertProgressEvent().Fire();
        }

        public void SwitchToMatch(GameID gameID)
        {
            currentMatch = gameID;
            LoadProgress();
        }

        public void SwitchAccount(AccountID account)
        {
            // Saves under the previous account's prefix before that prefix changes.
            SaveProgress();
            List<ChallengeDefinition> accountless = null;
            // No account was recorded yet, so progress so far sits under the bare key. It is set
            // aside for merging, and the bare key is blanked.
            if(DWDPlayerPrefs.GetString(LastAccountKey, "") == "")
            {
                accountless = Challenges;
                ResetChallenges();
                DWDPlayerPrefs.SetString(ProgressPrefKey, "");
            }
            else if(DWDPlayerPrefs.GetString(LastAccountKey, "") != account.ToString())
            {
                // A different account gets fresh definitions, so the old account's models are not
                // carried over.
                ResetChallenges();
                // Another account's match state is its own: it is loaded below, and a match
                // runs complex events again once it is started or switched to.
                complexEvents.Clear();
                currentMatch = null;
            }
            // From here on, every prefs key uses the new account's prefix.
            DWDPlayerPrefs.SetString(LastAccountKey, account.ToString());
            LoadProgress();
            if (accountless != null )
            {
                // Accountless progress is added by list position, not by ID. For example, 2 saved
                // for the account plus 3 accountless gives 5 in that slot.
                for(int i = 0; i < Challenges.Count && i < accountless.Count; ++i)
                {                    
                    Challenges[i].LoadProgress(Challenges[i].Progress + accountless[i].Progress);
                }
                // Writes the merged totals under the new account.
                SaveProgress();               
            }
        }

        public void LoadComplexEvents()
        {
            // Layout: games are joined by "$|$". Each game is its ID, then "$>$", then its events
            // joined by "$,$", and each event is its ID, "$:$" and its JSON. SaveProgress writes
            // this same layout.
            string eventsStringSaved = DWDPlayerPrefs.GetString(DWDPlayerPrefs.GetString(LastAccountKey, "") + ".ChallengeEventsV1", "");
            if (eventsStringSaved != "")
            {

                foreach (var gameEvent in eventsStringSaved.Split(new string[] { "$|$" }, StringSplitOptions.None))
                {
                    var gameEventSplit = gameEvent.Split(new string[] { "$>$" }, StringSplitOptions.None);
                    var gameId = new GameID(gameEventSplit[0]);
                    if (!complexEvents.ContainsKey(gameId))
                    {
                        // Fresh events are built first, so saved JSON only overwrites events that
                        // are still defined. Saved event IDs without a definition are skipped.
                        complexEvents[gameId] = InitialComplexEvents().ToDictionary(c => c.EventID);
                    }
                    foreach (var eventString in gameEventSplit[1].Split(new string[] { "$,$" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var eventStringSplit = eventString.Split(new string[] { "$:$" }, StringSplitOptions.None);
                        int eventId = int.Parse(eventStringSplit[0]);
                        if (complexEvents[gameId].ContainsKey(eventId))
                        {
                            // Only serialized fields such as numberLeft or failed are overwritten.
                            // EventID is a property and keeps the value the fresh instance set.
                            JsonUtility.FromJsonOverwrite(eventStringSplit[1], complexEvents[gameId][eventId]);
                        }
                    }
                }
            }
        }

        public void LoadChallenges()
        {

            string challengeStringSaved = DWDPlayerPrefs.GetString(DWDPlayerPrefs.GetString(LastAccountKey, "") + ProgressPrefKey, "");
            if (challengeStringSaved != "")
            {
                try
                {
                    // Replaces the whole collection, so the definitions' previous models drop out
                    // unless they are matched below.
                    challengesModel = JsonUtility.FromJson<ChallengesModel>(challengeStringSaved);

                    // Starts with every defined ID. IDs still left after matching get their
                    // current model appended, so they are saved too.
                    Dictionary<int, ChallengeDefinition> unassigned = new Dictionary<int, ChallengeDefinition>(ChallengesByID);

                    // Saved records whose IDs are no longer defined stay in the list, and
                    // SaveProgress writes them back.
                    foreach (var challenge in challengesModel.challenges)
                    {
                        ChallengeDefinition challengeDef;
                        if(ChallengesByID.TryGetValue(challenge.ChallengeID, out challengeDef))
                        {
                            challengeDef.Load(challenge);
                            unassigned.Remove(challenge.ChallengeID);
                        }
                    }

                    foreach(var challengeWithoutModel in unassigned)
                    {
                        challengesModel.Add(challengeWithoutModel.Value.GetModel());
                    }
                }
                catch (Exception e)
                {
                    // On any exception the saved string is ignored, and the model is rebuilt from
                    // the definitions' current models.
                    Debug.Log("[OfflineChallenges] deserialize exception:" + e);
                    initModel();
                }
            }
            else
            {
                initModel();
            }
        }

        public void LoadProgress()
        {
            // Complex events load before challenges. Both read keys under the last recorded
            // account.
            LoadComplexEvents();
            LoadChallenges();
        }

        public void SaveProgress()
        {
            // Serializes every match's events in the layout LoadComplexEvents parses, using each
            // GameID's string form as the match key.
            DWDPlayerPrefs.SetString(DWDPlayerPrefs.GetString(LastAccountKey, "") + ".ChallengeEventsV1", string.Join("$|$",
                complexEvents.Select(game => game.Key + "$>$" + string.Join("$,$", game.Value.Select(evt => evt.Key + "$:$" + JsonUtility.ToJson(evt.Value)).ToArray())).ToArray()));

            string challengeString = JsonUtility.ToJson(challengesModel);
            
            DWDPlayerPrefs.SetString(DWDPlayerPrefs.GetString(LastAccountKey, "") + ProgressPrefKey, challengeString);
            DWDPlayerPrefs.Save();
        }

        public void LoadFromDictionary(SyncChallenges dictionary)
        {
            // Reloads from prefs first, so server values are applied on top of the saved state.
            // The result is not saved here.
            LoadProgress();

            if (dictionary == null)
            {
                return;
            }

            foreach(var challenge in dictionary.progress)
            {
                // An ID the server sends that is not defined locally is skipped.
                ChallengeDefinition challengeDef;
                if (!ChallengesByID.TryGetValue(challenge.key, out challengeDef))
                {
                    continue;
                }
                challengeDef.ApplyDelta(challenge.value);      
            }         
        }

        /// <summary>
        /// Holds the deltas of the latest sync attempt, so SyncSucceeded can mark exactly those
        /// amounts as synced.
        /// </summary>
        Dictionary<int, int> challengeDeltas = new Dictionary<int, int>();       

        public void TryToSyncProgressWithServer()
        {
            challengeDeltas.Clear();
            foreach (var challenge in Challenges)
            {
                // Example: Progress 9 with LastSyncedProgress 6 gives 3. Zero or negative
                // differences are left out.
                var deltaProgress = challenge.Progress - challenge.LastSyncedProgress;
                if (deltaProgress > 0)
                {
                    challengeDeltas[challenge.ChallengeID] = deltaProgress;
                }

                // Every checked completion is attempted on each call, not only new ones.
                if (challenge.HasTag(SteamAchievement) && challenge.LastCheckedProgressCompleted)
                {
                    AttemptAchievementCompletion(challenge);
                }
            }
            // A sync is sent even with no deltas when the local level differs from the server
            // level.
            if (!challengeDeltas.IsEmpty() || GetServerLevel() != GetLevel())
            {
                StartCoroutine(SendSyncChallengesToServer(challengeDeltas, GetLevel()));
            }
        }

        protected abstract void AttemptAchievementCompletion(ChallengeDefinition challenge);

        protected abstract int GetLevel();
        protected abstract int GetServerLevel();

        public abstract IEnumerable<ChallengeDefinition> ActiveChallenges { get; }

        protected abstract IEnumerator SendSyncChallengesToServer(Dictionary<int, int> challengeDeltas, int level);

        /// <summary>
        /// Marks the gains that the last sync sent as synced; gains made while the request was
        /// pending stay unsynced and go with the next sync.
        /// </summary>
        public void SyncSucceeded()
        {
            foreach(var challenge in Challenges)
            {
                int sent;
                if (challengeDeltas.TryGetValue(challenge.ChallengeID, out sent))
                {
                    // Example: with 3 sent, LastSyncedProgress 6 becomes 9. If Progress reached 11
                    // in the meantime, 2 stay pending.
                    challenge.Load(challenge.Progress, challenge.LastCheckedProgress, challenge.LastSyncedProgress + sent);
                }
            }
            SaveProgress();
        }


        public void MarkAllProgressAsChecked()
        {
            foreach (var challenge in Challenges)
            {
                challenge.MarkProgressAsChecked();
            }
            SaveProgress();
        }

        public void CheatChallengeProgress(int progress, int start, int end)
        {
            // start and end are 1-based and inclusive. start 2 and end 4 touch indices 1 to 3, and
            // end is capped at the list size.
            var from = Mathf.Max(start - 1, 0);
            var to = Mathf.Min(Challenges.Count, end);
            for (int i = from; i < to; i++)
            {
                // Sets an absolute value clamped to 0..Required and keeps the checked and synced
                // counters, so any rise above LastSyncedProgress goes out with the next sync.
                var desiredProgress = Mathf.Clamp(progress, 0,  Challenges[i].Required);
                Challenges[i].Load(desiredProgress, Challenges[i].LastCheckedProgress, Challenges[i].LastSyncedProgress);
                Debug.Log("[OfflineChallenges] Set challenge :" + Challenges[i]);
            }
            SaveProgress();
        }
        #endregion

        #region events
        public abstract class Event
        {
            public void Fire()
            {
                // Reaches challenges only while ChallengesActive is true. FireWithoutCheck skips
                // that test.
                Finder.FindOrThrow<OfflineChallenges>().FireEvent(this);
            }

            public void FireWithoutCheck()
            {
                Finder.FindOrThrow<OfflineChallenges>().FireEvent(this, true);
            }
        }

        private void FireEvent(Event evt, bool bypassCheck = false)
        {

            if (ChallengesActive || bypassCheck)
            {
                foreach (var c in ActiveChallenges)
                {
                    // Scoring runs before Save or Revert, so a save event's own score is kept and
                    // a revert event's score is discarded.
                    c.Process(evt);
                    // Completed reads saved Progress, so it is true for each event processed while
                    // a challenge stays at or above Required.
                    if (c.Completed)
                    {
                        challengeCompleted.Invoke();                        

                    }
                    if (evt is SaveProgressEvent)
                    {
                        c.Save();
                    }
                    if (evt is RevertProgressEvent)
                    {
                        c.Revert();
                    }
                }
                if (currentMatch != null)
                {
                    // Complex events see the event after the challenges do. They may Fire their
                    // own events, which re-enter FireEvent before this loop goes on. Without a
                    // current match, no complex events run.
                    foreach (var complexEvent in complexEvents[currentMatch].Values)
                    {
                        complexEvent.Process(evt);
                    }
                }
                if (evt is SaveProgressEvent)
                {
                    // Saving last persists both the challenge models and the complex-event state
                    // after this event has been processed.
                    SaveProgress();
                }
            }
        }
        

        [Serializable]
        public abstract class ComplexEvent : Event
        {
            /// <summary>
            /// Set only by the constructor. It is not a serialized field, so saved state is matched
            /// to it through the event-ID key.
            /// </summary>
            public int EventID { get; private set; }
            /// <summary>
            /// Receives every event fired while its match is current, including events fired by
            /// other complex events.
            /// </summary>
            public abstract void Process(Event evt);

            public ComplexEvent(int eventID)
            {
                EventID = eventID;
            }
        }
        #endregion
    }


}
