/*
 * Event types routed through OfflineChallenges.FireEvent. There SaveProgressEvent commits and
 * RevertProgressEvent discards each active challenge's turn progress, and a save also writes
 * prefs.
 */
namespace offlineChallenges.events
{
    #region focused events

    public class MatchEndedEvent : OfflineChallenges.Event { }

    public class SaveProgressEvent : OfflineChallenges.Event { }

    public class RevertProgressEvent : OfflineChallenges.Event { }

    public class CampaignGameFinishedEvent : OfflineChallenges.Event
    {
        public readonly bool youWon;
        public readonly string scenario;

        public CampaignGameFinishedEvent(bool youwon, string scenario)
        {
            youWon = youwon;
            this.scenario = scenario;
        }

        public override string ToString()
        {
            return string.Format("CampaignGameFinishedEvent({0},{1})", youWon, scenario);
        }
    }
    #endregion
}
