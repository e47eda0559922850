/*
 * Maps an application configuration section onto typed objects. The section holds an "options"
 * collection, and each element in it carries the settings that one tool's environment check reads.
 * Elements are keyed by their class name. Every attribute is marked required, so the configuration
 * system reports an error when one is absent instead of quietly supplying a default. Values live
 * in the base class's keyed storage, and the check code reads them through the EnvDetOptions
 * properties.
 */
using System.Configuration;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;

namespace SYNETOR.CBT.Core.EnvironmentDetection
{
    public class EnvDetConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("options")]
        public DetectionOptions EnvironmentDetectionOptions
        {
            get
            {
                // The 'as' cast yields null rather than throwing if the stored value is not a
                // DetectionOptions.
                return this["options"] as DetectionOptions;
            }
            set
            {
                this["options"] = value;
            }
        }

        public class DetectionOptions : ConfigurationElementCollection
        {
            /// <summary>
            /// The configuration system calls this to get an empty element, which it then fills
            /// from each entry of the collection.
            /// </summary>
            protected override ConfigurationElement CreateNewElement()
            {
                return new EnvDetOptions();
            }

            protected override object GetElementKey(ConfigurationElement element)
            {
                // Entries are identified and looked up by their ClassName attribute.
                return ((EnvDetOptions)element).ClassName;
            }
        }
    }

    public class EnvDetOptions : ConfigurationElement
    {
        /// <summary>
        /// Serves as the key of each entry in DetectionOptions.
        /// </summary>
        [ConfigurationProperty("ClassName", IsRequired = true)]
        public string ClassName
        {
            get
            {
                return (string)this["ClassName"];
            }
            set
            {
                this["ClassName"] = value;
            }
        }

        /// <summary>
        /// When false, DetectEnvironment skips the scoring check, and the check does not read the
        /// mark settings below.
        /// </summary>
        [ConfigurationProperty("markEnabled", IsRequired = true)]
        public bool MarkEnabled
        {
            get
            {
                return (bool)this["markEnabled"];
            }
            set
            {
                this["markEnabled"] = value;
            }
        }

        /// <summary>
        /// Relative to ClientPathDefine.EnvDetFilesPath and combined with it to form the answer
        /// path passed to Mark. An absolute value replaces the base folder, because Path.Combine
        /// drops earlier parts when a later part is rooted.
        /// </summary>
        [ConfigurationProperty("markResourceDirPath", IsRequired = true)]
        public string MarkResourceDirPath
        {
            get
            {
                return (string)this["markResourceDirPath"];
            }
            set
            {
                this["markResourceDirPath"] = value;
            }
        }

        /// <summary>
        /// Also relative to EnvDetFilesPath. The combined path goes to the mark-tool factory as the
        /// scoring standard.
        /// </summary>
        [ConfigurationProperty("markStandardDirPath", IsRequired = true)]
        public string MarkStandardDirPath
        {
            get
            {
                return (string)this["markStandardDirPath"];
            }
            set
            {
                this["markStandardDirPath"] = value;
            }
        }

        /// <summary>
        /// Stored as a plain int and kept private, so callers go through MarkFileOperationType. Any
        /// integer is accepted, including one that matches no named enum member.
        /// </summary>
        [ConfigurationProperty("markFileOperationType", IsRequired = true)]
        int MarkFileOperationTypeInt
        {
            get
            {
                return (int)this["markFileOperationType"];
            }
            set { this["markFileOperationType"] = value; }
        }

        /// <summary>
        /// Casts both ways between the stored int and the enum. For example, a configured value of
        /// 2 reads back as (FileOperationType)2.
        /// </summary>
        public FileOperationType MarkFileOperationType
        {
            get { return (FileOperationType) MarkFileOperationTypeInt; }
            set { MarkFileOperationTypeInt = (int) value; }
        }

        /// <summary>
        /// Compared with != against the returned score, so the match must be exact: a score of 99.5
        /// against 100 fails the check.
        /// </summary>
        [ConfigurationProperty("markFullScore", IsRequired = true)]
        public float MarkFullScore
        {
            get
            {
                return (float)this["markFullScore"];
            }
            set
            {
                this["markFullScore"] = value;
            }
        }

        /// <summary>
        /// When false, the compile check is skipped and the two compile settings below are not read
        /// by it.
        /// </summary>
        [ConfigurationProperty("compileEnabled", IsRequired = true)]
        public bool CompileEnabled
        {
            get
            {
                return (bool)this["compileEnabled"];
            }
            set
            {
                this["compileEnabled"] = value;
            }
        }

        [ConfigurationProperty("compileResourceDirPath", IsRequired = true)]
        public string CompileResourceDirPath
        {
            get
            {
                return (string)this["compileResourceDirPath"];
            }
            set
            {
                this["compileResourceDirPath"] = value;
            }
        }

        /// <summary>
        /// Joined after EnvDetFilesPath and CompileResourceDirPath to form the single file path
        /// passed to Compile.
        /// </summary>
        [ConfigurationProperty("compileResourceFileName", IsRequired = true)]
        public string CompileResourceFileName
        {
            get
            {
                return (string)this["compileResourceFileName"];
            }
            set
            {
                this["compileResourceFileName"] = value;
            }
        }
    }
}
