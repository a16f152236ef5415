/*
 * Holds a version string, a mandatory flag and a download URL.
 */
namespace FortressDesktop.Models
{
    public class Version
    {
        public string version { get; set; }
        public bool mandatory { get; set; }
        public string urlDownload { get; set; }
    }
}
