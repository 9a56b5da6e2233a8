/*
 * Tracks one challenge's progress toward a Required amount. The subclass's scoreEvent scores each
 * event into TurnProgress, which Save folds into Progress and Revert discards, so only saved gains
 * last. Progress, LastCheckedProgress, LastSyncedProgress and ChallengeID live in a ChallengeModel
 * that the owning OfflineChallenges serializes. Required, TurnProgress and tags stay on the
 * definition itself. Tags drive lookups such as the Google Play ID.
 */
using System.Collections.Generic;
using System.Linq;

namespace offlineChallenges
{
    public abstract class ChallengeDefinition
    {
        /// <summary>
        /// AndroidAchievement in OfflineChallenges builds tags with this same prefix, and
        /// GetGooglePlayID strips it from the first tag that starts with it.
        /// </summary>
        const string googlePlayHeader = "GooglePlay-";

        public abstract string Name { get; }
        public abstract string Icon { get; }


        /// <summary>
        /// Kept in the model, so Load(ChallengeModel) replaces it with the saved model's ID.
        /// </summary>
        public int ChallengeID { get { return model.ChallengeID; } private set { model.ChallengeID = value; } }

        public int Required { get; private set; }
        /// <summary>
        /// Unsaved score for the current turn. It is not part of the model, so it is never
        /// persisted.
        /// </summary>
        public int TurnProgress { get; private set; }
        public int Progress { get { return model.Progress; } private set { model.Progress = value; } }
        public int LastCheckedProgress { get { return model.LastCheckedProgress; } private set { model.LastCheckedProgress = value; } }
        public int LastSyncedProgress { get { return model.LastSyncedProgress; } private set { model.LastSyncedProgress = value; } }

        /// <summary>
        /// The same object is added to the ChallengesModel that OfflineChallenges saves, so writes
        /// through the properties above end up in the saved data.
        /// </summary>
        ChallengeModel model = new ChallengeModel();

        protected abstract int scoreEvent(OfflineChallenges.Event evt);

        private List<string> tags = new List<string>();

        public ChallengeDefinition(int id, int amount)
        {
            ChallengeID = id;
            Required = amount;
        }

        public void MarkProgressAsChecked()
        {
            LastCheckedProgress = Progress;
        }

        public void MarkProgressAsSynced()
        {
            LastSyncedProgress = Progress;
        }

        public void Save()
        {
            // Example: Progress 4 and TurnProgress 3 give Progress 7 and TurnProgress 0.
            Progress += TurnProgress;
            TurnProgress = 0;
        }

        public void Revert()
        {
            TurnProgress = 0;
        }

        public void Process(OfflineChallenges.Event evt)
        {
            TurnProgress += scoreEvent(evt);
        }

        /// <summary>
        /// Reads saved Progress only, so a pending TurnProgress counts only after Save.
        /// </summary>
        public bool Completed { get { return Progress >= Required; } }
        //We want to ensure that the challenge got finished during checking last time
        //otherwise we will immediately unlock when the player re-starts the game
        public bool LastCheckedProgressCompleted { get { return LastCheckedProgress >= Required; } }

        /// <summary>
        /// Progress 5 with LastCheckedProgress 5 is checked. Progress 6 with LastCheckedProgress 5
        /// is not.
        /// </summary>
        public bool HasBeenChecked { get { return LastCheckedProgress >= Progress; } }

        /// <summary>
        /// Appends the tags without removing duplicates, and returns this so calls can chain off a
        /// constructor.
        /// </summary>
        public ChallengeDefinition TaggedAs(params string[] tags)
        {
            foreach(var tag in tags)
            {
                this.tags.Add(tag);
            }
            return this;
        }

        public ChallengeModel GetModel()
        {
            return model;
        }

        public bool HasTag(string tag)
        {
            return tags.Contains(tag);
        }       

        public string GetGooglePlayID()
        {
            foreach(var tag in tags)
            {
                if (tag.StartsWith(googlePlayHeader))
                {
                    // For a tag made of the prefix followed by an ID, returns just the ID. With no
                    // such tag the result is an empty string.
                    return tag.Substring(googlePlayHeader.Length);
                }
            }
            return string.Empty;
        }

        public void LoadProgress(int progress)
        {
            Progress = progress;
        }

        public void Load(int progress, int lastChecked, int lastSynced)
        {
            Progress = progress;
            LastCheckedProgress = lastChecked;
            LastSyncedProgress = lastSynced;
        }

        public void Load(ChallengeModel model)
        {
            // Swaps in the deserialized model as a whole, including its ChallengeID, in place of
            // the one built by the constructor.
            this.model = model;
        }

        /// <summary>
        /// Takes serverProgress as the synced progress and keeps local unsynced gains on top.
        /// Example: Progress 7, LastSynced 5, serverProgress 3 gives Progress 5 and LastSynced 3,
        /// so the local gain of 2 is still pending.
        /// </summary>
        public void ApplyDelta(int serverProgress)
        {
            Load(serverProgress + Progress - LastSyncedProgress, LastCheckedProgress, serverProgress);
        }

        public override string ToString()
        {
            return $"[{GetType()}, ChallengeID={ChallengeID}, Progress={Progress}, LastCheckedProgress={LastCheckedProgress}, LastSyncedProgress={LastSyncedProgress}]";
        }
    }
}
