/*
 * Host instance kinds, each with a Description attribute that gives its text key.
 */
using System.ComponentModel;

namespace EasiCamera
{
    public enum InstanceType
    {
        [Description("default")]
        Default = 0,

        [Description("en5")]
        En5 = 1,

        [Description("en3C")]
        En3C = 2,

        [Description("en3")]
        En3 = 3
    }
}
