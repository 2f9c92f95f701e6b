/*
 * Checks ServiceContext lookup, registration and removal. A child context falls back to its
 * parent, and a service registered under two types stays alive until its last registration goes.
 * Duplicates and null are refused, and a callback hook answers lookups before the registered
 * services.
 */
using System;
using Keysight.XFramework.Common;
using Keysight.XFramework.Model.Infrastructure;
using Xunit;

namespace Keysight.XFramework.Tests
{
    public class ServiceContextTests
    {
        private class Service : IDisposable
        {
            public int Disposed;
            public void Dispose() { Disposed++; }
        }

        [Fact]
        public void ChildFindsParentServiceUnlessItHasItsOwn()
        {
            var root = ServiceContext.CreateRootContext();
            var child = new ServiceContext(root, "child");
            var service = new Service();
            root.Add(service);

            Assert.Same(service, child.Get<Service>());
            // With false, the non-generic Get is expected to search only the child itself, so it
            // misses the parent's service.
            Assert.Null(child.Get(typeof(Service), false));
            Assert.Same(root, child.RootContext);

            var own = new Service();
            child.Add(own);
            // The child's own registration hides the parent's, but only for lookups through the
            // child.
            Assert.Same(own, child.Get<Service>());
            Assert.Same(service, root.Get<Service>());
        }

        [Fact]
        public void RemoveDisposesOnlyTheLastRegistration()
        {
            var context = new ServiceContext(null, "c");
            var service = new Service();
            // Registers one instance under both Service and IDisposable.
            context.Add<Service, IDisposable>(service);

            context.Remove<Service>();
            // Removing one of the two registrations leaves the object undisposed, and removing the
            // last one disposes it once.
            Assert.Equal(0, service.Disposed);
            Assert.False(context.ContainsLocalService<Service>());

            context.Remove<IDisposable>();
            Assert.Equal(1, service.Disposed);
            Assert.Null(context.Get<IDisposable>());
        }

        [Fact]
        public void RefusesDuplicatesAndNull()
        {
            var context = new ServiceContext(null, "c");
            context.Add(new Service());
            // A second instance of the same type throws a plain Exception, since Assert.Throws
            // checks the exact type.
            Assert.Throws<Exception>(() => context.Add(new Service()));
            Assert.Throws<ArgumentNullException>(() => context.Add<Service>(null));
        }

        [Fact]
        public void CallbackHookAnswersFirstAndIsSetOnce()
        {
            var context = new ServiceContext(null, "c");
            var registered = new Service();
            var hooked = new Service();
            context.Add(registered);
            context.CallbackHook = type => type == typeof(Service) ? hooked : null;

            // The hook is asked first, and its non-null answer wins over the registered Service.
            // For string it returns null, so Get finds nothing.
            Assert.Same(hooked, context.Get<Service>());
            Assert.Null(context.Get<string>());
            // The hook can be set only once, and a second assignment throws.
            Assert.Throws<InvalidOperationException>(() => context.CallbackHook = type => null);
        }

        [Fact]
        public void RootContextHoldsPluginManager()
        {
            // A new root context comes with a PluginManager already registered.
            Assert.NotNull(ServiceContext.CreateRootContext().Get<PluginManager>());
        }
    }
}
