using Keysight.XFramework.Common;


namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// The topmost model factory implementation interface.
    /// Implement this interface in a native plugin.
    /// </summary>
    public interface ITopmostModelFactory
    {
        /// <summary>
        /// Models made here must be released with DisposeModel by the same factory.
        /// </summary>
        T CreateModel<T>(IModel owner);
        void DisposeModel(object model);
    }   
}
