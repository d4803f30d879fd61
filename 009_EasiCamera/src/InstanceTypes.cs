/*
 * Maps between InstanceType values, their Description strings and concrete InstanceItem objects.
 * GetDescription reads the value's DescriptionAttribute, and GetInstanceType matches text against
 * those descriptions. CreateInstanceItem uses reflection to find a class in this assembly tagged
 * with InstanceTypeAttribute for the requested type and constructs it. Each InstanceItem subclass
 * below carries that attribute and sets its own Type and display Name.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;

namespace EasiCamera
{
    public static class InstanceTypes
    {
        public const string DefualtDescription = "default";
        public const string EasiNote5Description = "en5";
        public const string EasiNote3CDescription = "en3C";
        public const string EasiNote3Description = "en3";

        /// <summary>
        /// ToString
        /// </summary>
        public static string GetDescription(this InstanceType type)
        {
            // Returns null when the value has no DescriptionAttribute.
            var dscrip = Helpers.EnumUtil.GetAttribute<DescriptionAttribute>(type);
            if (dscrip != null) return dscrip.Description;
            return null;
        }

        /// <summary>
        /// Compares the lower-cased input with each value's lower-cased description; null, empty or
        /// unmatched input yields Default.
        /// </summary>
        public static InstanceType GetInstanceType(string description)
        {
            // Default is returned unless a description matches. For example, if a value is
            // described as "en3C", the input "EN3c" matches because both sides become "en3c".
            var type = InstanceType.Default;
            if (!string.IsNullOrEmpty(description))
            {
                foreach (InstanceType item in Helpers.EnumUtil.GetValues<InstanceType>())
                {
                    string itemDescri = item.GetDescription().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (description.ToLower(System.Globalization.CultureInfo.InvariantCulture) == itemDescri)
                    {
                        type = item;
                        break;
                    }
                }
            }

            return type;
        }
        /// <summary>
        /// Create InstanceItem instance
        /// </summary>
        public static InstanceItem CreateInstanceItem(InstanceType instanceType)
        {
            // Scans every type in this assembly. The first class whose InstanceTypeAttribute
            // matches and that has a public parameterless constructor is created; if none
            // qualifies, the result is null.
            var insAssembly = Assembly.GetExecutingAssembly();
            var insTypes = insAssembly.GetTypes();
            foreach (var insType in insTypes)
            {
                if (Helpers.AttributeUtil<InstanceTypeAttribute>.IsDefined(insType, false))
                {
                    var insTyAttri = Helpers.AttributeUtil<InstanceTypeAttribute>.GetFirstCustomAttribute(insType, false);
                    if (insTyAttri != null && insTyAttri.Type == instanceType)
                    {
                        var constroctor = insType.GetConstructor(System.Type.EmptyTypes);
                        if (constroctor != null)
                        {
                            return (InstanceItem)constroctor.Invoke(null);
                        }


                    }
                }
            }

            return null;
        }

    }
     /// <summary>
     /// Marks a class as the InstanceItem implementation for one InstanceType, which
     /// CreateInstanceItem looks up.
     /// </summary>
     [AttributeUsage(AttributeTargets.Class)]
     class InstanceTypeAttribute : System.Attribute
    {
        public InstanceType Type { get; set; }
    }

    /// <summary>
    /// Type and Name are set only by subclasses, in their constructors.
    /// </summary>
    public abstract class InstanceItem {
        public InstanceType Type { get; protected set; }
        public string Name { get; protected set; }
    }
    
    [InstanceTypeAttribute(Type = InstanceType.Default)]
    public class DefaultInstance : InstanceItem {
        public DefaultInstance() {
            Type = InstanceType.Default;
            Name = "EasiCamera";
        }
    }
    [InstanceTypeAttribute(Type = InstanceType.En5)]
    public class EasiNote5Instance : InstanceItem
    {
        public EasiNote5Instance()
        {
            Type = InstanceType.En5;
            Name = "EasiNote 5";
        }
    }
    [InstanceTypeAttribute(Type = InstanceType.En3C)]
    public class EasiNote3CInstance : InstanceItem
    {
        public EasiNote3CInstance()
        {
            Type = InstanceType.En3C;
            // This name and the next one come from localized resources; the two names above are
            // fixed strings.
            Name = Sytazo.Windows.Localization.Lang.Get("Lang.InstanceName.EasiNote3C");
        }
    }
    [InstanceTypeAttribute(Type = InstanceType.En3)]
    public class EasiNote3Instance : InstanceItem
    {
        public EasiNote3Instance()
        {
            Type = InstanceType.En3;
            Name = Sytazo.Windows.Localization.Lang.Get("Lang.InstanceName.EasiNote3");
        }
    }
}
