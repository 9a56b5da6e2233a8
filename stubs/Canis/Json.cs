// Stand-in for the maker's Canis.json, which is not served: the attribute that marks a network
// message, and the base class of network message events.
using System;

namespace Canis.json
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DwdJsonMessageAttribute : Attribute
    {
        public DwdJsonMessageAttribute(bool value)
        {
        }
    }
}

namespace Canis.json.events
{
    public abstract class NetworkMessageEvent
    {
    }
}
