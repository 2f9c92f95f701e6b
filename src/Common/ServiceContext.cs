namespace Keysight.XFramework.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Keysight.XFramework.Model.Infrastructure;


/// <summary>
/// The service context is a lightweight container for services.  Service contexts
/// are arranged in a hierarchy, which allows lookup of services in the current context or (optionally)
/// any ancestor contexts.
/// </summary>
/// <devdoc>
/// A service context stores a dictionary with services as the value.  The key is the Type of the service.
/// The application root context contains services that are singletons (ie. available to all components)
/// The window root context contains services that should be available to all components in the 
/// window.  Each instance can create child context to provide services that are only available throughout that instance.
/// 
/// The service context increments a static variable keeping track of the number of context created
/// for debugging purposes.
/// </devdoc>
public class ServiceContext : IUiServiceProvider, IDisposable {

    private ServiceContext() {
        m_services = new Dictionary<Type, object>();
        // Increased without synchronisation, so contexts made on several threads at once can share
        // an instance number.
        m_instance = _instanceCount++;
        m_id = "root";
    }

    public ServiceContext(ServiceContext parentContext, string id) {
        m_parent = parentContext;
        m_services = new Dictionary<Type, object>();
        m_instance = _instanceCount++;
        m_id = id;
    }

    /// <summary>
    /// Creates the root context.
    /// </summary>
    public static ServiceContext CreateRootContext() {
        var context = new ServiceContext();
        // Every root context is made with a PluginManager service that receives the context
        // itself.
        context.Add(new PluginManager(context));
        return context;
    }

    public ServiceContext RootContext {
        get {
            if (m_parent != null) {
                return m_parent.RootContext;
            }
            return this;
        }
    }


    public void Add(object obj) {
        // Registers under the runtime type, so Get of a base class or interface will not find it;
        // use Add<T> for that.
        Add(obj.GetType(), obj);
    }

    public void Add<T>(T instance) {
        Add(typeof(T), instance);
    }

    /// <summary>
    /// Stores one instance under two types; Remove and Dispose use this so the shared object is
    /// disposed only once.
    /// </summary>
    public void Add<T, U>(T instance) {
        Add(typeof(T), instance);
        Add(typeof(U), instance);
    }

    private void Add(Type type, Object instance) {
        if (instance == null) {
            throw new ArgumentNullException(nameof(instance), "Service cannot be null.");
        }

        // Checks only this context, so a child can register a type its ancestors already have and
        // hide theirs.
        if (Get(type, false) != null) {
            throw new Exception(string.Format("A service of type {0} is already present in the service context. Consider creating a child context.", type.FullName));
        }
        m_services.Add(type, instance);
    }

    public object Get(Type type, bool checkAncestors) {
        object instance = null;

        // The hook is asked first and overrides local and inherited registrations whenever it
        // returns non-null.
        if (m_callbackHook != null) {
            instance = m_callbackHook(type);
        }

        if (instance != null) {
            return instance;
        }

        if (m_services.TryGetValue(type, out instance)) {
            return instance;
        }

        if (checkAncestors && m_parent != null) {
            // Consider the IUiServiceProvider optional, so will return null if the service is not available.
            return m_parent.Get(type);
        }

        return null;
    }

    public object Get(Type serviceType) {
        return Get(serviceType, true);
    }


    public T Get<T>() {
        return (T)Get(typeof(T), true);
    }

    /// <summary>
    /// Removes a service from the current context.
    /// </summary>
    public void Remove<T>() {
        object instance;
        if (m_services.TryGetValue(typeof(T), out instance)) {
            m_services.Remove(typeof(T));
            // Disposed only when no other registration in this context still refers to the same
            // instance.
            if (!m_services.Values.Contains(instance) && instance is IDisposable) {
                ((IDisposable)instance).Dispose();
            }
        }
    }

    public Func<Type, object> CallbackHook {
        get {
            return m_callbackHook;
        }
        set {
            if (m_callbackHook != null) {
                throw new InvalidOperationException("Can only set hook once.");
            }
            m_callbackHook = value;
        }
    }

    /// <summary>
    /// Each distinct instance is disposed once, even if it was stored under several types; parent
    /// and child contexts are not touched.
    /// </summary>
    void IDisposable.Dispose() {
        var distinctDisposable = m_services.Values.Distinct().Where(x => x is IDisposable).ToList();
        distinctDisposable.ForEach(x => ((IDisposable)x).Dispose());
        m_services.Clear();
    }

    private void Dump() {
    }

    public override string ToString() {
        return ToString("D");
    }

    public string ToString(string format) {
        StringBuilder builder = new StringBuilder();
        // Builds the whole path from the root; only this context's services are listed, as the
        // parent is written with plain ToString.
        builder.AppendLine((m_parent != null ? m_parent.ToString() : string.Empty) + "/" + m_id);
        if (format == "D") {
            foreach (var item in m_services) {
                builder.AppendLine("   " + item.Key.FullName + " --> " + item.Value);
            }
        }
        return builder.ToString();
    }

    public bool ContainsLocalService(Type type) {
        return m_services.ContainsKey(type);
    }

    public bool ContainsLocalService<T>() {
        return ContainsLocalService(typeof(T));
    }

    private ServiceContext m_parent;
    private String m_id;
    private Func<Type, object> m_callbackHook;
    private Dictionary<Type, object> m_services;
    private static int _instanceCount;
    private int m_instance;
}
