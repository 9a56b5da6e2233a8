// Stand-in for Unity's UnityEngine.Events: Unity is not rebuilt here. A UnityEvent calls its
// listeners in the order they were added.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction listeners;

        public void AddListener(UnityAction call)
        {
            listeners += call;
        }

        public void Invoke()
        {
            if (listeners != null)
            {
                listeners();
            }
        }
    }
}
