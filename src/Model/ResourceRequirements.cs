using System.Collections.Generic;

namespace Keysight.XFramework.Model
{
    /// <summary>
    /// <see cref="TopmostModel"/> hardware requirements, i.e. vector signal generation,
    /// AWG configuration, etc.  
    /// </summary>
    /// <remarks>
    /// The <see cref="TopmostModel"/> class places the locator context default for this object
    /// at <c>Resources/Requirements</c>. Concrete <see cref="TopmostModel"/> classes can use 
    /// these locators or store their own <see cref="ResourceRequirements"/> objects anywhere
    /// desired.
    /// </remarks>
    public class ResourceRequirements : List<ResourceRequirement>
    {
    }
}
