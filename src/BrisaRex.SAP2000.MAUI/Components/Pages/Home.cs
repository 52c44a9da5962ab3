/*
 * Blazor page component that walks the user through exporting a SAP2000 model in one or two steps.
 * When it starts, it looks up installed SAP2000 executables. The user then picks a model file and
 * an executable and chooses element, frame-result and design-result options, and RunStep1 builds a
 * SAP2000Handler that loads the model off the UI thread. If frame results are wanted, the page
 * switches to step 2, where load cases and combinations are chosen and RunStep2 finishes the
 * export on the same stored handler; otherwise the export completes at once. Progress reports,
 * errors, warnings and the output path live in fields that BuildRenderTree and its helpers read on
 * every render.
 */
using BrisaRex.SAP2000.MAUI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace BrisaRex.SAP2000.MAUI.Components.Pages;

[Route("/")]
public class Home : ComponentBase
{
    /// <summary>
    /// Supplies FindInstallations, which is called once in OnInitialized; the null! initializer
    /// only silences nullability until injection sets the property.
    /// </summary>
    [Inject] private SAP2000ConfigService SAP2000Config { get; set; } = null!;

    // ── Configuration ────────────────────────────────────────────────────────

    private string modelPath   = string.Empty;
    private string sap2000Path   = string.Empty;
    /// <summary>
    /// Field errors are shown under their fields by RenderFieldError only while they are non-empty,
    /// so an empty string means no error.
    /// </summary>
    private string modelError  = string.Empty;
    private string sap2000Error  = string.Empty;
    /// <summary>
    /// Holds a failure from either step and is shown in the action area; ValidateInputs and
    /// RunStep2 clear it before a new attempt.
    /// </summary>
    private string exportError    = string.Empty;
    /// <summary>
    /// Receives the handler's ExportErrors text after an export completes and is shown as warnings
    /// rather than as a failure.
    /// </summary>
    private string exportWarnings = string.Empty;
    /// <summary>
    /// Path returned by ExportStep2. While it is non-empty, the success block is rendered, and
    /// OpenExportFolder opens the directory that contains it.
    /// </summary>
    private string exportSuccessPath = string.Empty;
    /// <summary>
    /// Stays true until OnInitialized finishes the installation lookup; while it is true, the
    /// executable field shows a searching message instead of a picker.
    /// </summary>
    private bool   isSearching    = true;
    /// <summary>
    /// Set for the duration of RunStep1 or RunStep2; it disables every button and select and makes
    /// RenderActions draw the progress bars.
    /// </summary>
    private bool   isWorking      = false;

    // wizard step: 1 = export options, 2 = load case / combination selection
    private int step = 1;

    // ── Export options ────────────────────────────────────────────────────────

    private bool exportBeams           = true;
    private bool exportColumns         = true;
    private bool exportSlabs           = true;
    private bool exportWalls           = true;
    /// <summary>
    /// These two flags decide whether step 2 is needed; if both are false, RunStep1 exports
    /// immediately without any load selection.
    /// </summary>
    private bool exportFrameResultBeams   = true;
    private bool exportFrameResultColumns = true;
    /// <summary>
    /// Like the other option flags, these are read only in RunStep1, when it builds the handler's
    /// ExportOptions.
    /// </summary>
    private bool exportDesignBeams     = true;
    private bool exportDesignColumns   = true;
    private bool exportDesignWalls     = true;

    // "Select All" is checked only when every item in its group is checked.
    private bool ElementsAllChecked =>
        exportBeams && exportColumns && exportSlabs && exportWalls;

    private bool FrameResultsAllChecked =>
        exportFrameResultBeams && exportFrameResultColumns;

    private bool DesignResultsAllChecked =>
        exportDesignBeams && exportDesignColumns && exportDesignWalls;

    /// <summary>
    /// Handler for a group header checkbox. The event value is the new checked state, with null
    /// read as unchecked, and it is written to all four flags, so checking the header after one
    /// item was unchecked re-checks them all.
    /// </summary>
    private void ToggleAllElements(ChangeEventArgs e)
    {
        var check = (bool)(e.Value ?? false);
        exportBeams = exportColumns = exportSlabs = exportWalls = check;
    }

    /// <summary>
    /// Same rule as ToggleAllElements, applied to the two frame-result flags.
    /// </summary>
    private void ToggleAllFrameResults(ChangeEventArgs e)
    {
        var check = (bool)(e.Value ?? false);
        exportFrameResultBeams = exportFrameResultColumns = check;
    }

    /// <summary>
    /// Same rule as ToggleAllElements, applied to the three design-result flags.
    /// </summary>
    private void ToggleAllDesignResults(ChangeEventArgs e)
    {
        var check = (bool)(e.Value ?? false);
        exportDesignBeams = exportDesignColumns = exportDesignWalls = check;
    }

    // Step 2: load case / combination selection
    private List<string> availableLoadCases        = new();
    /// <summary>
    /// Filled from the handler after a successful step 1 and listed in step 2 in the order the
    /// handler returns them.
    /// </summary>
    private List<string> availableLoadCombinations = new();
    /// <summary>
    /// Names chosen in step 2. Being sets, they ignore duplicate adds and removals of absent names;
    /// RunStep1 replaces both sets whenever it succeeds.
    /// </summary>
    private HashSet<string> selectedFrameResultCases  = new();
    private HashSet<string> selectedFrameResultCombos = new();

    /// <summary>
    /// Returns false when the list is empty, so the header of an empty group is not shown checked;
    /// otherwise it is true only when every available case name is in the set.
    /// </summary>
    private bool FrameResultCasesAllChecked =>
        availableLoadCases.Count > 0 && availableLoadCases.All(selectedFrameResultCases.Contains);
    private bool FrameResultCombosAllChecked =>
        availableLoadCombinations.Count > 0 && availableLoadCombinations.All(selectedFrameResultCombos.Contains);

    /// <summary>
    /// Called for each checkbox change. Adding a name that is already present, or removing one that
    /// is absent, leaves the set unchanged.
    /// </summary>
    private void ToggleFrameResultCase(string name, bool selected)
    {
        if (selected) selectedFrameResultCases.Add(name);
        else          selectedFrameResultCases.Remove(name);
    }

    /// <summary>
    /// Checking adds every available case, with duplicates ignored by the set; unchecking clears
    /// the whole set.
    /// </summary>
    private void ToggleAllFrameResultCases(ChangeEventArgs e)
    {
        var check = (bool)(e.Value ?? false);
        if (check) foreach (var lc in availableLoadCases)        selectedFrameResultCases.Add(lc);
        else       selectedFrameResultCases.Clear();
    }

    private void ToggleFrameResultCombo(string name, bool selected)
    {
        if (selected) selectedFrameResultCombos.Add(name);
        else          selectedFrameResultCombos.Remove(name);
    }

    /// <summary>
    /// Same behaviour as ToggleAllFrameResultCases, but for load combinations.
    /// </summary>
    private void ToggleAllFrameResultCombos(ChangeEventArgs e)
    {
        var check = (bool)(e.Value ?? false);
        if (check) foreach (var cb in availableLoadCombinations) selectedFrameResultCombos.Add(cb);
        else       selectedFrameResultCombos.Clear();
    }

    /// <summary>
    /// These fields mirror the latest ExportProgress report, and each run resets them before work
    /// starts. overallTotal starts at 1 so that OverallPct divides by a non-zero value before the
    /// first report arrives.
    /// </summary>
    private string overallLabel = string.Empty;
    private int    overallStep  = 0;
    private int    overallTotal  = 1;
    private int    stepValue     = 0;
    private int    stepTotal     = 0;

    /// <summary>
    /// Integer percentage of overall progress, or 0 when the total is zero or negative. For
    /// example, step 3 of 8 gives 300 / 8 = 37, truncated.
    /// </summary>
    private int OverallPct => overallTotal <= 0 ? 0
        : overallStep * 100 / overallTotal;

    /// <summary>
    /// Same rule for the inner step. A stepTotal of 0 also hides the inner progress bar in
    /// RenderActions.
    /// </summary>
    private int StepPct => stepTotal <= 0 ? 0
        : stepValue * 100 / stepTotal;

    /// <summary>
    /// Executables found at start; RenderExecutableField chooses its layout from how many there
    /// are.
    /// </summary>
    private List<EtabsInstallation> installations = new();
    /// <summary>
    /// Handler kept from the last successful step 1 so that RunStep2 can reuse the loaded model. It
    /// is null until then, which makes RunStep2 return without doing anything.
    /// </summary>
    private SAP2000Handler? _handler;

    /// <summary>
    /// Runs the installation search synchronously before the first render and preselects the first
    /// installation found, so a single installation needs no further choice.
    /// </summary>
    protected override void OnInitialized()
    {
        installations = SAP2000Config.FindInstallations();
        isSearching   = false;
        if (installations.Count >= 1)
            sap2000Path = installations[0].ExecutablePath;
    }

    /// <summary>
    /// Progress&lt;T&gt; posts each report to the synchronization context captured when it is
    /// created. MakeProgress runs in RunStep1 before work moves to Task.Run, so reports come back
    /// to that context, and InvokeAsync queues a rerender through the component's dispatcher.
    /// </summary>
    private IProgress<BrisaRex.CSI.ExportProgress> MakeProgress() => new Progress<BrisaRex.CSI.ExportProgress>(p =>
    {
        overallLabel = p.OverallLabel;
        overallStep  = p.OverallStep;
        overallTotal = p.OverallTotal;
        stepValue    = p.StepValue;
        stepTotal    = p.StepTotal;
        InvokeAsync(StateHasChanged);
    });

    /// <summary>
    /// Opens the platform file picker filtered to .sdb files; Android is given a MIME type instead
    /// of an extension. A null result, meaning the picker was cancelled, leaves modelPath
    /// unchanged, and any exception becomes a model field error instead of propagating.
    /// </summary>
    private async Task PickModelFile()
    {
        modelError = string.Empty;
        try
        {
            var result = await FilePicker.Default.PickAsync(new PickOptions
            {
                PickerTitle = "Select SAP2000 Model",
                FileTypes   = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI,       new[] { ".sdb" } },
                    { DevicePlatform.MacCatalyst, new[] { "sdb" } },
                    { DevicePlatform.iOS,         new[] { "sdb" } },
                    { DevicePlatform.Android,     new[] { "application/octet-stream" } },
                })
            });
            if (result is not null) modelPath = result.FullPath;
        }
        catch (Exception ex) { modelError = "Could not open file picker: " + ex.Message; }
    }

    /// <summary>
    /// Filters are given only for WinUI and MacCatalyst. A cancelled pick keeps the current path,
    /// and exceptions are shown under the executable field.
    /// </summary>
    private async Task PickSap2000Exe()
    {
        sap2000Error = string.Empty;
        try
        {
            var result = await FilePicker.Default.PickAsync(new PickOptions
            {
                PickerTitle = "Select SAP2000 Executable",
                FileTypes   = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI,       new[] { ".exe" } },
                    { DevicePlatform.MacCatalyst, new[] { "exe" } },
                })
            });
            if (result is not null) sap2000Path = result.FullPath;
        }
        catch (Exception ex) { sap2000Error = "Could not open file picker: " + ex.Message; }
    }

    /// <summary>
    /// Each option's value is an installation's ExecutablePath, so the selection goes straight into
    /// sap2000Path; a null value becomes empty and later fails validation.
    /// </summary>
    private void OnInstallationSelected(ChangeEventArgs e)
    {
        sap2000Path = e.Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Clears all three error fields, then checks the model path and the executable path in that
    /// order and stops at the first problem, so at most one error is shown. Each path must be
    /// non-blank and must name an existing file; a directory path fails File.Exists.
    /// </summary>
    private bool ValidateInputs()
    {
        exportError = string.Empty;
        modelError  = string.Empty;
        sap2000Error  = string.Empty;

        if (string.IsNullOrWhiteSpace(modelPath))
        {
            modelError = "Please select an SAP2000 model file.";
            return false;
        }
        if (!File.Exists(modelPath))
        {
            modelError = "Model file not found. Please verify the path.";
            return false;
        }
        if (string.IsNullOrWhiteSpace(sap2000Path))
        {
            sap2000Error = "Please select the SAP2000 executable.";
            return false;
        }
        if (!File.Exists(sap2000Path))
        {
            sap2000Error = "SAP2000 executable not found. Please verify the path.";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Validates the inputs, builds a handler from the current option flags, and loads the model.
    /// It then either finishes the export straight away or moves the page to step 2.
    /// </summary>
    private async Task RunStep1()
    {
        if (!ValidateInputs()) return;

        // Resets progress and old results, and renders before the first await so the disabled
        // buttons and the progress block appear while the model loads.
        isWorking    = true;
        overallLabel = "Loading model...";
        overallStep  = 0;
        overallTotal = 1;
        stepValue    = 0;
        stepTotal    = 0;
        exportWarnings    = string.Empty;
        exportSuccessPath = string.Empty;
        StateHasChanged();

        try
        {
            var progress = MakeProgress();
            // A new handler is made on every run; it replaces _handler only if step 1 succeeds.
            var handler  = new SAP2000Handler(sap2000Path);
            handler.Progress = progress;

            handler.Options = new BrisaRex.CSI.ExportOptions
            {
                ExportBeams             = exportBeams,
                ExportColumns           = exportColumns,
                ExportSlabs             = exportSlabs,
                ExportWalls             = exportWalls,
                ExportFrameResultBeams      = exportFrameResultBeams,
                ExportFrameResultColumns    = exportFrameResultColumns,
                ExportDesignBeams           = exportDesignBeams,
                ExportDesignColumns         = exportDesignColumns,
                ExportDesignWalls           = exportDesignWalls,
            };

            // ExportStep1 runs on a thread-pool thread, and a null or empty return counts as
            // failure, with the handler's ExportErrors appended to the message. This return leaves
            // _handler and step unchanged, and the finally block still clears isWorking.
            if (string.IsNullOrEmpty(await Task.Run(() => handler.ExportStep1(modelPath))))
            {
                exportError = "Step 1 failed: " + handler.ExportErrors;
                return;
            }

            // The handler is stored and the name lists are copied only after step 1 succeeds.
            // Every load case starts selected and no combination does, replacing any selection
            // from an earlier run.
            _handler                  = handler;
            availableLoadCases        = handler.AvailableLoadCases.ToList();
            availableLoadCombinations = handler.AvailableLoadCombinations.ToList();
            selectedFrameResultCases  = new HashSet<string>(availableLoadCases);
            selectedFrameResultCombos = new HashSet<string>();

            // Without frame results there is nothing to pick, so step 2 runs right away with empty
            // case and combination lists, and the page stays on step 1 to show the result.
            var needsFrameResults = exportFrameResultBeams || exportFrameResultColumns;
            if (!needsFrameResults)
            {
                handler.Options.SelectedFrameResultLoadCases      = new();
                handler.Options.SelectedFrameResultLoadCombinations = new();

                overallLabel = "Exporting results...";
                overallStep  = 0;
                overallTotal = 1;
                stepValue    = 0;
                stepTotal    = 0;

                var successPath = await Task.Run(() => handler.ExportStep2());
                step = 1;
                exportSuccessPath = successPath;
                exportWarnings    = handler.ExportErrors;
            }
            else
            {
                // Otherwise the page switches to load selection and waits for RunStep2.
                step = 2;
            }
        }
        catch (Exception ex) { exportError = "Step 1 failed: " + ex.Message; }
        finally
        {
            // Runs after success, after the early failure return and after exceptions alike, so
            // the buttons are always re-enabled.
            isWorking = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Opens the directory that holds the exported file in Windows Explorer, and does nothing when
    /// exportSuccessPath has no directory part or that directory no longer exists.
    /// </summary>
    private void OpenExportFolder()
    {
        var dir = Path.GetDirectoryName(exportSuccessPath);
        if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            System.Diagnostics.Process.Start("explorer.exe", dir);
    }

    /// <summary>
    /// Only returns to the options screen and clears the messages. The stored handler and the
    /// selections remain until the next successful RunStep1 replaces them.
    /// </summary>
    private void BackToStep1()
    {
        step              = 1;
        exportError       = string.Empty;
        exportWarnings    = string.Empty;
        exportSuccessPath = string.Empty;
    }

    /// <summary>
    /// Finishes the export on the handler stored by RunStep1, using the step 2 selections.
    /// </summary>
    private async Task RunStep2()
    {
        if (_handler == null) return;

        isWorking    = true;
        overallLabel = "Exporting results...";
        overallStep  = 0;
        overallTotal = 1;
        stepValue    = 0;
        stepTotal    = 0;
        StateHasChanged();

        exportError       = string.Empty;
        exportWarnings    = string.Empty;
        exportSuccessPath = string.Empty;

        try
        {
            // The set contents are copied into new lists at this point, so checkbox changes made
            // later do not alter this export's selection.
            _handler.Options.SelectedFrameResultLoadCases     = selectedFrameResultCases.ToList();
            _handler.Options.SelectedFrameResultLoadCombinations = selectedFrameResultCombos.ToList();

            var successPath = await Task.Run(() => _handler.ExportStep2());
            var warnings    = _handler.ExportErrors;

            // After a completed export, the page goes back to step 1 and shows the output path
            // along with any handler messages as warnings.
            step              = 1;
            exportSuccessPath = successPath;
            exportWarnings    = warnings;
        }
        catch (Exception ex) { exportError = "Export failed: " + ex.Message; }
        finally
        {
            isWorking = false;
            StateHasChanged();
        }
    }

    // ── Rendering ────────────────────────────────────────────────────────────

    // Scoped style attribute matching the page's stylesheet.
    private const string Scope = "b-8chuqsyd27";

    private const string HeaderMarkup =
        "<div class=\"config-header\" b-8chuqsyd27><div class=\"config-header-icon\" b-8chuqsyd27>" +
        "<svg viewBox=\"0 0 18 18\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" b-8chuqsyd27>" +
        "<path d=\"M9 1.5L16.5 5.5V12.5L9 16.5L1.5 12.5V5.5L9 1.5Z\" stroke=\"#1A9E78\" stroke-width=\"1.2\" fill=\"none\" b-8chuqsyd27></path>" +
        "<circle cx=\"9\" cy=\"9\" r=\"1.8\" fill=\"#1A9E78\" b-8chuqsyd27></circle></svg></div>" +
        "<div class=\"config-header-text\" b-8chuqsyd27><h2 class=\"config-title\" b-8chuqsyd27>SAP2000 Configuration</h2>" +
        "<span class=\"config-subtitle\" b-8chuqsyd27>Model export settings</span></div></div>";

    private const string FolderIconMarkup =
        "<svg viewBox=\"0 0 20 20\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" width=\"15\" height=\"15\" b-8chuqsyd27>" +
        "<path d=\"M2 5.5A1.5 1.5 0 0 1 3.5 4H8l1.5 2H16.5A1.5 1.5 0 0 1 18 7.5V15a1.5 1.5 0 0 1-1.5 1.5h-13A1.5 1.5 0 0 1 2 15V5.5Z\" stroke=\"#0F6E56\" stroke-width=\"1.3\" fill=\"none\" b-8chuqsyd27></path></svg>" +
        " Open Folder ";

    /// <summary>
    /// Builds the top-level layout: a container with the header markup, a scrolling body holding
    /// either the step 1 fields or the step 2 load selection, and the action area below. Each
    /// helper opens its own region, so its inner sequence numbers can start at 0 without clashing
    /// with these.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "config-container");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, HeaderMarkup);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "config-body");
        builder.AddAttribute(6, Scope);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "config-scroll");
        builder.AddAttribute(9, Scope);

        if (step == 1)
        {
            RenderModelField(builder, 10);
            RenderExecutableField(builder, 11);
            RenderExportOptions(builder, 12);
        }
        // The frame-result flags cannot change while on step 2, because the options are not
        // rendered then, and RunStep1 enters step 2 only when one of them is set.
        if (step == 2 && (exportFrameResultBeams || exportFrameResultColumns))
        {
            RenderLoadSelection(builder, 13);
        }

        // Closes the scrolling area before the actions, so the buttons and progress stay outside
        // it.
        builder.CloseElement();

        RenderActions(builder, 14);

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders a read-only box showing the chosen model path and a Browse button wired to
    /// PickModelFile, disabled while an export runs, followed by the model error if there is one.
    /// </summary>
    private void RenderModelField(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, "<label class=\"field-label\" b-8chuqsyd27>SAP2000 Model</label>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "input-row");
        builder.AddAttribute(6, Scope);

        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "class", "field-input");
        builder.AddAttribute(9, "type", "text");
        builder.AddAttribute(10, "readonly");
        builder.AddAttribute(11, "value", modelPath);
        builder.AddAttribute(12, "placeholder", "No file selected...");
        builder.AddAttribute(13, Scope);
        builder.CloseElement();

        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "btn btn-browse");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickModelFile));
        builder.AddAttribute(17, "disabled", isWorking);
        builder.AddAttribute(18, Scope);
        builder.AddContent(19, "Browse");
        builder.CloseElement();

        builder.CloseElement();

        RenderFieldError(builder, 20, modelError);

        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderExecutableField(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, "<label class=\"field-label\" b-8chuqsyd27>SAP2000 Path</label>");

        // Chooses one of four layouts: a searching message, a dropdown when several installations
        // were found, a read-only path with a Change button for exactly one, or a not-found
        // message with Browse when none were found.
        if (isSearching)
        {
            builder.AddMarkupContent(4,
                "<div class=\"status-row\" b-8chuqsyd27><span class=\"status-text searching\" b-8chuqsyd27>Searching for SAP2000 installations...</span></div>");
        }
        else if (installations.Count > 1)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "input-row");
            builder.AddAttribute(7, Scope);

            builder.OpenElement(8, "select");
            builder.AddAttribute(9, "class", "field-input field-select");
            builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInstallationSelected));
            builder.AddAttribute(11, "disabled", isWorking);
            builder.AddAttribute(12, Scope);
            // The options carry no selected attribute, so the browser shows the first one, which
            // matches the path preselected in OnInitialized. The hint below the select shows the
            // path actually in use.
            foreach (var installation in installations)
            {
                builder.OpenElement(13, "option");
                builder.AddAttribute(14, "value", installation.ExecutablePath);
                builder.AddAttribute(15, Scope);
                builder.AddContent(16, installation.Version);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "field-hint");
            builder.AddAttribute(19, Scope);
            builder.AddContent(20, sap2000Path);
            builder.CloseElement();
        }
        else if (installations.Count == 1)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "input-row");
            builder.AddAttribute(23, Scope);

            builder.OpenElement(24, "input");
            builder.AddAttribute(25, "class", "field-input");
            builder.AddAttribute(26, "type", "text");
            builder.AddAttribute(27, "readonly");
            builder.AddAttribute(28, "value", sap2000Path);
            builder.AddAttribute(29, Scope);
            builder.CloseElement();

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "btn btn-secondary");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickSap2000Exe));
            builder.AddAttribute(33, "disabled", isWorking);
            builder.AddAttribute(34, Scope);
            builder.AddContent(35, "Change");
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "status-row");
            builder.AddAttribute(38, Scope);
            builder.AddMarkupContent(39,
                "<span class=\"status-text not-found\" b-8chuqsyd27>SAP2000 not found in default location.</span>");

            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "class", "btn btn-browse");
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickSap2000Exe));
            builder.AddAttribute(43, "disabled", isWorking);
            builder.AddAttribute(44, Scope);
            builder.AddContent(45, "Browse");
            builder.CloseElement();

            builder.CloseElement();

            // The path is shown here only after the user has browsed to an executable, since none
            // was found automatically.
            if (!string.IsNullOrEmpty(sap2000Path))
            {
                builder.OpenElement(46, "span");
                builder.AddAttribute(47, "class", "field-hint");
                builder.AddAttribute(48, Scope);
                builder.AddContent(49, sap2000Path);
                builder.CloseElement();
            }
        }

        // Shows the executable error under whichever layout was chosen.
        RenderFieldError(builder, 50, sap2000Error);

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the three option groups. Each item's lambda writes its own flag, and each header
    /// reads the matching AllChecked property and calls the matching ToggleAll handler.
    /// </summary>
    private void RenderExportOptions(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, "<label class=\"field-label\" b-8chuqsyd27>Export Options</label>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "export-options");
        builder.AddAttribute(6, Scope);

        RenderOptionGroup(builder, 7, "Elements", ElementsAllChecked, ToggleAllElements, b =>
        {
            RenderOptionItem(b, 0, "Beams",   exportBeams,   v => exportBeams = v);
            RenderOptionItem(b, 1, "Columns", exportColumns, v => exportColumns = v);
            RenderOptionItem(b, 2, "Slabs",   exportSlabs,   v => exportSlabs = v);
            RenderOptionItem(b, 3, "Walls",   exportWalls,   v => exportWalls = v);
        });

        RenderOptionGroup(builder, 8, "Frame Results", FrameResultsAllChecked, ToggleAllFrameResults, b =>
        {
            RenderOptionItem(b, 0, "Beams",   exportFrameResultBeams,   v => exportFrameResultBeams = v);
            RenderOptionItem(b, 1, "Columns", exportFrameResultColumns, v => exportFrameResultColumns = v);
        });

        RenderOptionGroup(builder, 9, "Design Results", DesignResultsAllChecked, ToggleAllDesignResults, b =>
        {
            RenderOptionItem(b, 0, "Beams",   exportDesignBeams,   v => exportDesignBeams = v);
            RenderOptionItem(b, 1, "Columns", exportDesignColumns, v => exportDesignColumns = v);
            RenderOptionItem(b, 2, "Walls",   exportDesignWalls,   v => exportDesignWalls = v);
        });

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every item in a loop reuses sequence 0 inside its group's region, so the diff matches items
    /// by position. Each lambda captures the name from its own loop iteration.
    /// </summary>
    private void RenderLoadSelection(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3, "<label class=\"field-label\" b-8chuqsyd27>Frame Results</label>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "export-options");
        builder.AddAttribute(6, Scope);

        RenderOptionGroup(builder, 7, "Load Cases", FrameResultCasesAllChecked, ToggleAllFrameResultCases, b =>
        {
            foreach (var name in availableLoadCases)
            {
                RenderSelectionItem(b, 0, name, selectedFrameResultCases.Contains(name),
                    e => ToggleFrameResultCase(name, (bool)(e.Value ?? false)));
            }
        });

        RenderOptionGroup(builder, 8, "Load Combinations", FrameResultCombosAllChecked, ToggleAllFrameResultCombos, b =>
        {
            foreach (var name in availableLoadCombinations)
            {
                RenderSelectionItem(b, 0, name, selectedFrameResultCombos.Contains(name),
                    e => ToggleFrameResultCombo(name, (bool)(e.Value ?? false)));
            }
        });

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the progress bars while work runs, then the success block, the error and the
    /// warnings, followed by either the Load Model button or the Back and Export Results pair,
    /// depending on the step.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "export-row");
        builder.AddAttribute(2, Scope);

        if (isWorking)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "progress-block");
            builder.AddAttribute(5, Scope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "progress-header");
            builder.AddAttribute(8, Scope);
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "progress-label");
            builder.AddAttribute(11, Scope);
            builder.AddContent(12, overallLabel);
            builder.CloseElement();
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "progress-pct");
            builder.AddAttribute(15, Scope);
            builder.AddContent(16, $"{OverallPct}%");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "progress-track");
            builder.AddAttribute(19, Scope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "progress-fill");
            builder.AddAttribute(22, "style", $"width: {OverallPct}%");
            builder.AddAttribute(23, Scope);
            builder.CloseElement();
            builder.CloseElement();

            // The inner bar and its item count appear only once a report has given a positive
            // stepTotal.
            if (stepTotal > 0)
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "progress-header progress-step-header");
                builder.AddAttribute(26, Scope);
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "progress-label progress-step-label");
                builder.AddAttribute(29, Scope);
                builder.AddContent(30, $"{stepTotal} items");
                builder.CloseElement();
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "progress-pct progress-step-pct");
                builder.AddAttribute(33, Scope);
                builder.AddContent(34, $"{StepPct}%");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "progress-track progress-track-step");
                builder.AddAttribute(37, Scope);
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "progress-fill progress-fill-step");
                builder.AddAttribute(40, "style", $"width: {StepPct}%");
                builder.AddAttribute(41, Scope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        // Shown after any completed export, whether it finished in RunStep1 or in RunStep2.
        if (!string.IsNullOrEmpty(exportSuccessPath))
        {
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "export-success");
            builder.AddAttribute(44, Scope);

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "export-success-header");
            builder.AddAttribute(47, Scope);
            builder.AddMarkupContent(48, "<span class=\"export-success-title\" b-8chuqsyd27>Export successful</span>");
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "btn-open-folder");
            builder.AddAttribute(51, "title", "Open folder");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenExportFolder));
            builder.AddAttribute(53, Scope);
            builder.AddMarkupContent(54, FolderIconMarkup);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "export-success-path");
            builder.AddAttribute(57, Scope);
            builder.AddContent(58, exportSuccessPath);
            builder.CloseElement();

            builder.CloseElement();
        }

        // Reuses the field error helper, so nothing is rendered while exportError is empty.
        RenderFieldError(builder, 59, exportError);

        // Warnings go inside a pre element, so line breaks in the handler's messages are kept.
        if (!string.IsNullOrEmpty(exportWarnings))
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "export-warnings");
            builder.AddAttribute(62, Scope);
            builder.AddMarkupContent(63, "<div class=\"export-warnings-title\" b-8chuqsyd27>Completed with warnings:</div>");
            builder.OpenElement(64, "pre");
            builder.AddAttribute(65, "class", "export-warnings-body");
            builder.AddAttribute(66, Scope);
            builder.AddContent(67, exportWarnings);
            builder.CloseElement();
            builder.CloseElement();
        }

        // The button label switches to Loading... while isWorking is set, and the button is
        // disabled meanwhile.
        if (step == 1)
        {
            builder.OpenElement(68, "button");
            builder.AddAttribute(69, "class", "btn btn-export");
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunStep1));
            builder.AddAttribute(71, "disabled", isWorking);
            builder.AddAttribute(72, Scope);
            builder.AddContent(73, isWorking ? "Loading..." : "Load Model");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "step2-actions");
            builder.AddAttribute(76, Scope);

            builder.OpenElement(77, "button");
            builder.AddAttribute(78, "class", "btn btn-secondary btn-back");
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToStep1));
            builder.AddAttribute(80, "disabled", isWorking);
            builder.AddAttribute(81, Scope);
            builder.AddContent(82, "Back");
            builder.CloseElement();

            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "class", "btn btn-export");
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunStep2));
            builder.AddAttribute(86, "disabled", isWorking);
            builder.AddAttribute(87, Scope);
            builder.AddContent(88, isWorking ? "Exporting..." : "Export Results");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a header checkbox whose checked state comes from allChecked and whose change event
    /// goes to toggleAll, then renders the children fragment inside the group body. After a toggle,
    /// the rerender recomputes allChecked from the item state.
    /// </summary>
    private void RenderOptionGroup(RenderTreeBuilder builder, int sequence, string title, bool allChecked,
        Action<ChangeEventArgs> toggleAll, RenderFragment children)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "option-group");
        builder.AddAttribute(2, Scope);

        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "class", "option-group-header");
        builder.AddAttribute(5, Scope);
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "checkbox");
        builder.AddAttribute(8, "class", "option-checkbox");
        builder.AddAttribute(9, "checked", allChecked);
        builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, toggleAll));
        builder.AddAttribute(11, Scope);
        builder.CloseElement();
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "option-group-title");
        builder.AddAttribute(14, Scope);
        builder.AddContent(15, title);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "option-children");
        builder.AddAttribute(18, Scope);
        builder.AddContent(19, children);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Two-way binds one boolean option. CreateBinder converts the change event to a bool and
    /// passes it to setValue, and SetUpdatesAttributeName tells the renderer that the browser
    /// itself updates checked, which keeps the diff in step with what the user clicked.
    /// </summary>
    private void RenderOptionItem(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "option-item");
        builder.AddAttribute(2, Scope);
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "class", "option-checkbox");
        builder.AddAttribute(6, "checked", BindConverter.FormatValue(value));
        builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
        builder.SetUpdatesAttributeName("checked");
        builder.AddAttribute(8, Scope);
        builder.CloseElement();
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, Scope);
        builder.AddContent(11, label);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Unlike RenderOptionItem, this sets checked directly and hands the raw change event to
    /// onChange, which parses it. The rerender that follows reads the set again to decide
    /// isChecked.
    /// </summary>
    private void RenderSelectionItem(RenderTreeBuilder builder, int sequence, string name, bool isChecked,
        Action<ChangeEventArgs> onChange)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "option-item");
        builder.AddAttribute(2, Scope);
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "class", "option-checkbox");
        builder.AddAttribute(6, "checked", isChecked);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
        builder.AddAttribute(8, Scope);
        builder.CloseElement();
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, Scope);
        builder.AddContent(11, name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns before opening a region when the message is empty, so no element is emitted at all.
    /// </summary>
    private void RenderFieldError(RenderTreeBuilder builder, int sequence, string message)
    {
        if (string.IsNullOrEmpty(message)) return;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "field-error");
        builder.AddAttribute(2, Scope);
        builder.AddContent(3, message);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
