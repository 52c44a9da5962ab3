/*
 * Renders a two-step form for loading an ETABS model and exporting its elements and results,
 * building the render tree by hand in C# instead of from markup. On init it asks
 * EtabsConfigService for installed executables and preselects the first one. RunStep1 validates
 * the model and executable paths, builds an ETABSHandler from the export checkboxes, and runs
 * ExportStep1 on a worker thread. On success it keeps the handler in _handler along with the load
 * cases and combinations the handler reports. If frame results are requested, the page switches to
 * step 2 so the user can pick cases and combinations, and RunStep2 then calls ExportStep2 on the
 * same handler; otherwise ExportStep2 runs right away. While either run is in progress, isWorking
 * disables the browse, select and step buttons, and a Progress callback feeds the footer's two
 * progress bars.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrisaRex.ETABS.MAUI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BrisaRex.ETABS.MAUI.Components.Pages;

/// <summary>
/// Served at the root route. The class overrides BuildRenderTree directly, so all element
/// structure, attributes and event wiring are written as RenderTreeBuilder calls below.
/// </summary>
[Route("/")]
public class Home : ComponentBase
{
    /// <summary>
    /// Static header HTML added with AddMarkupContent, so it is inserted as raw markup rather than
    /// diffed element by element on each render.
    /// </summary>
    private const string HeaderMarkup =
        "<div class=\"config-header\">" +
        "<div class=\"config-header-icon\">" +
        "<svg viewBox=\"0 0 18 18\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">" +
        "<path d=\"M9 1.5L16.5 5.5V12.5L9 16.5L1.5 12.5V5.5L9 1.5Z\" stroke=\"#1A9E78\" stroke-width=\"1.2\" fill=\"none\"></path>" +
        "<circle cx=\"9\" cy=\"9\" r=\"1.8\" fill=\"#1A9E78\"></circle></svg></div>" +
        "<div class=\"config-header-text\">" +
        "<h2 class=\"config-title\">ETABS Configuration</h2>" +
        "<span class=\"config-subtitle\">Model export settings</span></div></div>";

    /// <summary>
    /// Content of the open-folder button in the success box; the newline and spaces around the
    /// label are part of the markup and end up inside the button.
    /// </summary>
    private const string OpenFolderMarkup =
        "<svg viewBox=\"0 0 20 20\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\" width=\"15\" height=\"15\">" +
        "<path d=\"M2 5.5A1.5 1.5 0 0 1 3.5 4H8l1.5 2H16.5A1.5 1.5 0 0 1 18 7.5V15a1.5 1.5 0 0 1-1.5 1.5h-13A1.5 1.5 0 0 1 2 15V5.5Z\" stroke=\"#0F6E56\" stroke-width=\"1.3\" fill=\"none\"></path></svg>" +
        "\n                        Open Folder\n                    ";

    /// <summary>
    /// Filled by dependency injection before OnInitialized runs, which uses it to find
    /// installations; default! only quiets the nullable warning until then.
    /// </summary>
    [Inject]
    private EtabsConfigService EtabsConfig { get; set; } = default!;

    // Step 1 state
    private string modelPath = string.Empty;
    /// <summary>
    /// Executable path. It comes from the first detected installation, the dropdown or the file
    /// picker, and ValidateInputs requires it to name an existing file.
    /// </summary>
    private string etabsPath = string.Empty;
    /// <summary>
    /// Message under the model field; PickModelFile and ValidateInputs clear it before doing their
    /// work.
    /// </summary>
    private string modelError = string.Empty;
    /// <summary>
    /// Message under the ETABS path field; PickEtabsExe and ValidateInputs clear it the same way.
    /// </summary>
    private string etabsError = string.Empty;
    /// <summary>
    /// Footer error from a failed run. ValidateInputs, BackToStep1 and RunStep2 clear it, so a step
    /// 1 failure message stays until the next attempt.
    /// </summary>
    private string exportError = string.Empty;
    /// <summary>
    /// Text read from handler.ExportErrors after ExportStep2. The footer shows it inside a pre
    /// element so its line breaks are kept.
    /// </summary>
    private string exportWarnings = string.Empty;
    /// <summary>
    /// Path returned by ExportStep2. A non-empty value shows the success box, and OpenExportFolder
    /// opens its directory.
    /// </summary>
    private string exportSuccessPath = string.Empty;
    /// <summary>
    /// Chooses the searching message in the ETABS path field; OnInitialized sets it false as soon
    /// as FindInstallations returns.
    /// </summary>
    private bool isSearching = true;

    // Step tracking — 1 = pre-analysis, 2 = results selection
    private int step = 1;

    // Export checkboxes
    private bool exportBeams = true;
    /// <summary>
    /// Each export flag is copied into ExportOptions when RunStep1 builds a handler, so changes
    /// after that do not reach an existing handler.
    /// </summary>
    private bool exportColumns = true;
    private bool exportSlabs = true;
    private bool exportWalls = true;
    /// <summary>
    /// The two frame-result flags also decide the flow: when both are false, RunStep1 skips step 2
    /// and calls ExportStep2 itself.
    /// </summary>
    private bool exportFrameResultBeams = true;
    private bool exportFrameResultColumns = true;
    private bool exportDesignBeams = true;
    private bool exportDesignColumns = true;
    private bool exportDesignWalls = true;

    // Load cases and combinations offered after step 1
    private ETABSHandler? _handler;
    /// <summary>
    /// Names reported by the handler after a successful ExportStep1; RunStep1 replaces the list on
    /// each successful load, and it feeds the step 2 checkbox list.
    /// </summary>
    private List<string> availableLoadCases = new();
    private List<string> availableLoadCombinations = new();
    /// <summary>
    /// Kept as sets, so checking a name twice adds it once and removing an absent name does
    /// nothing. After a load, RunStep1 selects every load case and no combinations.
    /// </summary>
    private HashSet<string> selectedFrameResultCases = new();
    private HashSet<string> selectedFrameResultCombos = new();

    /// <summary>
    /// Parent checkbox state for a group: true only when every child flag is set, so unchecking one
    /// child shows the parent unchecked on the next render.
    /// </summary>
    private bool ElementsAllChecked =>
        exportBeams && exportColumns && exportSlabs && exportWalls;

    private bool FrameResultsAllChecked =>
        exportFrameResultBeams && exportFrameResultColumns;

    private bool DesignResultsAllChecked =>
        exportDesignBeams && exportDesignColumns && exportDesignWalls;

    /// <summary>
    /// Sequence numbers are constants per call site so Blazor's diff can match frames between
    /// renders. Each helper's output is wrapped in OpenRegion, so its own numbering can restart at
    /// 0 without clashing with the numbers used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "config-container");
        builder.AddMarkupContent(2, HeaderMarkup);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "config-body");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "config-scroll");
        // Step 1 shows the file, path and export-option fields; step 2 replaces them with the load
        // case and combination lists.
        if (step == 1)
        {
            builder.OpenRegion(7);
            BuildStep1(builder);
            builder.CloseRegion();
        }

        if (step == 2)
        {
            // Step 2 has content only for frame results. RunStep1 moves to step 2 only when one of
            // these flags is set, and step 1's checkboxes, which could clear them, are not
            // rendered while step is 2.
            if (exportFrameResultBeams || exportFrameResultColumns)
            {
                builder.OpenRegion(8);
                BuildStep2(builder);
                builder.CloseRegion();
            }
        }
        // Closes config-scroll and then config-body, so the footer below sits outside the
        // scrolling area but inside config-container.
        builder.CloseElement();
        builder.CloseElement();

        // Footer with button + progress
        builder.OpenRegion(9);
        // The footer is rendered on both steps; it holds the progress bars, messages and the
        // step-specific buttons.
        BuildFooter(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }

    /// <summary>
    /// Model field with its Browse button, then the ETABS path section in one of four layouts: a
    /// searching message, a dropdown when several installations were found, a read-only box with
    /// Change for exactly one, or a not-found message with Browse when there are none. The
    /// export-option groups follow.
    /// </summary>
    private void BuildStep1(RenderTreeBuilder builder)
    {
        // Model file
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddMarkupContent(2, "<label class=\"field-label\">ETABS Model</label>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "input-row");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "class", "field-input");
        builder.AddAttribute(7, "type", "text");
        // Added with no value, so it renders as a bare boolean attribute; the path can change only
        // through the picker.
        builder.AddAttribute(8, "readonly");
        builder.AddAttribute(9, "value", modelPath);
        builder.AddAttribute(10, "placeholder", "No file selected...");
        builder.CloseElement();
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "class", "btn btn-browse");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickModelFile));
        // A bool value for disabled makes Blazor omit the attribute when false and render it when
        // true.
        builder.AddAttribute(14, "disabled", isWorking);
        builder.AddContent(15, "Browse");
        builder.CloseElement();
        builder.CloseElement();
        if (!string.IsNullOrEmpty(modelError))
        {
            AddSpan(builder, 16, "field-error", modelError);
        }
        builder.CloseElement();

        // ETABS executable
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "field-group");
        builder.AddMarkupContent(19, "<label class=\"field-label\">ETABS Path</label>");

        if (isSearching)
        {
            builder.AddMarkupContent(20, "<div class=\"status-row\"><span class=\"status-text searching\">Searching for ETABS installations...</span></div>");
        }
        else if (installations.Count > 1)
        {
            // Each option's value is an executable path, so OnInstallationSelected stores the
            // chosen value straight into etabsPath. The select has no value binding, so the
            // browser starts on the first option, which matches the path OnInitialized chose.
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "input-row");
            builder.OpenElement(23, "select");
            builder.AddAttribute(24, "class", "field-input field-select");
            builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInstallationSelected));
            builder.AddAttribute(26, "disabled", isWorking);
            foreach (var install in installations)
            {
                builder.OpenElement(27, "option");
                builder.AddAttribute(28, "value", install.ExecutablePath);
                builder.AddContent(29, install.Version);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            // Options show only the version, so the full selected path is printed below the
            // dropdown.
            AddSpan(builder, 30, "field-hint", etabsPath);
        }
        else if (installations.Count == 1)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "input-row");
            builder.OpenElement(33, "input");
            builder.AddAttribute(34, "class", "field-input");
            builder.AddAttribute(35, "type", "text");
            builder.AddAttribute(36, "readonly");
            builder.AddAttribute(37, "value", etabsPath);
            builder.CloseElement();
            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", "btn btn-secondary");
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickEtabsExe));
            builder.AddAttribute(41, "disabled", isWorking);
            builder.AddContent(42, "Change");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "status-row");
            builder.AddMarkupContent(45, "<span class=\"status-text not-found\">ETABS not found in default location.</span>");
            builder.OpenElement(46, "button");
            builder.AddAttribute(47, "class", "btn btn-browse");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PickEtabsExe));
            builder.AddAttribute(49, "disabled", isWorking);
            builder.AddContent(50, "Browse");
            builder.CloseElement();
            builder.CloseElement();
            // This layout has no input box, so a path picked with Browse is shown as a hint line
            // instead.
            if (!string.IsNullOrEmpty(etabsPath))
            {
                AddSpan(builder, 51, "field-hint", etabsPath);
            }
        }

        if (!string.IsNullOrEmpty(etabsError))
        {
            AddSpan(builder, 52, "field-error", etabsError);
        }
        builder.CloseElement();

        // Export options
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "field-group");
        builder.AddMarkupContent(55, "<label class=\"field-label\">Export Options</label>");
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "export-options");

        // Elements parent
        AddOptionGroup(builder, 58, "Elements", ElementsAllChecked, ToggleAllElements, b =>
        {
            // Each AddOption pairs a flag with a setter lambda that writes the flag back.
            // Numbering restarts at 0 because these calls run inside the group's own
            // RenderFragment.
            AddOption(b, 0, "Beams", exportBeams, v => exportBeams = v);
            AddOption(b, 1, "Columns", exportColumns, v => exportColumns = v);
            AddOption(b, 2, "Slabs", exportSlabs, v => exportSlabs = v);
            AddOption(b, 3, "Walls", exportWalls, v => exportWalls = v);
        });

        // Frame Results parent
        AddOptionGroup(builder, 59, "Frame Results", FrameResultsAllChecked, ToggleAllFrameResults, b =>
        {
            AddOption(b, 0, "Beams", exportFrameResultBeams, v => exportFrameResultBeams = v);
            AddOption(b, 1, "Columns", exportFrameResultColumns, v => exportFrameResultColumns = v);
        });

        // Design Results parent
        AddOptionGroup(builder, 60, "Design Results", DesignResultsAllChecked, ToggleAllDesignResults, b =>
        {
            AddOption(b, 0, "Beams", exportDesignBeams, v => exportDesignBeams = v);
            AddOption(b, 1, "Columns", exportDesignColumns, v => exportDesignColumns = v);
            AddOption(b, 2, "Walls", exportDesignWalls, v => exportDesignWalls = v);
        });

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists the names collected by ExportStep1. Each checkbox's state is whether its name is in
    /// the matching selection set, and the group header toggles the whole list.
    /// </summary>
    private void BuildStep2(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field-group");
        builder.AddMarkupContent(2, "<label class=\"field-label\">Frame Results</label>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "export-options");

        // Load Cases
        AddOptionGroup(builder, 5, "Load Cases", FrameResultCasesAllChecked, ToggleAllFrameResultCases, b =>
        {
            // Every item uses sequence 0, which is normal inside a loop. Without @key, the diff
            // matches items by position in the list.
            foreach (var name in availableLoadCases)
            {
                // The foreach variable is fresh on each iteration, so each lambda toggles its own
                // name and not the last one in the list.
                AddSelectableItem(b, 0, name, selectedFrameResultCases.Contains(name),
                    selected => ToggleFrameResultCase(name, selected));
            }
        });

        // Load Combinations
        AddOptionGroup(builder, 6, "Load Combinations", FrameResultCombosAllChecked, ToggleAllFrameResultCombos, b =>
        {
            foreach (var name in availableLoadCombinations)
            {
                AddSelectableItem(b, 0, name, selectedFrameResultCombos.Contains(name),
                    selected => ToggleFrameResultCombo(name, selected));
            }
        });

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits, in order: the progress block while working, the success box, the error line, the
    /// warnings block, and then the Load Model button on step 1 or Back plus Export Results on step
    /// 2.
    /// </summary>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "export-row");

        if (isWorking)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "progress-block");

            // Overall progress
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "progress-header");
            AddSpan(builder, 6, "progress-label", overallLabel);
            // OverallPct is an integer percentage of overallStep over overallTotal; the fill div's
            // width below uses the same value.
            AddSpan(builder, 7, "progress-pct", $"{OverallPct}%");
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "progress-track");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "progress-fill");
            builder.AddAttribute(12, "style", "width: " + OverallPct + "%");
            builder.CloseElement();
            builder.CloseElement();

            // Per-step progress
            if (stepTotal > 0)
            {
                // The inner bar appears only after a progress report carries a non-zero StepTotal.
                // Both run methods reset it to 0, so a new run starts with just the overall bar.
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "progress-header progress-step-header");
                AddSpan(builder, 15, "progress-label progress-step-label", $"{stepTotal} items");
                AddSpan(builder, 16, "progress-pct progress-step-pct", $"{StepPct}%");
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "progress-track progress-track-step");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "progress-fill progress-fill-step");
                builder.AddAttribute(21, "style", "width: " + StepPct + "%");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // Shown after any successful ExportStep2, whether it was called from RunStep1 or RunStep2,
        // because both set step back to 1.
        if (!string.IsNullOrEmpty(exportSuccessPath))
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "export-success");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "export-success-header");
            builder.AddMarkupContent(26, "<span class=\"export-success-title\">Export successful</span>");
            builder.OpenElement(27, "button");
            builder.AddAttribute(28, "class", "btn-open-folder");
            builder.AddAttribute(29, "title", "Open folder");
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenExportFolder));
            builder.AddMarkupContent(31, OpenFolderMarkup);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "export-success-path");
            builder.AddContent(34, exportSuccessPath);
            builder.CloseElement();
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(exportError))
        {
            AddSpan(builder, 35, "field-error", exportError);
        }

        if (!string.IsNullOrEmpty(exportWarnings))
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "export-warnings");
            builder.AddMarkupContent(38, "<div class=\"export-warnings-title\">Completed with warnings:</div>");
            builder.OpenElement(39, "pre");
            builder.AddAttribute(40, "class", "export-warnings-body");
            builder.AddContent(41, exportWarnings);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Only one of these two button sets exists at a time, chosen by step.
        if (step == 1)
        {
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "btn btn-export");
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunStep1));
            builder.AddAttribute(45, "disabled", isWorking);
            builder.AddContent(46, isWorking ? "Loading..." : "Load Model");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "step2-actions");
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "btn btn-secondary btn-back");
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToStep1));
            builder.AddAttribute(52, "disabled", isWorking);
            builder.AddContent(53, "Back");
            builder.CloseElement();
            builder.OpenElement(54, "button");
            builder.AddAttribute(55, "class", "btn btn-export");
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunStep2));
            builder.AddAttribute(57, "disabled", isWorking);
            builder.AddContent(58, isWorking ? "Exporting..." : "Export Results");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps the span in its own region so callers can place it with any single sequence number;
    /// several call sites above use different numbers.
    /// </summary>
    private static void AddSpan(RenderTreeBuilder builder, int sequence, string cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The caller computes the parent's checked value and supplies toggleAll to set every child.
    /// Creating the callback with this as receiver makes the component re-render after the handler,
    /// so the children then show the new values.
    /// </summary>
    private void AddOptionGroup(RenderTreeBuilder builder, int sequence, string title, bool allChecked,
        Action<ChangeEventArgs> toggleAll, RenderFragment children)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "option-group");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "option-group-header");
        builder.OpenElement(4, "input");
        builder.AddAttribute(5, "type", "checkbox");
        builder.AddAttribute(6, "class", "option-checkbox");
        builder.AddAttribute(7, "checked", allChecked);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, toggleAll));
        builder.CloseElement();
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "option-group-title");
        builder.AddContent(11, title);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "option-children");
        builder.AddContent(14, children);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void AddOption(RenderTreeBuilder builder, int sequence, string text, bool value, Action<bool> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "option-item");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "option-checkbox");
        builder.AddAttribute(5, "checked", BindConverter.FormatValue(value));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.AddContent(8, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// One-way checked value plus an explicit handler. The event value is cast to bool, and a null
    /// value counts as unchecked before toggle runs.
    /// </summary>
    private void AddSelectableItem(RenderTreeBuilder builder, int sequence, string name, bool isChecked, Action<bool> toggle)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "option-item");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "option-checkbox");
        builder.AddAttribute(5, "checked", isChecked);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => toggle((bool)(e.Value ?? false))));
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.AddContent(8, name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Chained assignment sets every child flag to the parent checkbox's new state; the other two
    /// ToggleAll methods below work the same way.
    /// </summary>
    private void ToggleAllElements(ChangeEventArgs e)
    {
        var v = (bool)(e.Value ?? false);
        exportBeams = exportColumns = exportSlabs = exportWalls = v;
    }

    private void ToggleAllFrameResults(ChangeEventArgs e)
    {
        var v = (bool)(e.Value ?? false);
        exportFrameResultBeams = exportFrameResultColumns = v;
    }

    private void ToggleAllDesignResults(ChangeEventArgs e)
    {
        var v = (bool)(e.Value ?? false);
        exportDesignBeams = exportDesignColumns = exportDesignWalls = v;
    }

    /// <summary>
    /// The Count guard matters because All on an empty list returns true; without it, an empty load
    /// case list would show the parent as checked.
    /// </summary>
    private bool FrameResultCasesAllChecked =>
        availableLoadCases.Count > 0 && availableLoadCases.All(lc => selectedFrameResultCases.Contains(lc));

    private bool FrameResultCombosAllChecked =>
        availableLoadCombinations.Count > 0 && availableLoadCombinations.All(lc => selectedFrameResultCombos.Contains(lc));

    private void ToggleFrameResultCase(string name, bool selected)
    {
        if (selected) selectedFrameResultCases.Add(name);
        else selectedFrameResultCases.Remove(name);
    }

    /// <summary>
    /// Checking adds every available case, and the HashSet skips names already present. Unchecking
    /// clears the whole set, including any name not in the current list.
    /// </summary>
    private void ToggleAllFrameResultCases(ChangeEventArgs e)
    {
        var v = (bool)(e.Value ?? false);
        if (v)
            foreach (var lc in availableLoadCases) selectedFrameResultCases.Add(lc);
        else
            selectedFrameResultCases.Clear();
    }

    private void ToggleFrameResultCombo(string name, bool selected)
    {
        if (selected) selectedFrameResultCombos.Add(name);
        else selectedFrameResultCombos.Remove(name);
    }

    /// <summary>
    /// Same behaviour as the load case toggle, applied to combinations.
    /// </summary>
    private void ToggleAllFrameResultCombos(ChangeEventArgs e)
    {
        var v = (bool)(e.Value ?? false);
        if (v)
            foreach (var lc in availableLoadCombinations) selectedFrameResultCombos.Add(lc);
        else
            selectedFrameResultCombos.Clear();
    }

    // Progress
    private string overallLabel = string.Empty;
    private int overallStep;
    /// <summary>
    /// Starts at 1, and both run methods reset it to 1, so the bar reads 0% until the first
    /// progress report arrives.
    /// </summary>
    private int overallTotal = 1;
    private int stepValue;
    private int stepTotal;

    /// <summary>
    /// Integer division: overallStep 2 of overallTotal 3 gives 200 / 3 = 66. A zero total yields 0
    /// instead of dividing by zero.
    /// </summary>
    private int OverallPct => overallTotal > 0 ? overallStep * 100 / overallTotal : 0;
    /// <summary>
    /// Same rule for the inner bar: for example, stepValue 7 of stepTotal 20 gives 700 / 20 = 35.
    /// </summary>
    private int StepPct => stepTotal > 0 ? stepValue * 100 / stepTotal : 0;

    // Detected ETABS installations
    private List<EtabsInstallation> installations = new();

    /// <summary>
    /// Runs once before the first render, and FindInstallations is called synchronously. The first
    /// result becomes etabsPath, which matches the dropdown's first option when several are found.
    /// </summary>
    protected override void OnInitialized()
    {
        installations = EtabsConfig.FindInstallations();
        isSearching = false;
        if (installations.Count >= 1)
        {
            etabsPath = installations[0].ExecutablePath;
        }
    }

    /// <summary>
    /// Progress&lt;T&gt; captures the synchronization context that exists when it is created, so
    /// reports raised inside Task.Run are posted back to it. InvokeAsync makes sure StateHasChanged
    /// runs on the renderer's dispatcher. Each report overwrites all five progress fields.
    /// </summary>
    private IProgress<BrisaRex.CSI.ExportProgress> MakeProgress() => new Progress<BrisaRex.CSI.ExportProgress>(p =>
    {
        overallLabel = p.OverallLabel;
        overallStep = p.OverallStep;
        overallTotal = p.OverallTotal;
        stepValue = p.StepValue;
        stepTotal = p.StepTotal;
        InvokeAsync(StateHasChanged);
    });

    /// <summary>
    /// A null result, as when the picker is cancelled, leaves modelPath unchanged. Any exception
    /// from the picker becomes modelError, and nothing is rethrown.
    /// </summary>
    private async Task PickModelFile()
    {
        modelError = string.Empty;
        try
        {
            var result = await Microsoft.Maui.Storage.FilePicker.Default.PickAsync(new Microsoft.Maui.Storage.PickOptions
            {
                PickerTitle = "Select ETABS Model",
                FileTypes = new Microsoft.Maui.Storage.FilePickerFileType(
                    new Dictionary<Microsoft.Maui.Devices.DevicePlatform, IEnumerable<string>>
                    {
                        { Microsoft.Maui.Devices.DevicePlatform.WinUI, new[] { ".edb" } },
                        { Microsoft.Maui.Devices.DevicePlatform.MacCatalyst, new[] { "edb" } },
                        { Microsoft.Maui.Devices.DevicePlatform.iOS, new[] { "edb" } },
                        { Microsoft.Maui.Devices.DevicePlatform.Android, new[] { "application/octet-stream" } },
                    })
            });
            if (result is not null)
                modelPath = result.FullPath;
        }
        catch (Exception ex)
        {
            modelError = $"Could not open file picker: {ex.Message}";
        }
    }

    /// <summary>
    /// Filters are given only for WinUI and Mac Catalyst; as with the model picker, a cancelled
    /// pick keeps the current path.
    /// </summary>
    private async Task PickEtabsExe()
    {
        etabsError = string.Empty;
        try
        {
            var result = await Microsoft.Maui.Storage.FilePicker.Default.PickAsync(new Microsoft.Maui.Storage.PickOptions
            {
                PickerTitle = "Select ETABS Executable",
                FileTypes = new Microsoft.Maui.Storage.FilePickerFileType(
                    new Dictionary<Microsoft.Maui.Devices.DevicePlatform, IEnumerable<string>>
                    {
                        { Microsoft.Maui.Devices.DevicePlatform.WinUI, new[] { ".exe" } },
                        { Microsoft.Maui.Devices.DevicePlatform.MacCatalyst, new[] { "exe" } },
                    })
            });
            if (result is not null)
                etabsPath = result.FullPath;
        }
        catch (Exception ex)
        {
            etabsError = $"Could not open file picker: {ex.Message}";
        }
    }

    /// <summary>
    /// The event value is the chosen option's executable path; a null value leaves etabsPath empty,
    /// which ValidateInputs then reports.
    /// </summary>
    private void OnInstallationSelected(ChangeEventArgs e)
    {
        etabsPath = e.Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Clears all three messages, then checks the model path and the executable path in order. It
    /// stops at the first failure, so only one message shows. Whitespace-only paths count as
    /// missing, and File.Exists returns false for a directory as well as for an absent file.
    /// </summary>
    private bool ValidateInputs()
    {
        exportError = string.Empty;
        modelError = string.Empty;
        etabsError = string.Empty;

        if (string.IsNullOrWhiteSpace(modelPath))
        {
            modelError = "Please select an ETABS model file.";
            return false;
        }

        if (!File.Exists(modelPath))
        {
            modelError = "Model file not found. Please verify the path.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(etabsPath))
        {
            etabsError = "Please select the ETABS executable.";
            return false;
        }

        if (!File.Exists(etabsPath))
        {
            etabsError = "ETABS executable not found. Please verify the path.";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Set at the start of RunStep1 and RunStep2 and reset in their finally blocks, so the buttons
    /// re-enable even when a step throws.
    /// </summary>
    private bool isWorking = false;

    /// <summary>
    /// Validates, then resets progress and old results and calls StateHasChanged, so the disabled
    /// buttons and the progress bar appear before the long await.
    /// </summary>
    private async Task RunStep1()
    {
        if (!ValidateInputs()) return;

        isWorking = true;
        overallLabel = "Loading model...";
        overallStep = 0;
        overallTotal = 1;
        stepValue = 0;
        stepTotal = 0;
        exportWarnings = string.Empty;
        exportSuccessPath = string.Empty;
        StateHasChanged();

        try
        {
            var progress = MakeProgress();

            // Options captures the checkbox values as they are at this moment. Step 2 later adds
            // only the selected case and combination lists to the same Options object.
            var handler = new ETABSHandler(etabsPath)
            {
                Progress = progress,
                Options = new BrisaRex.CSI.ExportOptions
                {
                    ExportBeams = exportBeams,
                    ExportColumns = exportColumns,
                    ExportSlabs = exportSlabs,
                    ExportWalls = exportWalls,
                    ExportFrameResultBeams = exportFrameResultBeams,
                    ExportFrameResultColumns = exportFrameResultColumns,
                    ExportDesignBeams = exportDesignBeams,
                    ExportDesignColumns = exportDesignColumns,
                    ExportDesignWalls = exportDesignWalls
                }
            };

            // ExportStep1 runs on a pool thread, and a null or empty return counts as failure,
            // reported with ExportErrors. In that case _handler and the lists keep whatever an
            // earlier successful run stored.
            if (string.IsNullOrEmpty(await Task.Run(() => handler.ExportStep1(modelPath))))
            {
                exportError = $"Step 1 failed: {handler.ExportErrors}";
                return;
            }

            // The handler is stored only after success, so RunStep2 works on the handler that
            // loaded the current model.
            _handler = handler;
            availableLoadCases = handler.AvailableLoadCases.ToList();
            availableLoadCombinations = handler.AvailableLoadCombinations.ToList();
            // Every load case starts selected and no combinations do, which matches the default
            // state of the step 2 lists.
            selectedFrameResultCases = new HashSet<string>(availableLoadCases);
            selectedFrameResultCombos = new HashSet<string>();

            bool hasFrameResults = exportFrameResultBeams || exportFrameResultColumns;
            // With no frame results wanted, empty selections are passed and ExportStep2 runs at
            // once, so the page stays on step 1 and shows the outcome there.
            if (!hasFrameResults)
            {
                // No frame results — skip step 2 and run Step2 directly
                handler.Options.SelectedFrameResultLoadCases = new List<string>();
                handler.Options.SelectedFrameResultLoadCombinations = new List<string>();
                overallLabel = "Exporting results...";
                overallStep = 0;
                overallTotal = 1;
                stepValue = 0;
                stepTotal = 0;
                var path = await Task.Run(() => handler.ExportStep2());
                step = 1;
                exportSuccessPath = path;
                // Anything ExportErrors holds after ExportStep2 is shown as warnings alongside the
                // success box, not as a failure.
                exportWarnings = handler.ExportErrors;
            }
            else
            {
                step = 2;
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the handler constructor, ExportStep1 or ExportStep2 end up here;
            // step is not changed.
            exportError = $"Step 1 failed: {ex.Message}";
        }
        finally
        {
            // Runs after the early return for an empty ExportStep1 result too, so the buttons are
            // re-enabled and the error gets rendered.
            isWorking = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Uses the directory part of the success path and does nothing if it is empty or no longer
    /// exists. The folder is passed through ArgumentList as a single argument, so paths with spaces
    /// are quoted.
    /// </summary>
    private void OpenExportFolder()
    {
        var folder = Path.GetDirectoryName(exportSuccessPath);
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe") { ArgumentList = { folder } });
    }

    /// <summary>
    /// Clears the footer messages but keeps _handler, the name lists and the selections; the next
    /// RunStep1 rebuilds all of them.
    /// </summary>
    private void BackToStep1()
    {
        step = 1;
        exportError = string.Empty;
        exportWarnings = string.Empty;
        exportSuccessPath = string.Empty;
    }

    /// <summary>
    /// Does nothing if no model has been loaded. Otherwise it copies the current selections into
    /// the handler's options and runs ExportStep2 on a worker thread.
    /// </summary>
    private async Task RunStep2()
    {
        if (_handler is null) return;

        isWorking = true;
        overallLabel = "Exporting results...";
        overallStep = 0;
        overallTotal = 1;
        stepValue = 0;
        stepTotal = 0;
        StateHasChanged();

        exportError = string.Empty;
        exportWarnings = string.Empty;
        exportSuccessPath = string.Empty;

        try
        {
            // ToList makes new lists, so toggling checkboxes during the export does not change
            // what the handler received.
            _handler.Options.SelectedFrameResultLoadCases = selectedFrameResultCases.ToList();
            _handler.Options.SelectedFrameResultLoadCombinations = selectedFrameResultCombos.ToList();
            var path = await Task.Run(() => _handler.ExportStep2());

            var warnings = _handler.ExportErrors;

            // Always return to step 1 after export so the user sees the success message
            step = 1;
            exportSuccessPath = path;
            exportWarnings = warnings;
        }
        catch (Exception ex)
        {
            // On failure step stays 2, so the user can change the selection and retry with the
            // same loaded handler.
            exportError = $"Export failed: {ex.Message}";
        }
        finally
        {
            isWorking = false;
            StateHasChanged();
        }
    }
}
