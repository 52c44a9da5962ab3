/*
 * Looks for ETABS installations under the ProgramFiles folder and turns each one it finds into a
 * version name and an executable path for the page to offer.
 */
namespace BrisaRex.ETABS.MAUI.Services;

public class EtabsInstallation
{
    public string Version { get; set; } = string.Empty;
    public string ExecutablePath { get; set; } = string.Empty;
}

public class EtabsConfigService
{
    /// <summary>
    /// The ETABS versions installed in the default location, &lt;ProgramFiles&gt;\Computers and Structures\ETABS*\ETABS.exe, newest first.
    /// </summary>
    public List<EtabsInstallation> FindInstallations()
    {
        // If ProgramFiles is not set, Path.Combine gets an empty first part and the folder becomes
        // the relative "Computers and Structures", looked up from the current directory.
        var folder = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") ?? string.Empty, "Computers and Structures");
        if (!Directory.Exists(folder))
        {
            return new List<EtabsInstallation>();
        }
        // Folders without an ETABS.exe are dropped. The rest sort by the number after "ETABS", so
        // "ETABS 22" (22) comes before "ETABS 21" (21), and a suffix that does not parse counts as
        // 0.
        return Directory.GetDirectories(folder, "ETABS*")
            .Where(d => File.Exists(Path.Combine(d, "ETABS.exe")))
            .OrderByDescending(d => double.TryParse(Path.GetFileName(d).Substring("ETABS".Length), out var version) ? version : 0)
            .Select(d => new EtabsInstallation { Version = Path.GetFileName(d), ExecutablePath = Path.Combine(d, "ETABS.exe") })
            .ToList();
    }
}
