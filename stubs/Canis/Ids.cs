// Stand-in for the maker's Canis.utils.ids, which is not served: IDs made from a string, equal
// when their strings are equal, giving the string back from ToString.
namespace Canis.utils.ids
{
    public abstract class StringID
    {
        readonly string id;

        protected StringID(string id)
        {
            this.id = id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StringID;
            return other != null && other.GetType() == GetType() && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }

        public override string ToString()
        {
            return id;
        }
    }

    public class GameID : StringID
    {
        public GameID(string id) : base(id)
        {
        }
    }

    public class AccountID : StringID
    {
        public AccountID(string id) : base(id)
        {
        }
    }
}
