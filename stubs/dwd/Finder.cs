// Stand-in for the maker's dwd.core library, which is not served: finding the live component of a
// type, and telling whether a collection is empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dwd.core
{
    public static class Finder
    {
        public static T FindOrThrow<T>() where T : UnityEngine.Object
        {
            var found = UnityEngine.Object.FindObjectOfType<T>();
            if (found == null)
            {
                throw new InvalidOperationException("No live " + typeof(T).Name + " found");
            }
            return found;
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return collection.Count == 0;
        }
    }
}
