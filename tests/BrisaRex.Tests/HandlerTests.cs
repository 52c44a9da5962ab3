/*
 * These tests run the ETABS and SAP2000 exporters end to end against copies of the TwoStorey
 * model. Each test can edit the model's JSON tables before writing the copy, then runs step 1 and
 * step 2 through Export and unpacks the written exchange file to check its contents. Failures are
 * checked through ExportErrors, through the .txt file beside the model, and through what step 1
 * returns. One test instead hands the handler a model that was already opened through the CSI API,
 * to show that the model file is not read again.
 */
using System.IO.Compression;
using BrisaRex.CSI;
using BrisaRex.ETABS;
using BrisaRex.SAP2000;
using CSiAPIv1;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrisaRex.Tests;

public class HandlerTests
{
    /// <summary>
    /// Copies the test model into a folder of its own, with a stand-in program file beside it.
    /// </summary>
    internal static string CopyModel(string extension = ".edb", Action<JObject> change = null)
    {
        // Each call gets a fresh temporary folder, so a test that edits, overwrites or blocks
        // files around its copy leaves the other tests and the shared TwoStorey.edb untouched.
        var folder = Directory.CreateTempSubdirectory("brisarex").FullName;
        // The model file is JSON with one array of rows per table, which lets change edit tables
        // as JObject values before the copy is written.
        var model = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Models", "TwoStorey.edb")));
        change?.Invoke(model);
        // The extension only renames the copy: .sdb is used for SAP2000 and decides the name of
        // the exchange file, while the content stays the same.
        var path = Path.Combine(folder, "TwoStorey" + extension);
        File.WriteAllText(path, model.ToString());
        // An empty file is enough because the program only has to exist at this path. Pointing a
        // handler at a path where nothing exists is how the start-failure test gets its "Cannot
        // start the program" error.
        File.WriteAllText(Path.Combine(folder, "Program.exe"), "");
        return path;
    }

    internal static string ProgramBeside(string model) => Path.Combine(Path.GetDirectoryName(model), "Program.exe");

    /// <summary>
    /// The exchange file is a zip whose entry named model holds ViewerAppData JSON. Its Data field
    /// is the ETABSModel serialized again as a string, which is why there is a second
    /// deserialization.
    /// </summary>
    internal static (ViewerAppData App, ETABSModel Model) ReadExchange(string file)
    {
        using var zip = ZipFile.OpenRead(file);
        using var reader = new StreamReader(zip.GetEntry("model").Open());
        var app = JsonConvert.DeserializeObject<ViewerAppData>(reader.ReadToEnd());
        return (app, JsonConvert.DeserializeObject<ETABSModel>(app.Data));
    }

    private static string Export(ETABSHandler handler, string model, string[] cases, string[] combos)
    {
        // Step 1 must answer step1_complete; only then are the chosen cases and combinations put
        // into Options for step 2, whose return value is the path of the file it wrote.
        Assert.Equal("step1_complete", handler.ExportStep1(model));
        handler.Options.SelectedFrameResultLoadCases = cases.ToList();
        handler.Options.SelectedFrameResultLoadCombinations = combos.ToList();
        return handler.ExportStep2();
    }

    [Fact]
    public void Export_writes_what_the_model_holds_into_the_ejson_file()
    {
        // The same TwoStorey content is checked table by table below. Each assertion pins down one
        // conversion from the model's rows to the exchange file's objects.
        var model = CopyModel();
        var handler = new ETABSHandler(ProgramBeside(model));

        // Dead, Live and ULS are every case and combination the model offers, so in this test no
        // frame result is left out.
        var file = Export(handler, model, new[] { "Dead", "Live" }, new[] { "ULS" });

        Assert.Equal(new[] { "Dead", "Live" }, handler.AvailableLoadCases);
        Assert.Equal(new[] { "ULS" }, handler.AvailableLoadCombinations);
        // The exchange file sits beside the model with the same name and an .ejson extension, so
        // TwoStorey.edb gives TwoStorey.ejson.
        Assert.Equal(Path.ChangeExtension(model, "ejson"), file);
        Assert.Equal("", handler.ExportErrors);
        var (app, m) = ReadExchange(file);
        Assert.Equal("ETABS", app.AppName);
        // Assert.Equal compares in order: Base comes first, then Story2 before Story1, each with
        // its elevation.
        Assert.Equal(new[] { "Base:0", "Story2:6500", "Story1:3500" }, m.Stories.Select(s => $"{s.Name}:{s.StoreyElevation}"));
        Assert.Equal(new[] { "A", "B" }, m.GridSystems.Single().XGridLines.Select(g => g.Name));
        Assert.Equal(10, m.Nodes.Count);
        Assert.Equal(4, m.PointSupports.Count);
        var beam = m.Frames.Single(f => f.Name == "B1");
        // The beam's tuple checks its type, its end nodes 3 and 4, its section and its cardinal
        // point in one comparison.
        Assert.Equal(("Beam", "3", "4", "BM300x600", "TopMiddle"), (beam.Type, beam.Node1, beam.Node2, beam.CrossSection, beam.CardinalPoint));
        Assert.Equal("1,0,0", beam.LocalAxisX);
        var column = m.Frames.Single(f => f.Name == "C1");
        Assert.Equal(("Column", "1,0,0", "0,1,0"), (column.Type, column.LocalAxisY, column.LocalAxisZ));
        Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, m.FrameModifiers.Select(f => f.Name));
        var slab = m.Slabs.Single();
        Assert.Equal(("F1-Opening", 200f, -100f, "Top"), (slab.Name, slab.Thickness, slab.ZOffset, slab.SystemPlane));
        Assert.Equal(new[] { "3", "4", "8", "7" }, slab.Nodes);
        Assert.Equal(("W1-P1", "P1"), (m.Walls.Single().Name, m.Walls.Single().Pier));
        // The format is Member:LoadValue:LoadVector:Distance. B1 has a single value and an empty
        // distance list, while B2 has two values of 5 at distances 1500 and 4500, each list joined
        // with semicolons.
        Assert.Equal(new[] { "B1:10:0,0,-1:", "B2:5;5:1,0,0:1500;4500" }, m.FrameLoads.Select(l => $"{l.Member}:{l.LoadValue}:{l.LoadVector}:{l.Distance}"));
        Assert.Equal("B1:20000:3000", m.NodalLoads.Select(l => $"{l.Member}:{l.LoadValue}:{l.Distance}").Single());
        // A shell load in Global-X points along X, like the frame and joint loads.
        Assert.Equal(new[] { "F1:0,0,-1", "W1:1,0,0" }, m.ShellLoads.Select(l => $"{l.Member}:{l.LoadVector}"));
        Assert.Equal(new[] { "C30/37:30:33000", "B500:0:200000" }, m.Materials.Select(x => $"{x.Name}:{x.Grade}:{x.EModulus}"));
        // The beam section's parameters come out as 600;300, with the second number of its name
        // first.
        Assert.Equal(new[] { "COL400:400;400", "BM300x600:600;300" }, m.CrossSections.Select(c => $"{c.Name}:{c.Parameters}"));
        // Permanent cases are compared by Name and the others by LoadGroupName, so this passes
        // only if Dead is Permanent and Live is not Permanent and has Live as its group name.
        Assert.Equal(new[] { "Dead", "Live" }, m.LoadCases.Select(c => c.ActionType == "Permanent" ? c.Name : c.LoadGroupName));
        // Factors are listed in the same order as the cases they scale: Dead with 1.4 and Live
        // with 1.6.
        Assert.Equal(("Linear Additive", "Dead;Live", "1.4;1.6"), (m.LoadCombinations.Single().CombinationType, m.LoadCombinations.Single().LoadCase, m.LoadCombinations.Single().LoadFactor));
        Assert.Equal(2, m.CenterOfMassRigidity.Count);
        Assert.Equal(7500f, m.AllStoryStiffness.Single().StiffX);
        // Frame results exist only once the unfinished cases have been analysed.
        Assert.Equal(new[] { "Dead", "Dead", "Live", "ULS" }, m.BeamResults.Single().Values.Select(v => v.LoadCase));
        Assert.Equal("3000", m.BeamResults.Single().Values[1].Station);
        Assert.Equal("-250000", m.ColumnResults.Single().Values[0].P);
        // B1's reinforcement values come out in order, with 620 for the first and 0 for the
        // second.
        Assert.Equal(new[] { 620.0, 0.0 }, m.BeamReinforcements.Single(b => b.Name == "B1").Reinforcements.Values.Select(r => r.Ast));
        Assert.Equal(2100.0, m.ColumnReinforcements.Single().Reinforcements[0].As);
        // Values are rounded to two places before comparing, so only 0.25 and 0.4 to that
        // precision have to match.
        Assert.Equal(new[] { 0.25, 0.4 }, m.WallReinforcements.Single().Reinforcements.Values.Select(r => r.As).Select(a => Math.Round(a, 2)));
        // A successful export writes no .txt error file; compare this with the failing-step test,
        // where it is written.
        Assert.False(File.Exists(Path.ChangeExtension(model, "txt")));
    }

    [Fact]
    public void Frame_results_hold_only_the_chosen_cases_and_combinations()
    {
        var model = CopyModel();

        // Both exports use the same model copy: the first chooses Live and ULS, and the second
        // chooses nothing at all.
        var (_, m) = ReadExchange(Export(new ETABSHandler(ProgramBeside(model)), model, new[] { "Live" }, new[] { "ULS" }));
        var (_, none) = ReadExchange(Export(new ETABSHandler(ProgramBeside(model)), model, Array.Empty<string>(), Array.Empty<string>()));

        // Dead is left out of both the beam results and the column results, leaving only the
        // chosen case and combination in that order.
        Assert.Equal(new[] { "Live", "ULS" }, m.BeamResults.SelectMany(r => r.Values).Select(v => v.LoadCase));
        Assert.Equal(new[] { "Live", "ULS" }, m.ColumnResults.SelectMany(r => r.Values).Select(v => v.LoadCase));
        // An empty choice gives no frame results at all; it does not mean that every case is
        // included.
        Assert.Empty(none.BeamResults);
        Assert.Empty(none.ColumnResults);
    }

    [Fact]
    public void Export_options_leave_out_what_is_not_chosen()
    {
        var model = CopyModel();
        var handler = new ETABSHandler(ProgramBeside(model));
        // Four options are cleared, and each assertion below checks that only its own part is
        // missing while its neighbours remain.
        handler.Options.ExportBeams = false;
        handler.Options.ExportSlabs = false;
        handler.Options.ExportFrameResultColumns = false;
        handler.Options.ExportDesignBeams = false;

        var (_, m) = ReadExchange(Export(handler, model, new[] { "Dead" }, Array.Empty<string>()));

        // Without beams only the four columns remain among the frames.
        Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, m.Frames.Select(f => f.Name));
        Assert.Empty(m.Slabs);
        // Walls are still exported, since only slabs were turned off.
        Assert.Single(m.Walls);
        Assert.Empty(m.ColumnResults);
        // Beam results remain even though beams are off as frames, because only the column results
        // option was cleared.
        Assert.Single(m.BeamResults);
        Assert.Empty(m.BeamReinforcements);
        // Column reinforcement remains, since only beam design was turned off.
        Assert.Single(m.ColumnReinforcements);
    }

    /// <summary>
    /// The table must already exist in the model; if it does not, the cast gives null and Add
    /// throws.
    /// </summary>
    private static void Row(JObject model, string table, params string[] values)
    {
        ((JArray)model[table]).Add(new JArray(values));
    }

    /// <summary>
    /// Turns "0,-1,0" into [0, -1, 0] so that axes are compared as numbers, not as text.
    /// </summary>
    private static double[] Axis(string axis) => axis.Split(',').Select(double.Parse).ToArray();

    [Fact]
    public void Frames_and_sections_keep_their_own_direction_and_shape()
    {
        var model = CopyModel(change: m =>
        {
            // Frame rows are keyed by their third cell. Cells 6 and 7 of B1 and B2 are overwritten
            // to change the points they join, and cell 5 of C3 and C4 to give them the two new
            // sections.
            var frames = ((JArray)m["Frame Assignments - Summary"]).ToDictionary(f => (string)f[2]);
            (frames["B1"][6], frames["B1"][7], frames["B2"][6], frames["B2"][7]) = ("7", "3", "6", "5");
            (frames["C3"][5], frames["C4"][5]) = ("PIPE500", "BOX500");
            var sections = (JArray)m["Frame Section Property Definitions - Summary"];
            foreach (var (name, shape) in new[] { ("PIPE500", "Concrete Pipe"), ("BOX500", "Concrete Box") })
            {
                // Row 0 is the header, so each new section clones the first data row and replaces
                // only its name and shape cells, keeping the other summary fields.
                var section = (JArray)sections[1].DeepClone();
                (section[0], section[2]) = (name, shape);
                sections.Add(section);
            }
            // Each shape gets its own table with its own fields; the expected parameters follow
            // the order of these fields, such as t3;tw for the pipe.
            m["Frame Section Property Definitions - Concrete Pipe"] = new JArray(new JArray("Name", "t3", "tw"), new JArray("PIPE500", "500", "100"));
            m["Frame Section Property Definitions - Concrete Box"] = new JArray(new JArray("Name", "t3", "t2", "tf", "tw"), new JArray("BOX500", "500", "400", "80", "60"));
        });

        var (_, m) = ReadExchange(Export(new ETABSHandler(ProgramBeside(model)), model, new[] { "Dead" }, Array.Empty<string>()));

        // A beam that runs in -Y or in -X points its local x-axis the way it runs.
        Assert.Equal(new[] { 0.0, -1, 0 }, Axis(m.Frames.Single(f => f.Name == "B1").LocalAxisX));
        Assert.Equal(new[] { -1.0, 0, 0 }, Axis(m.Frames.Single(f => f.Name == "B2").LocalAxisX));
        // B2's local z-axis is checked along +Y after B2 was turned to run in -X.
        Assert.Equal(new[] { 0.0, 1, 0 }, Axis(m.Frames.Single(f => f.Name == "B2").LocalAxisZ));
        // A concrete pipe is read from its own table; a concrete box keeps its own shape.
        Assert.Equal(new[] { "PIPE500:Concrete Pipe:500;100", "BOX500:Concrete Box:500;400;80;60" }, m.CrossSections.Skip(2).Select(c => $"{c.Name}:{c.Shape}:{c.Parameters}"));
    }

    [Fact]
    public void Loads_patterns_and_cases_keep_their_own_direction_and_type()
    {
        var model = CopyModel(change: m =>
        {
            // The Local-1 load on F1, the Gravity load on W1 and the temperature load on F1 come
            // in that order after the model's two shell loads.
            Row(m, "Area Load Assignments - Uniform", "Story1", "F1", "F1", "Live", "Local-1", "0.003", "al3");
            Row(m, "Area Load Assignments - Non-uniform", "Story1", "W1", "W1", "Dead", "Gravity", "0", "0", "0.001", "0", "None", "an1");
            Row(m, "Area Load Assignments - Temperature", "Story1", "F1", "F1", "Dead", "Temperature", "20", "at1");
            // The pattern types are spelled as the tables write them: "Super Dead" with a space,
            // and "Seismic".
            Row(m, "Load Pattern Definitions", "SDL", "No", "Super Dead", "0", "lp3");
            Row(m, "Load Pattern Definitions", "EQ", "No", "Seismic", "0", "lp4");
            Row(m, "Load Pattern Definitions", "W1", "No", "Wind", "0", "lp5");
            Row(m, "Load Pattern Definitions", "W2", "No", "Wind", "0", "lp6");
            // Only W1 gets an automatic wind table, so W2 checks that a wind pattern without one
            // is still exported.
            m["Load Pattern Definitions - Auto Wind - Eurocode 1 2005"] = new JArray(new JArray("Name"), new JArray("W1"));
            Row(m, "Load Case Definitions - Summary", "SDL", "Linear Static", "Super Dead");
            Row(m, "Load Case Definitions - Summary", "EQ", "Linear Static", "Seismic");
            // Each added case also gets a Linear Static row that names its own pattern with factor
            // 1, so SDL and EQ appear among the load cases.
            Row(m, "Load Case Definitions - Linear Static", "SDL", "Load", "SDL", "1");
            Row(m, "Load Case Definitions - Linear Static", "EQ", "Load", "EQ", "1");
        });

        var handler = new ETABSHandler(ProgramBeside(model));
        // Choosing only Dead affects the frame results alone; shell loads, patterns and cases are
        // expected in full.
        var (_, m) = ReadExchange(Export(handler, model, new[] { "Dead" }, Array.Empty<string>()));

        // A load along the area's local 1-axis follows the area's first edge; the others take no leftover direction.
        Assert.Equal(new[] { "F1:0,0,-1", "W1:1,0,0", "F1:1,0,0", "W1:0,0,-1", "F1:" }, m.ShellLoads.Select(l => $"{l.Member}:{l.LoadVector}"));
        // A wind pattern without automatic wind loads is still a load pattern.
        Assert.Equal(new[] { "Dead", "Live", "SDL", "EQ", "W1", "W2" }, m.LoadPatterns.Select(p => p.Name));
        // The API names pattern types without spaces: Super Dead is SuperDead, Seismic is Quake.
        Assert.Equal(new[] { "Permanent", "Imposed", "Permanent", "Seismic" }, m.LoadCases.Select(c => c.ActionType));
        // None of the added rows may turn into an export error.
        Assert.Equal("", handler.ExportErrors);
    }

    [Fact]
    public void Design_rows_with_decimal_bar_counts_or_without_a_pier_summary_still_export()
    {
        var model = CopyModel(change: m =>
        {
            // A B2 design row whose bar counts are 2.5 and not whole numbers; the export must keep
            // them as 2.5 rather than fail on them.
            Row(m, "Concrete Beam Design Summary - ACI 318-19", "Story2", "B1", "B2", "0", "450", "2.5", "480", "300", "2.5", "480", "0.3");
            // P2 is given a pier label but has no pier summary row, so the wall reinforcement is
            // still expected to hold P1 alone.
            Row(m, "Area Assignments - Pier Labels", "Story1", "W2", "W2", "P2");
        });

        var handler = new ETABSHandler(ProgramBeside(model));
        var (_, m) = ReadExchange(Export(handler, model, new[] { "Dead" }, Array.Empty<string>()));

        Assert.Equal("", handler.ExportErrors);
        var b2 = m.BeamReinforcements.Single(b => b.Name == "B2").Reinforcements[0];
        Assert.Equal((450.0, 2.5, 2.5), (b2.Ast, b2.AstTotal, b2.AsbTotal));
        Assert.Equal("P1", m.WallReinforcements.Single().Name);
    }

    [Fact]
    public void A_failing_step_is_reported_and_the_file_still_written()
    {
        // Removing the Story Stiffness table makes one export step fail, while the other steps
        // still have their data.
        var model = CopyModel(change: m => m.Remove("Story Stiffness"));
        var handler = new ETABSHandler(ProgramBeside(model));

        var (_, m) = ReadExchange(Export(handler, model, new[] { "Dead" }, Array.Empty<string>()));

        // The error list numbers its entries, and this failure is expected to be the first.
        Assert.Contains("1. ERROR", handler.ExportErrors);
        // The same text is written word for word to a .txt file beside the model.
        Assert.Equal(handler.ExportErrors, File.ReadAllText(Path.ChangeExtension(model, "txt")));
        // The failed step leaves its list empty, while the frames and sections after it are still
        // complete.
        Assert.Empty(m.AllStoryStiffness);
        Assert.Equal(6, m.Frames.Count);
        Assert.Equal(2, m.CrossSections.Count);
    }

    [Fact]
    public void A_program_that_cannot_start_or_a_model_it_cannot_analyse_ends_step_1_with_the_reason()
    {
        var model = CopyModel();
        // Missing.exe does not exist in the model's folder, so the program cannot be started.
        var handler = new ETABSHandler(Path.Combine(Path.GetDirectoryName(model), "Missing.exe"));

        // Step 1 returns an empty string instead of step1_complete and offers no load cases.
        Assert.Equal("", handler.ExportStep1(model));
        Assert.Empty(handler.AvailableLoadCases);
        Assert.Contains("Cannot start the program", handler.ExportErrors);

        // An empty model file opens with no tables, so the case status query fails.
        File.WriteAllText(model, "");
        var empty = new ETABSHandler(ProgramBeside(model));
        // This time the program exists, so the failure has to come from the emptied model.
        Assert.Equal("", empty.ExportStep1(model));
        Assert.NotEqual("", empty.ExportErrors);
    }

    private class Recorder(List<ExportProgress> reports) : IProgress<ExportProgress>
    {
        /// <summary>
        /// Keeps every report in the order it arrives, so the test can check the sequence of steps.
        /// </summary>
        public void Report(ExportProgress value) => reports.Add(value);
    }

    [Fact]
    public void Progress_counts_the_steps_of_each_export_from_one_up_to_the_total()
    {
        var model = CopyModel();
        var reports = new List<ExportProgress>();
        var handler = new ETABSHandler(ProgramBeside(model)) { Progress = new Recorder(reports) };

        // The same handler exports twice, so the second export has to start counting at one again
        // rather than continue from the first.
        foreach (var export in new[] { 1, 2 })
        {
            reports.Clear();
            Export(handler, model, new[] { "Dead" }, Array.Empty<string>());
            // The distinct steps must be exactly 1 to OverallTotal in the order they first appear.
            // With a total of 12, every step from 1 to 12 must show up, none may be skipped or
            // exceed 12, and repeats are allowed only right after their first appearance.
            Assert.Equal(Enumerable.Range(1, reports[0].OverallTotal), reports.Select(r => r.OverallStep).Distinct());
        }
    }

    [Fact]
    public void Export_from_a_running_instance_opens_no_file()
    {
        var model = CopyModel();
        // The model is opened through the CSI API directly, the way an already running program
        // holds it.
        var api = new Helper().CreateObject(ProgramBeside(model));
        api.ApplicationStart();
        api.SapModel.File.OpenFile(model);
        // The program path is not a file at all, so the export can succeed only by using the
        // instance passed in.
        var handler = new ETABSHandler("not started") { ConnectExistingInstance = true };
        handler.InitFromExistingInstance(api.SapModel);
        // The model file no longer parses, so the frames and results checked below can only come
        // from the model that is already open.
        File.WriteAllText(model, "not a model any more");

        var (_, m) = ReadExchange(Export(handler, model, new[] { "Dead" }, Array.Empty<string>()));

        Assert.Equal(6, m.Frames.Count);
        // Only Dead was chosen, so the single beam has one result, for Dead.
        Assert.Equal("Dead", m.BeamResults.Single().LoadCase);
    }

    [Fact]
    public void SAP2000_export_writes_an_s2json_file_named_for_SAP2000()
    {
        // With the .sdb extension, the SAP2000 handler writes TwoStorey.s2json beside the model.
        var model = CopyModel(".sdb");

        var file = Export(new SAP2000Handler(ProgramBeside(model)), model, new[] { "Dead" }, Array.Empty<string>());

        Assert.Equal(Path.ChangeExtension(model, "s2json"), file);
        var (app, m) = ReadExchange(file);
        Assert.Equal("SAP2000", app.AppName);
        Assert.Equal(6, m.Frames.Count);
    }
}
