namespace EasiCamera.Annotations 
{
    /// <summary>
    /// Assertion condition type
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// When condition is true, mark annotation target as assertion be true
        /// </summary>
        IS_TRUE,

        /// <summary>
        /// When condition is false, mark annotation target as assertion be true
        /// </summary>
        IS_FALSE,

        /// <summary>
        /// Annotation target is assertion be true when condition value is null
        /// </summary>
        IS_NULL,

        /// <summary>
        /// Annotation target is assertion be true when condition value is not null
        /// </summary>
        IS_NOT_NULL
    }
}
