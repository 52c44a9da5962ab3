/*
 * Bundles an app name and version with a data payload held as a string.
 */
namespace BrisaRex.CSI
{
    public class ViewerAppData
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string Data { get; set; }
    }

}
