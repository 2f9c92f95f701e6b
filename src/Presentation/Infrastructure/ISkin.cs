using System;

namespace Keysight.XFramework.Presentation.Infrastructure
{
    /// <summary>
    /// Skin interface defines the contract for being a skin that modifies certain resources.
    /// </summary>
    public interface ISkin
    {
        string Name { get; }
        Type Category { get; }

        object Target { get; }
        /// <summary>
        /// Merge adds the skin's resources to Target and Unmerge removes them, so calls should be
        /// paired.
        /// </summary>
        void Merge();
        void Unmerge();
        /// <summary>
        /// Rescales skin dimensions for the given DPI and system scaling.
        /// </summary>
        void ApplyDimensionScaling(double dpi, double scaling);
    }
}
