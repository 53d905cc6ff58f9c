/*
 * Result of an update check; NewestVersion starts as an empty string rather than null.
 */
namespace EntityServices.Models
{
    public class CustomUpdateCheckInfo
    {
        public string NewestVersion { get; set; } = string.Empty;

        public bool IsUpdateAvailable { get; set; }
    }
}
