/*
 * Global registry mapping a type to one instance, used by components to find each other's
 * services.
 */
using System;
using System.Collections.Generic;

public static class ServiceLocator
{
    static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

    public static void Register<T>(object serviceInstance)
    {
        // Keys by the given T, so an instance can be found under a base type or interface; a later
        // registration for the same key replaces the earlier one.
        Services[typeof(T)] = serviceInstance;
    }

    public static void Register(object instance)
    {
        // Keys by the runtime type, so Resolve must ask for that exact class.
        Services[instance.GetType()] = instance;
    }

    public static T Resolve<T>()
    {
        // Missing types give default(T), which is null for classes.
        if (Services.ContainsKey(typeof(T)))
            return (T) Services[typeof(T)];
        else
            return default(T);
    }

    public static bool Contains(Type type)
    {
        return Services.ContainsKey(type);
    }

    public static void Reset()
    {
        Services.Clear();
    }
}
