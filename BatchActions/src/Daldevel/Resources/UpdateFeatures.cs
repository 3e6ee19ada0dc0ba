using Daldevel.Utils;

namespace Daldevel.Resources
{
    /// <summary>
    /// Whether the update check may use the network: element EnableNetworkFeatures of the
    /// settings file, true when missing.
    /// </summary>
    public static class UpdateFeatures
    {
        public static bool EnableNetworkFeatures { get; set; } = ApplicationOptions.Load<Settings>().EnableNetworkFeatures;

        public class Settings
        {
            public bool EnableNetworkFeatures { get; set; } = true;
        }
    }
}
