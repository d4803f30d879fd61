using System;

namespace EasiCamera.Annotations
{
    /// <summary>
    /// Specify what is considered to be used implicitly when marked
    /// with <see cref="EasiCamera.Annotations.MeansImplicitUseAttribute"/> or <see cref="EasiCamera.Annotations.UsedImplicitlyAttribute"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseTarget
    {
        /// <summary>
        /// Entity marked with attribute is considered used.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Entity marked with attribute is considered used.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members
    }
}
