/*
 * Fixed key names used to label values in log entries, such as version, orientation, architecture
 * and memory figures.
 */
namespace MyLibrary.Infrastructure
{
    public static class CommonLogStrings
    {
        public const string CurrentVersion = "CurrentVersion";
        public const string LogLevel = "LogLevel";
        /// <summary>
        /// Unlike the other entries, this is a value: the user ID used when none is known.
        /// </summary>
        public const string DefaultUserID = "Anonymous";
        public const string CurrentOrientation = "CurrentOrientation";
        public const string Architecture = "Architecture";
        public const string DeviceManufacturer = "DeviceManufacturer";
        public const string TotalPhysicalMemory = "TotalPhysicalMemory";
        public const string AvailablePhysicalMemory = "AvailablePhysicalMemory";
    }
}
