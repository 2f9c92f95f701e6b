/*
 * Kinds of locator token: none, root or field.
 */
namespace Keysight.XFramework.Common
{
    public enum LocatorTokenFlags
    {
        None = 0,
        Root = 1,
        Field = 2
    }
}
