/*
 * Fills an ETABSModel from a host application in two calls and writes it to disk, leaving each
 * export to subclasses through the abstract methods. ExportStep1 resets shared state, derives
 * ModelDirectory and ModelName, and runs Initialize, OpenFile, SetUnit and DesignModel; any
 * failure there returns an empty string. It then exports load groups, cases and combinations and
 * lists their names. ExportStep2 must follow, since it reuses the path and Errors set by
 * ExportStep1. It runs the remaining exports gated by Options, calls CloseApp and hands off to
 * WriteOutput. Exports go through RunStep, so one failure is logged while the rest continue.
 */
#pragma warning disable 8603, 8602, 8618

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Text;
using Newtonsoft.Json;

namespace BrisaRex.CSI
{
    public abstract class BaseHandler
    {
        /// <summary>
        /// Label and step number of the latest ReportOverall call. ReportStepProgress repeats them
        /// so that step-level reports stay tied to the current overall step.
        /// </summary>
        private string _currentLabel = string.Empty;
        private int _overallStep = 0;

        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void Initialize();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void SetUnit();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void DesignModel();
        /// <summary>
        /// Required to override
        /// </summary>
        public abstract void CloseApp();
        /// <summary>
        /// Required to override
        /// </summary>
        /// <param name="filename"></param>
        protected abstract void OpenFile(string filename);
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportGrid();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportStorey();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportMaterial();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportCrossSection();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportPointConnection();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportPointSupports();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportShellSupports();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportFrames();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportShells();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportCurveAction();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportPointAction();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportSurfaceAction();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportLoadGroup();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportLoadCase();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportLoadCombination();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportPointReaction();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportFrameResult();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportSurfaceResult();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportReinforcement();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportStoryStiffness();
        /// <summary>
        /// Required to override
        /// </summary>
        protected abstract void ExportCenterMassRigidity();
        /// <summary>
        /// ETABS Model
        /// </summary>
        public ETABSModel Model { get; set; }
        /// <summary>
        /// Export Options
        /// </summary>
        public ExportOptions Options { get; set; }
        /// <summary>
        /// Connect to existing ETABS instance without opening a new file
        /// </summary>
        public bool ConnectExistingInstance { get; set; } = false;
        /// <summary>
        /// Created fresh in ExportStep1 and null before that; ExportErrors, RunStep and WriteOutput
        /// read it with ?. and so cope with the null.
        /// </summary>
        protected StringBuilder Errors { get; set; }

        /// <summary>
        /// Errors that occurred during export
        /// </summary>
        public string ExportErrors => Errors?.ToString() ?? string.Empty;
        /// <summary>
        /// Progress reporter for export operations
        /// </summary>
        public IProgress<ExportProgress> Progress { get; set; }
        /// <summary>
        /// The total number of overall export steps
        /// </summary>
        private const int OverallTotal = 24;

        /// <summary>
        /// Advances the overall progress and reports the new step label
        /// </summary>
        protected void ReportOverall(string label)
        {
            // _overallStep is reset only in ExportStep1, so ExportStep2 keeps counting on from
            // where step 1 stopped. With a file opened and every option on, the calls reach the
            // total of 24: seven in ExportStep1 and seventeen in ExportStep2. A connected instance
            // or disabled options leave the final count lower.
            _overallStep++;
            _currentLabel = label;
            Progress?.Report(new ExportProgress(
                OverallLabel: label,
                OverallStep: _overallStep,
                OverallTotal: OverallTotal,
                StepLabel: string.Empty,
                StepValue: 0,
                StepTotal: 0
            ));
        }

        /// <summary>
        /// Reports progress for the step-specific progress bar
        /// </summary>
        protected void ReportStepProgress(int value, int total)
        {
            // Reuses the overall label and step from the last ReportOverall call and sends an
            // empty StepLabel. Value and total pass through as given, so item 3 of 10 is reported
            // as StepValue 3, StepTotal 10.
            Progress?.Report(new ExportProgress(
                OverallLabel: _currentLabel,
                OverallStep: _overallStep,
                OverallTotal: OverallTotal,
                StepLabel: string.Empty,
                StepValue: value,
                StepTotal: total
            ));
        }

        /// <summary>
        /// Static, so every handler instance shares them and each ExportStep1 overwrites them;
        /// ModelName is the file name without its last extension.
        /// </summary>
        public static string ModelDirectory { get; set; }
        public static string ModelName { get; set; }
        /// <summary>
        /// WriteOutput compares this with "ETABS" to pick the exchange extension; any other value
        /// yields s2json.
        /// </summary>
        protected string AppName = "ETABS";
        /// <summary>
        /// Numbers the error blocks RunStep writes. Only ExportStep1 resets it, so the numbering
        /// continues through ExportStep2.
        /// </summary>
        private int _errorcount;
        /// <summary>
        /// Static dictionaries shared by every handler instance; nothing in this class assigns or
        /// clears them.
        /// </summary>
        public static Dictionary<string, Node> PointCollection;
        public static Dictionary<string, FrameMember> CurveCollection;
        public static Dictionary<string, CrossSection> CrossCollection;
        /// <summary>
        /// Replaced with an empty dictionary at the start of each ExportStep2; nothing here reads
        /// it.
        /// </summary>
        protected Dictionary<string, bool> CrossSections { get; set; }

        /// <summary>
        /// Available Load Cases for result selection (populated after Step1)
        /// </summary>
        public List<string> AvailableLoadCases { get; private set; } = new();
        /// <summary>
        /// Available Load Combinations for result selection (populated after Step1)
        /// </summary>
        public List<string> AvailableLoadCombinations { get; private set; } = new();

        /// <summary>
        /// Set by ExportStep1 and read by ExportStep2, which takes no path of its own; before the
        /// first ExportStep1 it is the empty string.
        /// </summary>
        private string _pendingFilename = string.Empty;

        /// <summary>
        /// Returns "step1_complete" on success, or an empty string if Initialize, OpenFile, SetUnit
        /// or DesignModel throws. In that case only the exception message goes to Errors, no output
        /// file is written, and the load case lists stay empty. Failures in the three load exports
        /// are logged by RunStep and do not stop the method.
        /// </summary>
        public string ExportStep1(string filename)
        {
            Errors = new StringBuilder();
            _pendingFilename = filename;
            AvailableLoadCases.Clear();
            AvailableLoadCombinations.Clear();
            var info = new FileInfo(filename);
            ModelDirectory = info.DirectoryName;
            // Splits the file name on dots and drops empty pieces; the loop then rejoins all but
            // the last piece. For "tower.v2.dat" the pieces are tower, v2 and dat, so ModelName
            // becomes "tower.v2". A name with no dot gives an empty ModelName.
            var file = info.Name.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            ModelName = "";
            _errorcount = 0;
            _overallStep = 0;
            for (int i = 0; i < file.Length - 1; i++)
            {
                if (ModelName != "")
                {
                    ModelName += ".";
                }
                ModelName += file[i];
            }
            Model = new ETABSModel();
            try
            {
                ReportOverall("Initializing...");
                Initialize();
            }
            catch (Exception ex) { Errors.AppendLine(ex.Message); return string.Empty; }

            try
            {
                // With ConnectExistingInstance set, no file is opened and that progress step is
                // skipped, but SetUnit still runs. The filename is still used later for the output
                // paths.
                if (!ConnectExistingInstance)
                {
                    ReportOverall("Opening File...");
                    OpenFile(filename);
                }
                SetUnit();
            }
            catch (Exception ex) { Errors.AppendLine(ex.Message); return string.Empty; }

            try
            {
                ReportOverall("Check for Analysed Models...");
                DesignModel();
            }
            catch (Exception ex) { Errors.AppendLine(ex.Message); return string.Empty; }

            // The two lines after these steps read Model.LoadCases and Model.LoadCombinations, so
            // these exports must run first.
            RunStep(() => { ReportOverall("Load Groups..."); ExportLoadGroup(); });
            RunStep(() => { ReportOverall("Load Cases..."); ExportLoadCase(); });
            RunStep(() => { ReportOverall("Load Combinations..."); ExportLoadCombination(); });

            // Populate available load cases
            AvailableLoadCases.AddRange(Model.LoadCases.Select(lc => lc.Name).Distinct());
            // Distinct keeps one copy of a repeated name. Both lists were cleared at the start of
            // the method, so they hold only this run's names.
            AvailableLoadCombinations.AddRange(Model.LoadCombinations.Select(lc => lc.Name).Distinct());

            ReportOverall("Ready for Step 2...");
            return "step1_complete";
        }

        /// <summary>
        /// Does not reset Errors, _errorcount or _overallStep, so its errors and progress steps are
        /// appended to those of step 1. Returns whatever path WriteOutput produced.
        /// </summary>
        public string ExportStep2()
        {
            var filename = _pendingFilename;
            var info = new FileInfo(filename);
            CrossSections = new Dictionary<string, bool>();

            RunStep(() => { ReportOverall("Grids..."); ExportGrid(); });
            RunStep(() => { ReportOverall("Storeys..."); ExportStorey(); });
            RunStep(() => { ReportOverall("Joint Connections..."); ExportPointConnection(); });
            RunStep(() => { ReportOverall("Joint Supports..."); ExportPointSupports(); });
            // Options.Area gates shell supports, shell members and shell actions, and
            // Options.Frames gates frame members and frame actions. Steps with no if around them
            // always run.
            if (Options.Area)
            {
                RunStep(() => { ReportOverall("Shell Supports..."); ExportShellSupports(); });
            }
            if (Options.Frames)
            {
                RunStep(() => { ReportOverall("Frame Members..."); ExportFrames(); });
            }
            if (Options.Area)
            {
                RunStep(() => { ReportOverall("Shell Members..."); ExportShells(); });
            }
            if (Options.Frames)
            {
                RunStep(() => { ReportOverall("Frame Actions..."); ExportCurveAction(); });
            }
            RunStep(() => { ReportOverall("Materials..."); ExportMaterial(); });
            RunStep(() => { ReportOverall("Cross Sections..."); ExportCrossSection(); });
            RunStep(() => { ReportOverall("Center of Mass and Rigidity..."); ExportCenterMassRigidity(); });
            RunStep(() => { ReportOverall("Story Stiffness..."); ExportStoryStiffness(); });
            RunStep(() => { ReportOverall("Joint Actions..."); ExportPointAction(); });
            if (Options.Area)
            {
                RunStep(() => { ReportOverall("Shell Actions..."); ExportSurfaceAction(); });
            }
            // Frame results run if either the beam or the column option is set, and reinforcement
            // runs if any of the three design options is set.
            if (Options.ExportFrameResultBeams || Options.ExportFrameResultColumns)
            {
                RunStep(() => { ReportOverall("Frame Results..."); ExportFrameResult(); });
            }
            if (Options.ExportDesignBeams || Options.ExportDesignColumns || Options.ExportDesignWalls)
            {
                RunStep(() => { ReportOverall("Export Reinforcements..."); ExportReinforcement(); });
            }

            ReportOverall("Finishing...");
            // CloseApp is not wrapped in RunStep, so an exception from it leaves ExportStep2
            // before WriteOutput and no output file is written.
            CloseApp();

            return WriteOutput(filename, info);
        }

        /// <summary>
        /// Catches any exception from one export and appends a numbered block with its message and
        /// stack trace to Errors. It then returns normally, so the next step still runs; after
        /// ExportStep1 resets the counter, the first failure is headed "1. ERROR".
        /// </summary>
        private void RunStep(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _errorcount++;
                Errors?.AppendLine($"-------------- {_errorcount}. ERROR --------------");
                Errors?.AppendLine(ex.Message);
                Errors?.AppendLine(ex.StackTrace);
                Errors?.AppendLine("-------------- END --------------");
                Errors?.AppendLine();
            }
        }

        /// <summary>
        /// Writes files beside the input, named from its full path: a .txt error log when Errors
        /// has content, a .json holding the model, and a zip exchange file that takes in the JSON.
        /// Returns the zip path, or the JSON path if zipping throws.
        /// </summary>
        private string WriteOutput(string filename, FileInfo info)
        {
            if (Errors?.Length > 0)
            {
                File.WriteAllText(Path.ChangeExtension(info.FullName, "txt"), Errors.ToString());
            }

            // Data holds the model already serialized to a JSON string, so the outer serialization
            // stores it as one escaped string value, not as a nested object.
            var appData = new ViewerAppData()
            {
                AppName = AppName,
                AppVersion = "1.0.0",
                Data = JsonConvert.SerializeObject(Model)
            };

            var file = Path.ChangeExtension(info.FullName, "json");
            File.WriteAllText(file, JsonConvert.SerializeObject(appData));

            var fileExtension = AppName == "ETABS" ? "ejson" : "s2json";
            // ChangeExtension with an empty string keeps the trailing dot, so tower.v2.dat becomes
            // tower.v2., and appending the extension gives tower.v2.ejson.
            var exchangefile = Path.ChangeExtension(info.FullName, "") + fileExtension;

            // Any exception while deleting, creating or filling the zip falls back to returning
            // the JSON path.
            try
            {
                // ZipArchiveMode.Create opens the file as new and fails if it already exists, so
                // an exchange file left by an earlier run is removed first.
                if (File.Exists(exchangefile))
                {
                    File.Delete(exchangefile);
                }

                using (var archive = ZipFile.Open(exchangefile, ZipArchiveMode.Create))
                {
                    // The JSON goes in as a single entry named "model". After it is copied in, the
                    // loose .json file is deleted and the zip path is returned.
                    archive.CreateEntryFromFile(file, "model", CompressionLevel.Optimal);
                    File.Delete(file);
                    return exchangefile;
                }
            }
            catch { return file; }
        }

        /// <summary>
        /// Computes three unit direction vectors for a member running from point1 to point2. Each
        /// is written as an "x,y,z" string rounded to three decimals into the ref arguments, and
        /// their incoming values are ignored.
        /// </summary>
        protected void GenerateLocalAxis(Vector3 point1, Vector3 point2, ref string xAxis, ref string yAxis, ref string zAxis)
        {
            var ori = point1;

            // H is the plan length. phi below is the member's plan angle and psi its slope above
            // the horizontal.
            double H = Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
            double phi = 0;

            // When the ends share an X, phi falls back to ±π/2; when they share both X and Y, it
            // stays 0.
            if (point2.X - point1.X != 0)
            {
                phi = Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            }
            else if (point2.Y - point1.Y != 0)
            {
                phi = Math.Sign(point2.Y - point1.Y) * Math.PI / 2;
            }

            // For a vertical member H is 0, so the double division gives ±infinity and Atan
            // returns ±π/2.
            double psi = Math.Atan((point2.Z - point1.Z) / H);

            // Rotating the unit X vector by psi about Y, then by phi about Z, gives (cos phi cos
            // psi, sin phi cos psi, sin psi), the member direction. For point1 (0,0,0) and point2
            // (3,4,0), H = 5, psi = 0 and phi = atan2(4,3), so xAxis is 0.6,0.8,0.
            var line = new Line3D(0, 0, 0, 1, 0, 0);
            line.RotateAlongY(0, 0, (float)psi);
            line.RotateAlongZ(0, 0, (float)phi);

            var pointx = ori.X + line.Point2.X;
            var pointy = ori.Y + line.Point2.Y;
            var pointz = ori.Z + line.Point2.Z;

            // Adding ori and then subtracting it leaves the rotated end point itself, so v1 is
            // that unit vector up to float rounding.
            var v1 = Vector3.Normalize(new Vector3(pointx, pointy, pointz) - ori);

            xAxis = $"{Math.Round(v1.X, 3)},{Math.Round(v1.Y, 3)},{Math.Round(v1.Z, 3)}";

            // Tilting a further π/2 gives (−sin psi cos phi, −sin psi sin phi, cos psi), square to
            // the member in its vertical plane; for the horizontal example this is the vector
            // (0,0,1).
            line = new Line3D(0, 0, 0, 1, 0, 0);
            line.RotateAlongY(0, 0, (float)(psi + Math.PI / 2));
            line.RotateAlongZ(0, 0, (float)phi);

            pointx = ori.X + line.Point2.X;
            pointy = ori.Y + line.Point2.Y;
            pointz = ori.Z + line.Point2.Z;

            v1 = Vector3.Normalize(new Vector3(pointx, pointy, pointz) - ori);

            yAxis = $"{Math.Round(v1.X, 3)},{Math.Round(v1.Y, 3)},{Math.Round(v1.Z, 3)}";

            // Rotating only about Z by phi − π/2 gives the horizontal vector (sin phi, −cos phi,
            // 0), at right angles to the member in plan; for the example this is 0.8,−0.6,0.
            line = new Line3D(0, 0, 0, 1, 0, 0);
            line.RotateAlongZ(0, 0, (float)(phi - Math.PI / 2));

            pointx = ori.X + line.Point2.X;
            pointy = ori.Y + line.Point2.Y;
            pointz = ori.Z + line.Point2.Z;

            v1 = Vector3.Normalize(new Vector3(pointx, pointy, pointz) - ori);

            zAxis = $"{Math.Round(v1.X, 3)},{Math.Round(v1.Y, 3)},{Math.Round(v1.Z, 3)}";

            var check = 0.01;
            // Ends within 0.01 of each other in both X and Y count as vertical. The y and z axes
            // are then set to global X and Y, while the computed x axis is kept.
            if (Math.Abs(point2.X - point1.X) < check && Math.Abs(point2.Y - point1.Y) < check)
            {
                yAxis = "1,0,0";
                zAxis = "0,1,0";
            }
        }
    }
}
