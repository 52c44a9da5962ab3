/*
 * These tests render the ETABS and SAP2000 Home pages with bUnit and drive them as a user would:
 * by browsing for files, pressing buttons, unticking options and waiting for the markup to change.
 * The desktop's zenity script answers each dialog with the path a test wrote into zenity.pick, and
 * its explorer.exe script records the folder it is asked to open in explorer.exe.opened.
 * Installations are empty files created under the desktop folder, so the config services find
 * exactly what each test has installed.
 */
using Bunit;
using BrisaRex.ETABS.MAUI.Services;
using BrisaRex.SAP2000.MAUI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using EtabsHome = BrisaRex.ETABS.MAUI.Components.Pages.Home;
using SAP2000Home = BrisaRex.SAP2000.MAUI.Components.Pages.Home;

namespace BrisaRex.Tests;

/// <summary>
/// Parallel runs are off because every test class changes PATH and ProgramFiles for the whole
/// process, and tests running together would overwrite each other's settings.
/// </summary>
[CollectionDefinition("Desktop", DisableParallelization = true)]
public class DesktopCollection
{
}

/// <summary>
/// The pages run as the apps join them. A desktop folder of the test's own stands on PATH and as ProgramFiles:
/// it holds the programs the pages start (the file dialog zenity, explorer.exe) and the installed CSI programs.
/// </summary>
[Collection("Desktop")]
public abstract class PageTests : BunitContext
{
    /// <summary>
    /// PATH is read once, when the class first loads, so each test puts its own desktop folder in
    /// front of the original path rather than in front of an earlier test's folder.
    /// </summary>
    private static readonly string SystemPath = Environment.GetEnvironmentVariable("PATH");
    /// <summary>
    /// This is the longest time a test waits for the markup or for a file written by a script.
    /// </summary>
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Each test gets its own instance and therefore its own folder, so picks, installations and
    /// recorded folders never carry over from one test to another.
    /// </summary>
    protected readonly string Desktop = Directory.CreateTempSubdirectory("desktop").FullName;

    protected PageTests()
    {
        // $0 is the script's own path, so the answer is read from zenity.pick beside it. Without
        // that file the script exits with 1, which the file picker turns into null, as for a
        // cancelled dialog.
        Script("zenity", "cat \"$0.pick\" 2>/dev/null || exit 1");
        // The script writes its first argument, the folder it was asked to open, into
        // explorer.exe.opened beside itself.
        Script("explorer.exe", "echo \"$1\" > \"$0.opened\"");
        Environment.SetEnvironmentVariable("PATH", Desktop + Path.PathSeparator + SystemPath);
        Environment.SetEnvironmentVariable("ProgramFiles", Desktop);
    }

    private void Script(string name, string body)
    {
        var path = Path.Combine(Desktop, name);
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        // Process.Start needs the execute bit to run the script. SetUnixFileMode throws on
        // Windows, so these tests need a Unix host.
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    protected string Install(string folder, string program)
    {
        // ProgramFiles points at the desktop folder, so an installation created here is where the
        // config services look for one.
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Desktop, "Computers and Structures", folder)).FullName, program);
        File.WriteAllText(path, "");
        return path;
    }

    /// <summary>
    /// Picks a file through the page's Browse button number <paramref name="browse"/>, as the file dialog answers.
    /// </summary>
    protected async Task Browse<T>(IRenderedComponent<T> page, int browse, string file, string shownIn) where T : IComponent
    {
        // The answer has to be in place before the click, because the button runs the zenity
        // script at once.
        File.WriteAllText(Path.Combine(Desktop, "zenity.pick"), file);
        await page.FindAll("button.btn-browse")[browse].ClickAsync(new MouseEventArgs());
        // When shownIn is "input", the value of the model field is read; any other value is a CSS
        // selector whose text must show the file, such as span.field-hint for the executable.
        page.WaitForAssertion(() => Assert.Equal(file, shownIn == "input" ? page.Find("input.field-input").GetAttribute("value") : page.Find(shownIn).TextContent), Wait);
    }

    protected static async Task Press<T>(IRenderedComponent<T> page, string button, string until = null) where T : IComponent
    {
        // Single throws unless exactly one button has this text, so a missing or duplicated button
        // fails the test here.
        await page.FindAll("button").Single(b => b.TextContent.Trim() == button).ClickAsync(new MouseEventArgs());
        if (until != null)
        {
            // The page finishes its work in the background, so the test waits up to Wait for the
            // given text to appear.
            page.WaitForAssertion(() => Assert.Contains(until, page.Markup), Wait);
        }
    }

    protected static async Task Untick<T>(IRenderedComponent<T> page, string option) where T : IComponent
    {
        // The checkbox is found inside the label whose text is the option's name, and it is set to
        // false.
        await page.FindAll("label").Single(l => l.TextContent.Trim() == option).QuerySelector("input").ChangeAsync(new ChangeEventArgs { Value = false });
    }
}

public class EtabsPageTests : PageTests
{
    public EtabsPageTests()
    {
        // The config service is registered as the app's Program registers it, so the page can be
        // rendered.
        Services.AddSingleton<EtabsConfigService>();
    }

    private async Task<IRenderedComponent<EtabsHome>> OpenWith(string model)
    {
        // ETABS 22 is installed before rendering so that the page finds it, which leaves only the
        // model to be picked.
        Install("ETABS 22", "ETABS.exe");
        var page = Render<EtabsHome>();
        await Browse(page, 0, model, "input");
        return page;
    }

    [Fact]
    public void The_page_offers_the_installations_found()
    {
        // Each render follows a different number of installations, so the three pages see zero,
        // one and two of them.
        var none = Render<EtabsHome>();
        var v21 = Install("ETABS 21", "ETABS.exe");
        var one = Render<EtabsHome>();
        var v22 = Install("ETABS 22", "ETABS.exe");
        var several = Render<EtabsHome>();

        Assert.Contains("ETABS Configuration", none.Markup);
        Assert.Contains("ETABS not found in default location.", none.Find(".status-row").TextContent);
        // With one installation, its path fills the second input field and the button offers
        // Change.
        Assert.Equal(v21, one.FindAll("input.field-input")[1].GetAttribute("value"));
        Assert.Equal("Change", one.Find("button.btn-secondary").TextContent);
        // Two installations are offered newest first, and the hint shows the path of the first
        // one.
        Assert.Equal(new[] { "ETABS 22", "ETABS 21" }, several.FindAll("option").Select(o => o.TextContent));
        Assert.Equal(v22, several.Find("span.field-hint").TextContent);
    }

    [Fact]
    public async Task Browse_picks_the_model_and_the_executable()
    {
        var page = Render<EtabsHome>();
        var model = HandlerTests.CopyModel();

        await Browse(page, 0, model, "input");
        await Browse(page, 1, HandlerTests.ProgramBeside(model), "span.field-hint");
    }

    [Fact]
    public async Task Load_Model_checks_its_inputs_and_exports_nothing()
    {
        var page = Render<EtabsHome>();
        // Pressing the button with no model picked stops at the first check, on the model field.
        await Press(page, "Load Model");
        Assert.Equal("Please select an ETABS model file.", page.Find(".field-error").TextContent);

        var model = HandlerTests.CopyModel();
        await Browse(page, 0, model, "input");
        // No ETABS.exe was ever installed in the desktop folder, so the page refuses this path and
        // nothing is exported.
        await Browse(page, 1, Path.Combine(Desktop, "ETABS.exe"), "span.field-hint");
        await Press(page, "Load Model");

        Assert.Equal("ETABS executable not found. Please verify the path.", page.Find(".field-error").TextContent);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(model), "*.ejson"));

        // The model no longer parses, so step 1 fails with the JSON reader's "Unexpected
        // character" message, and the export button never appears.
        File.WriteAllText(model, "not a model");
        await Browse(page, 1, HandlerTests.ProgramBeside(model), "span.field-hint");
        await Press(page, "Load Model");
        Assert.StartsWith("Step 1 failed: Unexpected character", page.Find(".field-error").TextContent);
        Assert.DoesNotContain("Export Results", page.Markup);
    }

    [Fact]
    public async Task Load_Model_offers_the_load_cases_and_combinations_and_Back_returns()
    {
        var page = await OpenWith(HandlerTests.CopyModel());

        await Press(page, "Load Model", until: "Export Results");
        // The spans list each group's heading followed by its options: the two cases under Load
        // Cases and ULS under Load Combinations.
        Assert.Equal(new[] { "Load Cases", "Dead", "Live", "Load Combinations", "ULS" }, page.FindAll(".option-group span").Select(s => s.TextContent));

        await Press(page, "Back", until: "Load Model");
        Assert.Contains("Export Options", page.Markup);
    }

    [Fact]
    public async Task Export_Results_writes_the_ejson_file_for_the_chosen_cases()
    {
        var model = HandlerTests.CopyModel();
        var page = await OpenWith(model);
        await Press(page, "Load Model", until: "Export Results");
        // With Dead unticked, only Live is left among the cases, and the beam results should hold
        // Live alone.
        await Untick(page, "Dead");

        await Press(page, "Export Results", until: "Export successful");

        var file = Path.ChangeExtension(model, "ejson");
        Assert.Equal(file, page.Find(".export-success-path").TextContent);
        Assert.Equal(new[] { "Live" }, HandlerTests.ReadExchange(file).Model.BeamResults.SelectMany(r => r.Values).Select(v => v.LoadCase));
    }

    [Fact]
    public async Task A_retried_export_or_a_new_Load_Model_shows_no_earlier_outcome()
    {
        var model = HandlerTests.CopyModel();
        var page = await OpenWith(model);
        await Press(page, "Load Model", until: "Export Results");
        // A directory in place of the .json beside the model makes the export fail; deleting it
        // lets the retry succeed.
        var blocked = Directory.CreateDirectory(Path.ChangeExtension(model, "json"));
        await Press(page, "Export Results", until: "Export failed");
        blocked.Delete();

        await Press(page, "Export Results", until: "Export successful");
        // The error shown for the failed try must be gone after the retry succeeds.
        Assert.Empty(page.FindAll(".field-error"));

        await Press(page, "Load Model", until: "Export Results");
        // Loading the model again must clear the earlier success message.
        Assert.DoesNotContain("Export successful", page.Markup);
    }

    [Fact]
    public async Task Without_frame_results_Load_Model_exports_at_once_and_Open_Folder_shows_it()
    {
        // Removing Story Stiffness makes one step fail, so the export completes with warnings.
        var model = HandlerTests.CopyModel(change: m => m.Remove("Story Stiffness"));
        var page = await OpenWith(model);
        // With Frame Results off there are no cases to choose, so the export runs straight from
        // Load Model.
        await Untick(page, "Frame Results");

        await Press(page, "Load Model", until: "Export successful");
        Assert.DoesNotContain("Export Results", page.Markup);
        Assert.Contains("Completed with warnings:", page.Markup);
        Assert.True(File.Exists(Path.ChangeExtension(model, "ejson")));

        await page.Find("button.btn-open-folder").ClickAsync(new MouseEventArgs());
        var opened = Path.Combine(Desktop, "explorer.exe.opened");
        // The script runs as a separate process, so the test polls until the file has content
        // before reading it.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).Trim().Length > 0, Wait));
        Assert.Equal(Path.GetDirectoryName(model), File.ReadAllText(opened).Trim());
    }
}

public class SAP2000PageTests : PageTests
{
    public SAP2000PageTests()
    {
        Services.AddSingleton<SAP2000ConfigService>();
    }

    [Fact]
    public async Task Load_Model_then_Export_Results_writes_the_s2json_file()
    {
        // The SAP2000 page follows the same failure, retry and reload sequence as the ETABS page,
        // but writes an .s2json file.
        Install("SAP2000 26", "SAP2000.exe");
        var model = HandlerTests.CopyModel(".sdb");
        var page = Render<SAP2000Home>();
        await Browse(page, 0, model, "input");

        await Press(page, "Load Model", until: "Export Results");
        var blocked = Directory.CreateDirectory(Path.ChangeExtension(model, "json"));
        await Press(page, "Export Results", until: "Export failed");
        blocked.Delete();
        await Press(page, "Export Results", until: "Export successful");

        Assert.Equal(Path.ChangeExtension(model, "s2json"), page.Find(".export-success-path").TextContent);
        Assert.Empty(page.FindAll(".field-error"));
        await Press(page, "Load Model", until: "Export Results");
        Assert.DoesNotContain("Export successful", page.Markup);
    }

    [Fact]
    public async Task An_empty_model_path_or_a_model_that_cannot_open_is_refused()
    {
        Install("SAP2000 26", "SAP2000.exe");
        var page = Render<SAP2000Home>();

        // Pressing the button with no model picked stops at the first check, on the model field.
        await Press(page, "Load Model");

        Assert.Equal("Please select an SAP2000 model file.", page.Find(".field-error").TextContent);

        var model = HandlerTests.CopyModel(".sdb");
        // The model no longer parses, so step 1 fails with the JSON reader's message and the
        // export button never appears.
        File.WriteAllText(model, "not a model");
        await Browse(page, 0, model, "input");
        await Press(page, "Load Model");
        Assert.StartsWith("Step 1 failed: Unexpected character", page.Find(".field-error").TextContent);
        Assert.DoesNotContain("Export Results", page.Markup);
    }
}
