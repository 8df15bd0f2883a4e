/*
 * Keeps one service object per type in a static dictionary that the whole process shares, and
 * locks that dictionary for every read and write.
 */
using System;
using System.Collections.Generic;

namespace Structure.Repositories
{
    /// <summary>
    /// Hands out the registered service of a type; the last one registered wins.
    /// </summary>
    public static class Locator
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (Services)
            {
                // Assignment replaces any earlier service. The key is the generic argument, not
                // the runtime type, so Register<object>(x) is found only by Resolve<object>().
                Services[typeof(T)] = service;
            }
        }

        public static T Resolve<T>()
        {
            lock (Services)
            {
                object service;
                if (!Services.TryGetValue(typeof(T), out service))
                {
                    throw new InvalidOperationException("No " + typeof(T).Name + " is registered.");
                }
                return (T)service;
            }
        }
    }
}
