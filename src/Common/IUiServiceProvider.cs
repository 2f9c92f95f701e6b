/*
 * Service lookup by generic type argument or by Type object.
 */
using System;

namespace Keysight.XFramework.Common
{
    public interface IUiServiceProvider
    {
        T Get<T>();
        object Get(Type serviceType);
    }
}
