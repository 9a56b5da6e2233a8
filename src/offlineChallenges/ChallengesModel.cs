/*
 * Serializable containers that JsonUtility turns into the saved challenge string: a list of
 * per-challenge records, each holding an ID and three progress counters.
 */
using System;
using System.Collections.Generic;

namespace offlineChallenges
{
    [Serializable]
    public class ChallengesModel
    {
        public void Add(ChallengeModel data)
        {
            challenges.Add(data);
        }

        public List<ChallengeModel> challenges = new List<ChallengeModel>();
    }

    [Serializable]
    public class ChallengeModel
    {
        public int ChallengeID;
        public int Progress;
        public int LastCheckedProgress;
        public int LastSyncedProgress;
    }
}
