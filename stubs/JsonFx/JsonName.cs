// Stand-in for JsonFx.Json, which NuGet does not serve: the attribute that names a field in a
// message's JSON.
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonNameAttribute : Attribute
    {
        public JsonNameAttribute(string name)
        {
        }
    }
}
