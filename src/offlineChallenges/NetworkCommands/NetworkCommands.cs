/*
 * Server message payloads for challenge progress. Each carries a player level along with
 * per-challenge values keyed by challenge ID.
 */
using System.Collections.Generic;
using Canis.json;
using Canis.json.events;
using JsonFx.Json;

namespace offlineChallenges.NetworkCommands
{
    [DwdJsonMessage(false)]
    public class ResetChallenges
    {
        [JsonName("progress")]
        public readonly Dictionary<int, int> progress;

        [JsonName("level")]
        public int Level;

        public ResetChallenges(Dictionary<int, int> progress, int level)
        {
            this.progress = progress;
            this.Level = level;
        }
    }

    [DwdJsonMessage(false)]
    public class SyncChallenges
    {
        [JsonName("progress")]
        public readonly List<SyncChallengeData> progress;

        [JsonName("level")]
        public int Level;

        public SyncChallenges(Dictionary<int, int> progressDict, int level)
        {
            // The dictionary is flattened into key/value records in its enumeration order. When
            // OfflineChallenges.LoadFromDictionary reads one back, each value is taken as the
            // server's progress for that key.
            progress = new List<SyncChallengeData>(progressDict.Count);
            foreach(var pair in progressDict)
            {
                progress.Add(new SyncChallengeData()
                {
                    key = pair.Key,
                    value = pair.Value
                });
            }
            this.Level = level;
        }


        public SyncChallenges()
        { }
    }

    public class SyncChallengeData
    {
        [JsonName("key")]
        public int key;

        [JsonName("value")]
        public int value;
    }

    [DwdJsonMessage(false)]
    public class SyncChallengesSuccess : NetworkMessageEvent
    {
        public SyncChallengesSuccess()
        { }
    }
}
