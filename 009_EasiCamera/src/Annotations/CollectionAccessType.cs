using System;

namespace EasiCamera.Annotations
{
    /// <summary>
    /// Collection access type
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Method does not use or modify content of the collection
        /// </summary>
        None,

        /// <summary>
        /// Method only reads content of the collection but does not modify it
        /// </summary>
        Read,

        /// <summary>
        /// Method can change content of the collection but does not add new elements
        /// </summary>
        ModifyExistingContent,

        /// <summary>
        /// Method can add new elements to the collection
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}
