using System;
using System.Linq;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Describe the way of loading a function at runtime, useful for serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    public class FunctionLoader : Attribute
    {
        /// <summary>
        /// These defaults apply when the attribute is used without named arguments: the target is
        /// excluded, stripped and the rule applies to members.
        /// </summary>
        private bool exclude = true;

        /// <summary>
        /// The feature name is "default" when none is given. AllowMultiple lets one target carry
        /// several features.
        /// </summary>
        private string feature = "default";

        private bool applyToMembers = true;

        private bool strip = true;

        /// <summary>
        /// Should this type excluded from the serialization process. Default is true.
        /// </summary>
        public bool Exclude
        {
            get
            {
                return exclude;
            }

            set
            {
                exclude = value;
            }
        }

        /// <summary>
        /// Feature name of this serialization attribute.
        /// </summary>
        public string Feature
        {
            get
            {
                return feature;
            }

            set
            {
                feature = value;
            }
        }

        /// <summary>
        /// If set to true, computes the fixes also on the members.
        /// </summary>
        public bool ApplyToMembers
        {
            get
            {
                return applyToMembers;
            }

            set
            {
                applyToMembers = value;
            }
        }

        /// <summary>
        /// If true, the serializer data type will be stripped during obfuscation.
        /// </summary>
        public bool StripAfterObfuscation
        {
            get
            {
                return strip;
            }

            set
            {
                strip = value;
            }
        }
    }
}
