using System.Linq;
using System.Reflection;

namespace BB2Replayer.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The date of the build, which the project file stamps into the assembly metadata.
        /// </summary>
        public static string BuildDate
        {
            get { return typeof(Resources).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "BuildDate").Value; }
        }
    }
}
