// Stand-in for .NET MAUI's FilePicker (Microsoft.Maui.Essentials): the served package throws
// NotImplementedInReferenceAssemblyException outside a MAUI app on a device. This one shows the
// desktop's own file dialog, `zenity --file-selection`, with the picker's title and the WinUI file
// types as its filter, and returns the chosen file, or null when the dialog is cancelled.
using System.Diagnostics;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform MacCatalyst { get; } = new("MacCatalyst");
        public static DevicePlatform WinUI { get; } = new("WinUI");
    }
}

namespace Microsoft.Maui.Storage
{
    public class FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
    {
        public IEnumerable<string> Value => fileTypes.TryGetValue(DevicePlatform.WinUI, out var types) ? types : Enumerable.Empty<string>();
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult(string fullPath)
    {
        public string FullPath { get; } = fullPath;
    }

    public class FilePicker
    {
        public static FilePicker Default { get; } = new();

        public async Task<FileResult> PickAsync(PickOptions options = null)
        {
            var dialog = new ProcessStartInfo("zenity") { RedirectStandardOutput = true };
            dialog.ArgumentList.Add("--file-selection");
            if (options?.PickerTitle != null)
            {
                dialog.ArgumentList.Add("--title=" + options.PickerTitle);
            }
            var types = options?.FileTypes?.Value.Select(t => "*" + t).ToList() ?? new List<string>();
            if (types.Count > 0)
            {
                dialog.ArgumentList.Add("--file-filter=" + string.Join(" ", types));
            }
            using var process = Process.Start(dialog);
            var path = (await process.StandardOutput.ReadToEndAsync()).Trim();
            await process.WaitForExitAsync();
            return process.ExitCode == 0 && path.Length > 0 ? new FileResult(path) : null;
        }
    }
}
