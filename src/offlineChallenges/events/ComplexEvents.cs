/*
 * Match-scoped conditions that watch the event stream and fire themselves when a match ends with
 * the condition met. Their serialized field is the state OfflineChallenges saves per match.
 */
using dwd.core; 

namespace offlineChallenges.events
{ 
    public class NEventsInOneGameEvent<T> : OfflineChallenges.ComplexEvent where T : OfflineChallenges.Event
    {
        [UnityEngine.SerializeField]
        private int numberLeft;
        public NEventsInOneGameEvent(int id, int number) : base(id)
        {
            numberLeft = number;
        }

        public override void Process(OfflineChallenges.Event evt)
        {
            if(evt is T)
            {
                numberLeft--;
            }
            // Example with number 2: two T events and then a MatchEndedEvent fire this event. A
            // third T only pushes numberLeft below zero.
            if(numberLeft <= 0 && evt is MatchEndedEvent)
            {
                Fire();
            }
        }
    }

    public class MatchEndedWithoutEvent<T> : OfflineChallenges.ComplexEvent where T : OfflineChallenges.Event
    {
        [UnityEngine.SerializeField]
        private bool failed;
        public MatchEndedWithoutEvent(int id) : base(id)
        {

        }

        public override void Process(OfflineChallenges.Event evt)
        {
            if(evt is T)
            {
                // The flag latches, so a single T before the match ends blocks firing.
                failed = true;
            }
            if(!failed && evt is MatchEndedEvent)
            {
                Fire();
            }
        }
    }
}
