/*
 * Looks for SAP2000 installations under the ProgramFiles folder and turns each one it finds into a
 * version name and an executable path for the page to offer, using this namespace's own
 * EtabsInstallation type.
 */
namespace BrisaRex.SAP2000.MAUI.Services;

public class EtabsInstallation
{
    public string Version { get; set; } = string.Empty;
    public string ExecutablePath { get; set; } = string.Empty;
}

public class SAP2000ConfigService
{
    /// <summary>
    /// The SAP2000 versions installed in the default location, &lt;ProgramFiles&gt;\Computers and Structures\SAP2000*\SAP2000.exe, newest first.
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
        // Folders without a SAP2000.exe are dropped. The rest sort by the number after "SAP2000",
        // so "SAP2000 26" (26) comes before "SAP2000 25", and a suffix that does not parse counts
        // as 0.
        return Directory.GetDirectories(folder, "SAP2000*")
            .Where(d => File.Exists(Path.Combine(d, "SAP2000.exe")))
            .OrderByDescending(d => double.TryParse(Path.GetFileName(d).Substring("SAP2000".Length), out var version) ? version : 0)
            .Select(d => new EtabsInstallation { Version = Path.GetFileName(d), ExecutablePath = Path.Combine(d, "SAP2000.exe") })
            .ToList();
    }
}
