/*
 * Supplies Name and Icon for challenge definitions from constructor values and leaves scoring to
 * subclasses.
 */
using Canis.utils.localization;
using offlineChallenges;

namespace zen.src.challenges.definitions
{
    public abstract class BaseChallengeDefinition : ChallengeDefinition
    {
        protected string locKey;
        string icon;
        /// <summary>
        /// Built on each read by passing locKey and Required to L.LT.
        /// </summary>
        public override string Name { get { return L.LT(locKey, Required); } }
        public override string Icon { get { return icon; } }
      
        public BaseChallengeDefinition(int id, string locKey, string icon, int amount) : base(id, amount)
        {
            this.locKey = locKey;
            this.icon = icon;
        }       
    }
}
