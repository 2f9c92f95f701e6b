namespace Keysight.XFramework.Common
{
    /// <summary>
    /// Represents a setting of a model, mutliple settings in a model are also settings 
    /// </summary>
    public interface ISetting
    {
        string Name { get; }
        bool IsChanged();
        IModel Model { get; }  
    }
}
