// Stand-in for Unity's UnityEngine.Object, GameObject and MonoBehaviour: Unity is a whole engine
// and is not rebuilt here. Components are kept in a list of live objects so that they can be
// found, and AddComponent calls Awake as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> liveObjects = new List<Object>();

        public static T FindObjectOfType<T>() where T : Object
        {
            return liveObjects.OfType<T>().FirstOrDefault();
        }

        public static void Destroy(Object obj)
        {
            liveObjects.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Creates the component, makes it findable and calls its Awake, which may be private and
        /// declared on a base class.
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            liveObjects.Add(component);
            for (Type type = typeof(T); type != null; type = type.BaseType)
            {
                var awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (awake != null)
                {
                    awake.Invoke(component, null);
                    break;
                }
            }
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        /// <summary>
        /// Runs the routine through to its end at once; there are no frames to wait for here.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }
}
