/*
 * Declares attribute types that only mark code elements and carry no behaviour of their own.
 * AttributeUsage on each one limits where it may be applied and whether it may repeat. Most of
 * them are empty, so being present is their whole meaning. The few with constructors keep their
 * arguments in properties that can be set only inside the attribute.
 */
namespace EasiCamera.Annotations
{
    /// <summary>
    /// Allowed on classes only and holds no data.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class XamlItemsControlAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Allowed on properties only and holds no data.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class XamlItemBindingOfItemsControlAttribute : System.Attribute
    {
    }

    /// <summary>
    /// AllowMultiple lets one class carry several of these, and each one pairs a tag name with a
    /// type.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspChildControlTypeAttribute : System.Attribute
    {
        /// <summary>
        /// Both arguments are stored as given, with no null or empty check.
        /// </summary>
        public AspChildControlTypeAttribute(string tagName, System.Type controlType)
        {
            this.TagName = tagName;
            this.ControlType = controlType;
        }

        public string TagName { get; private set; }

        public System.Type ControlType { get; private set; }
    }

    /// <summary>
    /// May be placed on a method or a property.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public sealed class AspDataFieldAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Takes the same targets as AspDataFieldAttribute and is just as empty.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public sealed class AspDataFieldsAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class AspMethodPropertyAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Repeatable on a class, with one attribute name per instance.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspRequiredAttributeAttribute : System.Attribute
    {
        /// <summary>
        /// NotNull on the parameter is only a marker, so a null argument is still stored.
        /// </summary>
        public AspRequiredAttributeAttribute([NotNull] string attribute)
        {
            this.Attribute = attribute;
        }

        public string Attribute { get; private set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class AspTypePropertyAttribute : System.Attribute
    {
        /// <summary>
        /// Records one flag, readable afterwards through CreateConstructorReferences.
        /// </summary>
        public AspTypePropertyAttribute(bool createConstructorReferences)
        {
            this.CreateConstructorReferences = createConstructorReferences;
        }

        public bool CreateConstructorReferences { get; private set; }
    }

    /// <summary>
    /// Applied at assembly level, once per namespace name, because AllowMultiple is set.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : System.Attribute
    {
        public RazorImportNamespaceAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Assembly-level and repeatable; each instance records a type given as a string and a field
    /// name.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorInjectionAttribute : System.Attribute
    {
        public RazorInjectionAttribute(string type, string fieldName)
        {
            this.Type = type;
            this.FieldName = fieldName;
        }

        public string Type { get; private set; }

        public string FieldName { get; private set; }
    }

    /// <summary>
    /// Allowed on methods only.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : System.Attribute
    {
    }

    /// <summary>
    /// The only attribute here that targets parameters.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : System.Attribute
    {
    }

    /// <summary>
    /// AttributeTargets.All lets it go on any element.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class NoReorderAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Marks a value that is never null; a hint only, nothing checks it.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class NotNullAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Marks a value that may be null; a hint only.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class CanBeNullAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : System.Attribute
    {
    }
}
