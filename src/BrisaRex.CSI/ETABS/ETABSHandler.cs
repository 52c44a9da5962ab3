/*
 * Reads a structural model from a running ETABS instance through the CSI API and copies grids,
 * stories, materials, sections, members, supports, loads, load cases, combinations, analysis
 * results and design reinforcement into the inherited Model collections. Most export overrides
 * follow one pattern: fetch a database table with GetTableForDisplayArray, locate columns by
 * header name or fixed offset, read cells from the flat row-major array, replace null cells with
 * "" or "0", and add model objects; others query the object API item by item. SAPModel is the
 * shared state: Initialize sets it unless InitFromExistingInstance already did, so every other
 * method needs one of those first. ExportFrames records each used section name in CrossSections,
 * and ExportCrossSection exports only those names, so frames must be exported before sections.
 */
using CSiAPIv1;
using BrisaRex.CSI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BrisaRex.ETABS
{
    /// <summary>
    /// Handler whose overrides fill the inherited Model from an ETABS model. The inherited members
    /// it relies on are Model, Options, CrossSections, AppName and ReportStepProgress. Every read
    /// goes through SAPModel, so no override can run before Initialize or InitFromExistingInstance
    /// has set that handle, and SetUnit should run before the exports so that every value they read
    /// comes in the same units.
    /// </summary>
    public class ETABSHandler : BaseHandler
    {
        /// <summary>
        /// API root object assigned by CreateObject. It stays null when the model was attached
        /// through InitFromExistingInstance, which is why CloseApp reaches it through a
        /// null-conditional call and then exits nothing.
        /// </summary>
        protected cOAPI APIObject;
        /// <summary>
        /// Model handle that every export reads through. Initialize assigns it only while it is
        /// still null, so a handle passed to InitFromExistingInstance is kept as it is and no new
        /// application is started or attached.
        /// </summary>
        protected cSapModel SAPModel;
        /// <summary>
        /// Executable path handed to the helper in CreateObject; no other method in this class
        /// reads it.
        /// </summary>
        protected string ETABSPath { get; set; }
        
        /// <summary>
        /// Stores the executable path, sets the application name and starts with a fresh
        /// ExportOptions. No API object is created here; that waits for Initialize, so constructing
        /// a handler does not launch anything.
        /// </summary>
        public ETABSHandler(string etabsPath)
        {
            ETABSPath = etabsPath;
            AppName = "ETABS";
            // Options starts as a new ExportOptions, so the export flags and the selected result
            // case and combination lists begin at that type's defaults until a caller changes them
            // before the export runs.
            Options = new ExportOptions();
        }
        /// <summary>
        /// Starts a new application instance only on the first call, because once SAPModel is set
        /// later calls do nothing. The order of the three steps matters: ApplicationStart needs the
        /// APIObject that CreateObject assigns, and SapModel is read from that started object.
        /// </summary>
        protected override void Initialize()
        {
            // A handle supplied by InitFromExistingInstance also makes this test false, so
            // attaching to a model that is already open skips CreateObject and ApplicationStart
            // entirely and leaves APIObject unset.
            if (SAPModel == null)
            {
                // create API helper object
                CreateObject();

                // start application
                APIObject.ApplicationStart();

                // create SapModel object
                SAPModel = APIObject.SapModel;
            }            
        }

        /// <summary>
        /// Attaches to a model handle obtained elsewhere. APIObject is left untouched, so after
        /// this call CloseApp exits no application unless CreateObject had already run on this
        /// handler.
        /// </summary>
        public void InitFromExistingInstance(cSapModel SAPModel)
        {
            this.SAPModel = SAPModel;
        }

        /// <summary>
        /// Runs the whole analysis only when at least one load case reports a status other than
        /// Finished; a model whose cases are all finished is left as it is. No design command is
        /// issued here, since ExportReinforcement starts concrete design itself.
        /// </summary>
        protected override void DesignModel()
        {
            try
            {
                bool allAnalyzed = true;
                int count = 0;
                string[] names = null;
                int[] status = null;

                // GetCaseStatus fills parallel arrays of case names and status codes, and count
                // says how many entries are valid. With zero cases the loop below does not run,
                // allAnalyzed stays true, and no analysis is started.
                SAPModel.Analyze.GetCaseStatus(ref count, ref names, ref status);

                // Stops at the first case that is not Finished; a single such case is enough to
                // rerun the analysis for all cases.
                for (int i = 0; i < count; i++)
                {
                    if (status[i] != (int)eCaseStatus.Finished)
                    {
                        allAnalyzed = false;
                        break;
                    }
                }
                // If not all analyzed, run the analysis
                if (!allAnalyzed)
                {
                    // Progress is reported as 0 of 2 before RunAnalysis and 2 of 2 after it
                    // returns; no intermediate value is reported while the analysis runs.
                    ReportStepProgress(0, 2);
                    SAPModel.Analyze.RunAnalysis();
                    ReportStepProgress(2, 2);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Virtual so a derived handler can obtain the API object another way. Initialize calls it
        /// before ApplicationStart and relies on it to assign APIObject; an override that leaves
        /// APIObject null would make that start call fail.
        /// </summary>
        protected virtual void CreateObject()
        {
            // create API helper object
            cHelper helper = new Helper();
            // Creates the API object for the executable found at ETABSPath; the application itself
            // is launched afterwards by ApplicationStart in Initialize.
            APIObject = helper.CreateObject(ETABSPath);
        }        
        /// <summary>
        /// Exits the application with the false argument, asking it not to save the model. The
        /// null-conditional turns this into a no-op when no API object was created, as after
        /// InitFromExistingInstance alone.
        /// </summary>
        public override void CloseApp()
        {
            APIObject?.ApplicationExit(false);
        }
        /// <summary>
        /// Opens the model file through the model handle, so SAPModel must already be set by
        /// Initialize or InitFromExistingInstance.
        /// </summary>
        protected override void OpenFile(string filename)
        {
            // open file
            SAPModel.File.OpenFile(filename);
        }
        /// <summary>
        /// Switches the present units to newtons, millimetres and degrees Celsius. Coordinates,
        /// dimensions, forces and tolerances read by the exports afterwards are in these units, so
        /// this must run before them; for example the 0.001 point-matching tolerance in
        /// ExportFrames then means 0.001 mm.
        /// </summary>
        protected override void SetUnit()
        {
            // unit
            SAPModel.SetPresentUnits(eUnits.N_mm_C);
        }        
        /// <summary>
        /// Copies grid systems into Model.GridSystems, handling only the Cylindrical and Cartesian
        /// type texts; any other text falls through the switch and the grid is skipped. Grid line
        /// names, ordinates and visibility come from parallel arrays filled by the API, and origin,
        /// rotation and bubble size are narrowed from double to float.
        /// </summary>
        protected override void ExportGrid()
        {
            int numberNames = 0;
            string[] names = null;

            // Fills names with every grid system name; numberNames is the count that bounds the
            // loop below.
            SAPModel.GridSys.GetNameList(ref numberNames, ref names);
            for (int i = 0; i < numberNames; i++)
            {
                // Progress uses the grid index against the total number of grid systems, including
                // grids that are later skipped by the type check or the switch.
                ReportStepProgress(i, numberNames);
                string name = names[i];
                string type = string.Empty;
                // GetGridSysType writes the type text into type and returns a status; only grids
                // whose call does not return 1 are exported, and the switch then chooses the
                // branch from the type text.
                int val = SAPModel.GridSys.GetGridSysType(name, ref type);
                if (val != 1)//Only export orthogonalGrid
                {
                    // Shared outputs for both branches. Each branch's Get call overwrites them, so
                    // values never leak from the previous grid into the next one.
                    double xo = 0, yo = 0, rz = 0, bubbleSize = 0;
                    bool storyRangeIsDefault = false;
                    string topStory = string.Empty, bottomStory = string.Empty;
                    int gridColor = 0;
                    int numberLinesX;
                    int numberLinesY;
                    switch (type)
                    {
                        // Cylindrical branch: the two line sets returned here are copied line by
                        // line into GridLine lists, each line keeping its name, ordinate and
                        // visible flag; bubble locations are fetched but not copied.
                        case "Cylindrical":
                            numberLinesX = 0;
                            numberLinesY = 0;
                            // The one-element arrays only seed the ref parameters; the API call
                            // can replace them with arrays sized to the real line counts, which is
                            // why the loops below read up to the returned counts rather than these
                            // lengths.
                            string[] grdIDArrX = new string[1];
                            double[] ordMinRadArrX = new double[1];
                            bool[] visArrX = new bool[1];
                            string[] bubbleLocArrX = new string[1];
                            string[] grdIDArrY = new string[1];
                            double[] ordMinRadArrY = new double[1];
                            bool[] visArrY = new bool[1];
                            string[] bubbleLocArrY = new string[1];
                            // Only a zero return is treated as success; on any other return
                            // nothing is added for this grid.
                            if (SAPModel.GridSys.GetGridSysCylindrical(names[i], ref xo, ref yo, ref rz, ref storyRangeIsDefault, ref topStory, ref bottomStory, ref bubbleSize, ref gridColor, ref numberLinesX, ref grdIDArrX, ref ordMinRadArrX, ref visArrX, ref bubbleLocArrX, ref numberLinesY, ref grdIDArrY, ref ordMinRadArrY, ref visArrY, ref bubbleLocArrY) == 0)
                            {
                                List<GridLine> xGridLines = new List<GridLine>();
                                List<GridLine> yGridLines = new List<GridLine>();
                                // numberLinesX bounds the read, so any array entries past that
                                // count are never touched.
                                for (int j = 0; j < numberLinesX; j++)
                                {
                                    GridLine xGridLine = new GridLine();
                                    xGridLine.Name = grdIDArrX[j];
                                    xGridLine.Ordinate = ordMinRadArrX[j];
                                    xGridLine.Visible = visArrX[j];
                                    xGridLines.Add(xGridLine);
                                }
                                // The second line set is copied the same way, bounded by
                                // numberLinesY.
                                for (int j = 0; j < numberLinesY; j++)
                                {
                                    GridLine yGridLine = new GridLine();
                                    yGridLine.Name = grdIDArrY[j];
                                    yGridLine.Ordinate = ordMinRadArrY[j];
                                    yGridLine.Visible = visArrY[j];
                                    yGridLines.Add(yGridLine);
                                }
                                // Origin, rotation and bubble size are narrowed to float for the
                                // model; GridType keeps the API's type text, so consumers can tell
                                // cylindrical and Cartesian grids apart.
                                GridSystem tmpGrid = new GridSystem()
                                {
                                    Name = names[i],
                                    X = (float)xo,
                                    Y = (float)yo,
                                    RZ = (float)rz,
                                    BubbleSize = (float)bubbleSize,
                                    XGridLines = xGridLines,
                                    YGridLines = yGridLines,
                                    GridType = type
                                };
                                // A grid with a null or empty name is dropped after being built;
                                // the Cartesian branch has no such check and adds the grid
                                // regardless of its name.
                                if (string.IsNullOrEmpty(tmpGrid.Name)) continue;
                                Model.GridSystems.Add(tmpGrid);
                            }
                            break;
                        // Cartesian branch: besides the X and Y lines, the API returns a third set
                        // of general lines, each given by two end points as X1, Y1, X2, Y2
                        // ordinates, which goes into GeneralGridSystem.
                        case "Cartesian":
                            numberLinesX = 0;
                            numberLinesY = 0;
                            // Counts the general lines returned by the call; zero means the grid
                            // has only X and Y lines.
                            int numberLinesZ = 0;
                            string[] grdIDArrXC = new string[1];
                            string[] grdIDArrYC = new string[1];                            
                            double[] ordArrX = new double[1];
                            double[] ordArrY = new double[1];
                            bool[] visArrXC = new bool[1];
                            bool[] visArrYC = new bool[1];
                            string[] bubbleLocArrXC = new string[1];
                            string[] bubbleLocArrYC = new string[1];
                            string[] grdIDArrZC = new string[1];
                            string[] bbLoc = new string[1];
                            double[] ordArrX1 = new double[1];
                            double[] ordArrY1 = new double[1];
                            double[] ordArrX2 = new double[1];
                            double[] ordArrY2 = new double[1];
                            bool[] visArrZC = new bool[1];
                            // Same success rule as the cylindrical branch: only a zero return adds
                            // the grid.
                            if (SAPModel.GridSys.GetGridSysCartesian(names[i], ref xo, ref yo, ref rz, ref storyRangeIsDefault, ref topStory, ref bottomStory, ref bubbleSize, ref gridColor, ref numberLinesX, ref grdIDArrXC, ref ordArrX, ref visArrXC, ref bubbleLocArrXC, ref numberLinesY, ref grdIDArrYC, ref ordArrY, ref visArrYC, ref bubbleLocArrYC, ref numberLinesZ, ref grdIDArrZC, ref ordArrX1, ref ordArrY1, ref ordArrX2, ref ordArrY2, ref visArrZC, ref bbLoc) == 0)
                            {
                                List<GridLine> xGridLines = new List<GridLine>();
                                List<GridLine> yGridLines = new List<GridLine>();
                                // Starts as an empty GeneralGridSystem, so the exported grid's
                                // GeneralGrid is never null even when the grid has no general
                                // lines.
                                GeneralGridSystem genGrid = new GeneralGridSystem();
                                for (int j = 0; j < numberLinesX; j++)
                                {
                                    GridLine xGridLine = new();
                                    xGridLine.Name = grdIDArrXC[j];
                                    xGridLine.Ordinate = ordArrX[j];
                                    xGridLine.Visible = visArrXC[j];
                                    xGridLines.Add(xGridLine);
                                }
                                for (int j = 0; j < numberLinesY; j++)
                                {
                                    GridLine yGridLine = new();
                                    yGridLine.Name = grdIDArrYC[j];
                                    yGridLine.Ordinate = ordArrY[j];
                                    yGridLine.Visible = visArrYC[j];
                                    yGridLines.Add(yGridLine);
                                }
                                // General line arrays are copied whole with ToList rather than
                                // looped over numberLinesZ, so every entry the API returned is
                                // kept.
                                if (numberLinesZ > 0)
                                {
                                    genGrid = new GeneralGridSystem()
                                    {
                                        GridLineIDGen = grdIDArrZC.ToList(),
                                        GenOrdinateX1 = ordArrX1.ToList(),
                                        GenOrdinateX2 = ordArrX2.ToList(),
                                        GenOrdinateY1 = ordArrY1.ToList(),
                                        GenOrdinateY2 = ordArrY2.ToList(),
                                        BubleLocGen = bbLoc.ToList(),
                                        Visible = visArrZC.ToList()
                                    };
                                }
                                // Built from the same narrowed origin values as the cylindrical
                                // branch, with the general grid attached.
                                GridSystem tmpGrid = new GridSystem()
                                {
                                    Name = names[i],
                                    X = (float)xo,
                                    Y = (float)yo,
                                    RZ = (float)rz,
                                    BubbleSize = (float)bubbleSize,
                                    XGridLines = xGridLines,
                                    YGridLines = yGridLines,
                                    GeneralGrid = genGrid,
                                    GridType = type
                                };
                                Model.GridSystems.Add(tmpGrid);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the base story and then every story returned by GetStories_2 to Model.Stories, each
        /// with a name and elevation. The base story comes from the first row of the story
        /// definitions table and is added only when both the stories call and that table call
        /// return 0; when GetStories_2 fails, nothing at all is added.
        /// </summary>
        protected override void ExportStorey()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] fieldsKeysIncluded = null;
            int numberRecords = 0;
            string[] massSumDataHeader = null;
            // Reads the mass summary table into a flat string array; its field list and counts
            // share variables with the next table call.
            int retMassSum = SAPModel.DatabaseTables.GetTableForDisplayArray("Mass Summary by Story", ref fieldKeyList, "", ref tableVersion, ref fieldsKeysIncluded, ref numberRecords, ref massSumDataHeader);
            double simElev = 0;
            int numStories = 0;
            string[] StoryNames = null;
            double[] StoryHeights = null;
            double[] StoryElevations = null;
            bool[] IsMasterStory = null;
            string[] SimilarToStory = null;
            bool[] SpliceAbove = null;
            double[] SpliceHeight = null;
            int[] Color = null;
            // storyGuid receives each story's GUID in the loop below. The GetStories_2 call that
            // follows fills parallel name, height and elevation arrays, all indexed together by
            // story position.
            string storyGuid = "";
            // Get all stories
            int retStories = SAPModel.Story.GetStories_2(ref simElev, ref numStories, ref StoryNames, ref StoryHeights, ref StoryElevations, ref IsMasterStory, ref SimilarToStory, ref SpliceAbove, ref SpliceHeight, ref Color);

            string[] storyDefDataHeader = null;
            // This call reuses fieldKeyList, tableVersion, fieldsKeysIncluded and numberRecords,
            // so afterwards they describe the story definitions table; the header lookups below
            // therefore refer to this table and not to the mass summary.
            int retStoryDefs = SAPModel.DatabaseTables.GetTableForDisplayArray("Tower and Base Story Definitions", ref fieldKeyList, "", ref tableVersion, ref fieldsKeysIncluded, ref numberRecords, ref storyDefDataHeader);

            // Find column indices for the required names in the header row
            List<string> headers = fieldsKeysIncluded.ToList();
            // Column positions in the story definitions table are found by header name; IndexOf
            // returns -1 for a name the table does not include.
            int colorIndex = headers.IndexOf("Color");
            int guidIndex = headers.IndexOf("GUID");
            int notesIndex = headers.IndexOf("Notes");
            int baseNameIndex = headers.IndexOf("BSName");
            int baseElevIndex = headers.IndexOf("BSElev");
            int baseColorIndex = headers.IndexOf("BSColor");
            // Regular stories are added only when GetStories_2 returned 0, and the base story
            // additionally needs the definitions table call to have returned 0.
            if (retStories == 0)
            {
                if (retStoryDefs == 0)
                {
                    // These cells are read without a row offset, so only the first record of the
                    // definitions table supplies the base story. Nulls become "" or "0" so that
                    // float.Parse below has text; a missing elevation becomes "0" and the base
                    // story then sits at elevation 0.
                    if (storyDefDataHeader[guidIndex] == null)
                        storyDefDataHeader[guidIndex] = "";

                    if (storyDefDataHeader[baseElevIndex] == null)
                        storyDefDataHeader[baseElevIndex] = "0";

                    // A null base name is replaced by "", and the base story is still added below,
                    // then with an empty name.
                    if (storyDefDataHeader[baseNameIndex] == null)
                        storyDefDataHeader[baseNameIndex] = "";
                    else
                        for (int t = 0; t < massSumDataHeader.Length; t += 4) // Skip 3 fields per row
                        {
                            // Check the first column of each row
                            if (massSumDataHeader[t] == storyDefDataHeader[baseNameIndex])
                            {
                                float.Parse(massSumDataHeader[t + 1]);
                                break;
                            }
                        }

                    // The base story is added before the regular stories, so Model.Stories always
                    // starts with it when it is present; its elevation is parsed from text, for
                    // example "0" gives 0.
                    Model.Stories.Add(new Storey() { Name = storyDefDataHeader[baseNameIndex], StoreyElevation = float.Parse(storyDefDataHeader[baseElevIndex]) });
                }

                // Add each story with its elevation
                for (int i = 0; i < numStories; i++)
                {                    
                    // Each story is added in the order GetStories_2 returned it, with progress
                    // counted against numStories.
                    ReportStepProgress(i, numStories);
                    SAPModel.Story.GetGUID(StoryNames[i], ref storyGuid);

                    if (storyGuid == null)
                    {
                        storyGuid = StoryNames[i];
                    }

                    for (int j = 0; j < massSumDataHeader.Length; j += 4) // Skip 3 fields per row
                    {
                        // Check the first column of each row
                        if (massSumDataHeader[j] == StoryNames[i])
                        {
                            float.Parse(massSumDataHeader[j + 1]);
                            break;
                        }
                    }
                    
                    // Name and elevation come from the same index i, so the two arrays returned by
                    // GetStories_2 stay aligned; the elevation is narrowed from double to float.
                    Model.Stories.Add(new Storey() { Name = StoryNames[i], StoreyElevation = (float)StoryElevations[i] });
                }
            }
        }
        /// <summary>
        /// Builds one Material per row of the general materials table that has a matching row in
        /// the basic mechanical properties table, taking elastic modulus, shear modulus, Poisson
        /// ratio and thermal coefficient from that row, unit weight from GetWeightAndMass, and a
        /// grade that only concrete rows fill in. A general row with no matching mechanical row
        /// adds nothing.
        /// </summary>
        protected override void ExportMaterial()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] generalHeaders = null;
            int numberRecords = 0;
            string[] gridDisplayDataHeader = null;
            string[] defFieldKeyList = null;
            int defTableVersion = 0;
            string[] defHeadersArray = null;
            int defNumRecords = 0;
            string[] matPropDataHeader = null;
            string[] typeFieldKeyList = null;
            int typeTableVersion = 0;
            string[] typeHeaders = null;
            int typeNumRecords = 0;
            string[] typeDataHeader = null;
            // Both tables come back as flat row-major string arrays: the cell for row r and column
            // c sits at r * columnCount + c, where columnCount is the length of the returned
            // header array. For example with 6 headers, row 2's fourth column is index 2 * 6 + 3 =
            // 15.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Material Properties - General", ref fieldKeyList, "", ref tableVersion, ref generalHeaders, ref numberRecords, ref gridDisplayDataHeader);
            SAPModel.DatabaseTables.GetTableForDisplayArray("Material Properties - Basic Mechanical Properties", ref defFieldKeyList, "", ref defTableVersion, ref defHeadersArray, ref defNumRecords, ref matPropDataHeader);
            // Column counts of the two tables; they are the row strides used in every index below.
            int gridCol = generalHeaders.Length;
            int defCol = defHeadersArray.Length;
            // Find column indices for the required names in the header row
            List<string> headers = generalHeaders.ToList();
            List<string> defHeaders = defHeadersArray.ToList();
            // Positions are looked up by header name, so the code follows whatever column order
            // each table returns; IndexOf yields -1 for a missing name.
            int gradeIndex = headers.IndexOf("Grade");
            int NameIndex = headers.IndexOf("Material");
            int typeIndex = headers.IndexOf("Type");
            int notesIndex = headers.IndexOf("Notes");
            int MatIndex = defHeaders.IndexOf("Material");
            int densityTypeIndex = defHeaders.IndexOf("DensityType");
            int unitWeightIndex = defHeaders.IndexOf("UnitWeight");
            int unitMassIndex = defHeaders.IndexOf("UnitMass");
            int E1 = defHeaders.IndexOf("E1");
            int G12 = defHeaders.IndexOf("G12");
            int U12 = defHeaders.IndexOf("U12");
            int A1 = defHeaders.IndexOf("A1");
            for (int i = 0; i < gridCol; i++)
            {
                if (headers[i] == "Grade") { gradeIndex = i; break; }
            }
            // Progress counts rows of the general table, which is also the number of materials
            // attempted.
            for (int i = 0; i < numberRecords; i++)
            {
                ReportStepProgress(i, numberRecords);
                // Null notes and grade cells are replaced in the fetched array itself, so the
                // grade text is never null when the concrete branch tests it; a missing grade
                // becomes "0".
                if (gridDisplayDataHeader[i * gridCol + notesIndex] == null)
                    gridDisplayDataHeader[i * gridCol + notesIndex] = "";

                if (gridDisplayDataHeader[i * gridCol + gradeIndex] == null)
                    gridDisplayDataHeader[i * gridCol + gradeIndex] = "0";

                // Grade stays 0 for every type except Concrete, which may set it below from the
                // grade text or the concrete data table.
                float Grade = 0;
                
                if (gridDisplayDataHeader[i * gridCol + typeIndex] == "Steel" || gridDisplayDataHeader[i * gridCol + typeIndex] == "Rebar" || gridDisplayDataHeader[i * gridCol + typeIndex] == "Tendon")
                {
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Material Properties - " + gridDisplayDataHeader[i * gridCol + typeIndex] + " Data", ref typeFieldKeyList, "", ref typeTableVersion, ref typeHeaders, ref typeNumRecords, ref typeDataHeader);
                    int SteCol = typeHeaders.Length;
                    int SteIndex = typeHeaders.ToList().IndexOf("Material");
                    for (int j = 0; j < typeNumRecords; j++)
                    {
                        if (typeDataHeader[j * SteCol + SteIndex] == gridDisplayDataHeader[i * gridCol + NameIndex])
                        {
                            break;
                        }
                    }
                }
                else if (gridDisplayDataHeader[i * gridCol + typeIndex] == "Concrete")
                {
                    bool key = false;
                    bool con = false;
                    // A grade text containing '/' is split at 'C' and then at '/', and the middle
                    // piece is parsed: "C30/37" gives "30/37", then "30", so Grade becomes 30 and
                    // key becomes true, which skips the table lookup.
                    if (gridDisplayDataHeader[i * gridCol + gradeIndex].Contains("/"))
                    {
                        key = float.TryParse(gridDisplayDataHeader[i * gridCol + gradeIndex].Split('C')[1].Split('/')[0], out Grade);
                    }
                    // When the text parse did not succeed, the concrete data table is read and
                    // Grade becomes the Fc of the row whose Material equals this material's name.
                    // If no row matches, Grade stays 0, the value TryParse or the initializer
                    // left.
                    if (!key && !con)
                    {
                        // The table name is built from the type text, so this reads the concrete
                        // data table; it is fetched again for each concrete material that needs
                        // the lookup.
                        SAPModel.DatabaseTables.GetTableForDisplayArray("Material Properties - " + gridDisplayDataHeader[i * gridCol + typeIndex] + " Data", ref typeFieldKeyList, "", ref typeTableVersion, ref typeHeaders, ref typeNumRecords, ref typeDataHeader);
                        int ConCol = typeHeaders.Length;
                        List<string> ConHeaders = typeHeaders.ToList();
                        int ConMatIndex = ConHeaders.IndexOf("Material");
                        int FcIndex = ConHeaders.IndexOf("Fc");
                        for (int j = 0; j < typeNumRecords; j++)
                        {
                            if (typeDataHeader[j * ConCol + ConMatIndex] == gridDisplayDataHeader[i * gridCol + NameIndex])
                            {
                                // Fc is parsed from its text, in the present units set by SetUnit,
                                // and the scan stops at the first matching row.
                                Grade = float.Parse(typeDataHeader[j * ConCol + FcIndex]);
                                break;
                            }
                        }
                    }
                }

                // The material's name links this row to the object API call and to the mechanical
                // table scanned below.
                string matNames = gridDisplayDataHeader[i * gridCol + NameIndex];
                double wt = 0.0;
                double ms = 0.0;
                // UnitWeight in the exported Material comes from wt returned by this call, not
                // from the table's UnitWeight column.
                SAPModel.PropMaterial.GetWeightAndMass(matNames, ref wt, ref ms);
                // Process data in the default chunks (rows)
                for (int j = 0; j < defNumRecords; j++)
                {
                    // Nulls in the numeric columns are replaced with "0" in every row visited,
                    // including rows of other materials, so the parses below always see text; rows
                    // are revisited on each outer pass.
                    if (matPropDataHeader[j * defCol + unitWeightIndex] == null)
                        matPropDataHeader[j * defCol + unitWeightIndex] = "0";
                    if (matPropDataHeader[j * defCol + E1] == null)
                        matPropDataHeader[j * defCol + E1] = "0";
                    if (matPropDataHeader[j * defCol + G12] == null)
                        matPropDataHeader[j * defCol + G12] = "0";
                    if (matPropDataHeader[j * defCol + U12] == null)
                        matPropDataHeader[j * defCol + U12] = "0";
                    if (matPropDataHeader[j * defCol + A1] == null)
                        matPropDataHeader[j * defCol + A1] = "0";
                    // Check the first column of each row
                    if (matNames == matPropDataHeader[j * defCol + MatIndex])
                    {
                        // The first mechanical row whose Material equals the name adds one
                        // Material and stops the scan, so a material listed twice in that table is
                        // exported with its first row's values.
                        Model.Materials.Add(new Material()
                        {
                            Name = matNames,
                            Type = gridDisplayDataHeader[i * gridCol + typeIndex],
                            Grade = Grade,
                            EModulus = float.Parse(matPropDataHeader[j * defCol + E1]),
                            GModulus = float.Parse(matPropDataHeader[j * defCol + G12]),
                            PoissonRatio = float.Parse(matPropDataHeader[j * defCol + U12]),
                            ThermalCoefficient = float.Parse(matPropDataHeader[j * defCol + A1]),
                            UnitWeight = (float)wt
                        });
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Exports frame sections from the summary table, but only names that ExportFrames
        /// registered in CrossSections; sections used by no exported frame are skipped. For each,
        /// properties come from GetSectProps, moduli from the section's material, and shape
        /// dimensions from a shape-specific definitions table chosen by the Shape text, joined into
        /// Parameters with ';'.
        /// </summary>
        protected override void ExportCrossSection()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] sectHeaders = null;
            int SectNumRecords = 0;
            string[] SectDataHeader = null;
            // One row per frame section; the Name, Material and Shape columns drive the rest of
            // the loop.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Summary", ref fieldKeyList, "", ref tableVersion, ref sectHeaders, ref SectNumRecords, ref SectDataHeader);

            // Row stride of the summary table.
            int SectCol = sectHeaders.Length;

            // Find column indices for the required names in the header row
            List<string> headers = sectHeaders.ToList();
            // Summary column positions by header name; IndexOf gives -1 for any header the table
            // lacks.
            int SectNameIndex = headers.IndexOf("Name");
            int SectMatIndex = headers.IndexOf("Material");
            int ShapeIndex = headers.IndexOf("Shape");
            int colorIndex = headers.IndexOf("Color");
            int Ax = headers.IndexOf("Area");
            int Tx = headers.IndexOf("J");
            int Iy = headers.IndexOf("I33");
            int Ix = headers.IndexOf("I22");
            int Iz = headers.IndexOf("I23");
            int Sx = headers.IndexOf("As2");
            int Sy = headers.IndexOf("As3");
            int Spx = headers.IndexOf("S33Pos");
            int Snx = headers.IndexOf("S33Neg");
            int Spy = headers.IndexOf("S22Pos");
            int Sny = headers.IndexOf("S22Neg");
            int Zx = headers.IndexOf("Z33");
            int Zy = headers.IndexOf("Z22");
            int Rx = headers.IndexOf("R33");
            int Ry = headers.IndexOf("R22");
            int W = headers.IndexOf("Cw");
            int CGOx = headers.IndexOf("CGOffset3");
            int CGOy = headers.IndexOf("CGOffset2");
            int SCGOx = headers.IndexOf("PNAOffset3");
            int SCGOy = headers.IndexOf("PNAOffset2");
            int SCOx = headers.IndexOf("SCOffset3");
            int SCOy = headers.IndexOf("SCOffset2");
            int AMod = headers.IndexOf("AMod");
            int Ax2Mod = headers.IndexOf("A2Mod");
            int Ax3Mod = headers.IndexOf("A3Mod");
            int TxMod = headers.IndexOf("JMod");
            int IxMod = headers.IndexOf("I3Mod");
            int IyMod = headers.IndexOf("I2Mod");
            int MMod = headers.IndexOf("MMod");
            int WMod = headers.IndexOf("WMod");
            // Every dimension, property and index local is declared inside the loop, so each
            // section starts from zeros and a shape branch that fills no dimension exports zeros
            // rather than the previous section's values.
            for (int i = 0; i < SectNumRecords; i++)
            {
                string[] conFieldKeyList = null;
                int conTableVersion = 0;
                string[] conHeaders = null;
                int ConNumRecords = 0;
                string[] ConDataHeader = null;
                string sectionShape = "";
                string ConParam = "";
                string sectionType = "";
                float eModx = 0, eMody = 0;
                float depth = 0, width = 0, flangeThickness = 0, webThickness = 0, t2b = 0, tfb = 0, filletRadius = 0, lipAngle = 0;
                double area = 0, as2 = 0, as3 = 0, torsion = 0, i22 = 0, i33 = 0, s22 = 0, s33 = 0, z22 = 0, z33 = 0, r22 = 0, r33 = 0;
                // Column positions for the shape table default to 0, so a header the shape table
                // lacks points at its first column instead.
                int depthIndex = 0, widthIndex = 0, tfIndex = 0, twIndex = 0, t2bIndex = 0, tfbIndex = 0, radiusIndex = 0, lipDepthIndex = 0, lipAngleIndex = 0, guidIndex = 0, notesIndex = 0;
                double eModulus = 0, poissonRatio = 0, thermalCoeff = 0, shearModulus = 0;
                int conCol = 0;

                // Process data in the default chunks (rows)
                if (SectDataHeader[i * SectCol + SectNameIndex] == null)
                    SectDataHeader[i * SectCol + SectNameIndex] = "";
                // Null cells in the summary row become "" for text columns and "0" for numeric
                // ones, written back into the fetched array.
                if (SectDataHeader[i * SectCol + SectMatIndex] == null)
                    SectDataHeader[i * SectCol + SectMatIndex] = "";
                if (SectDataHeader[i * SectCol + ShapeIndex] == null)
                    SectDataHeader[i * SectCol + ShapeIndex] = "";
                if (SectDataHeader[i * SectCol + Ax] == null)
                    SectDataHeader[i * SectCol + Ax] = "0";
                if (SectDataHeader[i * SectCol + Tx] == null)
                    SectDataHeader[i * SectCol + Tx] = "0";
                if (SectDataHeader[i * SectCol + Iy] == null)
                    SectDataHeader[i * SectCol + Iy] = "0";
                if (SectDataHeader[i * SectCol + Ix] == null)
                    SectDataHeader[i * SectCol + Ix] = "0";
                if (SectDataHeader[i * SectCol + Sny] == null)
                    SectDataHeader[i * SectCol + Sny] = "0";
                if (SectDataHeader[i * SectCol + Zx] == null)
                    SectDataHeader[i * SectCol + Zx] = "0";
                if (SectDataHeader[i * SectCol + Zy] == null)
                    SectDataHeader[i * SectCol + Zy] = "0";
                if (SectDataHeader[i * SectCol + Rx] == null)
                    SectDataHeader[i * SectCol + Rx] = "0";
                
                // The shape text selects the switch branch below, and SectId is the key checked
                // against CrossSections and matched against the first column of each shape table.
                string shp = SectDataHeader[i * SectCol + ShapeIndex];
                string SectId = SectDataHeader[i * SectCol + SectNameIndex];
                // CrossSections is filled by ExportFrames with every section assigned to an
                // exported frame, so running this before ExportFrames exports no sections at all.
                if (CrossSections.ContainsKey(SectId))
                {
                    // GetSectProps supplies the exported area, inertias, torsion constant, plastic
                    // moduli and radii of gyration; the summary table's numeric columns are not
                    // the source of these values.
                    SAPModel.PropFrame.GetSectProps(SectId, ref area, ref as2, ref as3, ref torsion, ref i22, ref i33, ref s22, ref s33, ref z22, ref z33, ref r22, ref r33);

                    // A zero return from the isotropic query gives the same modulus for Ex and Ey.
                    // Otherwise the orthotropic query is tried and its third and second E entries
                    // go to Ex and Ey; if that call returns no array both stay 0.
                    if (SAPModel.PropMaterial.GetMPIsotropic(SectDataHeader[i * SectCol + SectMatIndex], ref eModulus, ref poissonRatio, ref thermalCoeff, ref shearModulus) == 0)
                    {
                        eModx = (float)eModulus;
                        eMody = (float)eModulus;
                    }
                    else
                    {
                        double[] eValues = null;
                        double[] uValues = null;
                        double[] aValues = null;
                        double[] gValues = null;
                        SAPModel.PropMaterial.GetMPOrthotropic(SectDataHeader[i * SectCol + SectMatIndex], ref eValues, ref uValues, ref aValues, ref gValues);
                        if (eValues != null)
                        {
                            eModx = (float)eValues[2];
                            eMody = (float)eValues[1];
                        }
                    }
                    // Each case reads its own definitions table, refetched for every section of
                    // that shape, finds header positions by name, fills nulls, and takes the first
                    // row whose first column equals SectId. Shapes with no case keep empty type,
                    // shape and Parameters and zero dimensions, yet the section is still added
                    // below.
                    switch (shp)
                    {
                        // Both circle variants map to Shape "Circular" and type "Concrete" and
                        // read the concrete circle table, where the t3 column is taken as depth.
                        case "Concrete Circle":
                        case "Concrete Encasement Circle":
                            sectionShape = "Circular";
                            sectionType = "Concrete";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Concrete Circle", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                // ??= writes a default only when the cell is null, so the match
                                // test sees "" rather than null and the numeric columns have
                                // parseable text.
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                // Rows are matched on their first column, which the code compares
                                // with the section name; the first match wins and the scan stops.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]);
                                    // Parameters holds the single dimension as the original cell
                                    // text, for example "500".
                                    ConParam = ConDataHeader[k * conCol + depthIndex];
                                    break;
                                }
                            }
                            break;
                        case "Concrete Rectangular":
                        case "Concrete Encasement Rectangle":
                            // Both rectangular variants share one table; t3 is read as depth and
                            // t2 as width.
                            sectionShape = "Rectangular";
                            sectionType = "Concrete";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Concrete Rectangular", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); //Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); //Width
                                    // Parameters keeps the original cell text joined as
                                    // depth;width, so t3 "600" and t2 "300" give "600;300".
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" + ConDataHeader[k * conCol + widthIndex];
                                    break;
                                }
                            }
                            break;
                        // The L and Tee shapes are renamed "L Shape" and "T Shape", while Box and
                        // Cross keep their shape text. The table name is the fixed prefix plus the
                        // shape text, so each of the four reads its own table.
                        case "Concrete L":
                        case "Concrete Tee":
                        case "Concrete Box":
                        case "Concrete Cross":
                            sectionShape = (shp == "Concrete L") ? "L Shape" : (shp == "Concrete Tee") ? "T Shape" : shp;
                            sectionType = "Concrete";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - " + shp, ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + tfIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // Tf
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw

                                    // Parameters order is depth;width;tf;tw, for example t3 "800",
                                    // t2 "400", tf "120" and tw "150" give "800;400;120;150".
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex];
                                    break;
                                }
                            }
                            break;
                        case "Steel I/Wide Flange":
                            sectionShape = shp;
                            sectionType = "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Steel I/Wide Flange", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "t2b") { t2bIndex = j; }
                                if (conHeaders[j] == "tfb") { tfbIndex = j; }
                                if (conHeaders[j] == "FilletRad") { radiusIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + tfIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + t2bIndex] ??= "0";
                                ConDataHeader[k * conCol + tfbIndex] ??= "0";
                                ConDataHeader[k * conCol + radiusIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // Tf
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw
                                    t2b = float.Parse(ConDataHeader[k * conCol + t2bIndex]);
                                    tfb = float.Parse(ConDataHeader[k * conCol + tfbIndex]);
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]);

                                    // Parameters order is depth;width;tf;tw;t2b;tfb; the fillet
                                    // radius is parsed into its own field and does not appear in
                                    // Parameters.
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex] + ";" +
                                        ConDataHeader[k * conCol + t2bIndex] + ";" +
                                        ConDataHeader[k * conCol + tfbIndex];
                                    break;
                                }
                            }
                            break;
                        // The steel Tee reads depth, width, flange thickness, web thickness and
                        // fillet radius from its own table.
                        case "Steel Tee":
                            sectionShape = shp;
                            sectionType = "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Steel Tee", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "FilletRad") { radiusIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // Tf
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]);

                                    // Parameters order for the Tee is depth;width;tf;tw;radius.
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex];
                                    break;
                                }
                            }
                            break;
                        // Steel and concrete pipes share a branch: the type is chosen from the
                        // shape text and the table name is built from it. Only the diameter t3 and
                        // the wall thickness tw are read.
                        case "Steel Pipe":
                        case "Concrete Pipe":
                            sectionShape = shp;
                            sectionType = (shp == "Concrete Pipe") ? "Concrete" : "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - " + shp, ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + twIndex]); // Wall thickness
                                    // Parameters is diameter;wall, for example t3 "300" and tw
                                    // "10" give "300;10", and width holds the wall thickness.
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex];
                                    break;
                                }
                            }
                            break;
                        // The steel tube reads depth, width and the tf column.
                        case "Steel Tube":
                            sectionShape = shp;
                            sectionType = "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Steel Tube", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + tfIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // Tf
                                    // Parameters for a tube is depth;width;tf.
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex];
                                    break;
                                }
                            }
                            break;
                        // The channel reads depth, width, flange and web thickness and fillet
                        // radius.
                        case "Steel Channel":
                            sectionShape = shp;
                            sectionType = "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Steel Channel", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "FilletRad") { radiusIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + tfIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + radiusIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // Tf
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]);
                                    // Parameters for a channel joins the same five values in the
                                    // order depth;width;tf;tw;radius.
                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex];
                                    break;
                                }
                            }
                            break;
                        // Cold-formed C sections get type "Cold-Formed" and read depth, width, web
                        // thickness, radius and lip depth from their table.
                        case "Cold Formed C":
                            sectionShape = shp;
                            sectionType = "Cold-Formed";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Cold Formed C", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "Radius") { radiusIndex = j; }
                                if (conHeaders[j] == "LipDepth") { lipDepthIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + radiusIndex] ??= "0";
                                ConDataHeader[k * conCol + lipDepthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                // On the matching row, depth, width, web thickness and radius are
                                // parsed, and Parameters joins cell texts with ';'.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]); // Radius

                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + lipDepthIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex];
                                    break;
                                }
                            }
                            break;
                        // Cold-formed Z sections also locate the LipAngle column and parse it into
                        // lipAngle, the only branch that sets it.
                        case "Cold Formed Z":
                            sectionShape = shp;
                            sectionType = "Cold-Formed";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Cold Formed Z", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tw") { twIndex = j; }
                                if (conHeaders[j] == "Radius") { radiusIndex = j; }
                                if (conHeaders[j] == "LipDepth") { lipDepthIndex = j; }
                                if (conHeaders[j] == "LipAngle") { lipAngleIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + radiusIndex] ??= "0";
                                ConDataHeader[k * conCol + lipDepthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                // The matching row supplies depth, width, web thickness, radius
                                // and lip angle.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    webThickness = float.Parse(ConDataHeader[k * conCol + twIndex]); // Tw
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]); // Radius
                                    lipAngle = float.Parse(ConDataHeader[k * conCol + lipAngleIndex]); // LipAngle

                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + lipDepthIndex] + ";" +
                                        ConDataHeader[k * conCol + twIndex];
                                    break;
                                }
                            }
                            break;
                        // Angle sections read depth, width, flange thickness and fillet radius
                        // from the steel angle table.
                        case "Steel Angle":
                            sectionShape = shp;
                            sectionType = "Steel";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Steel Angle", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "t3") { depthIndex = j; }
                                if (conHeaders[j] == "t2") { widthIndex = j; }
                                if (conHeaders[j] == "tf") { tfIndex = j; }
                                if (conHeaders[j] == "FilletRad") { radiusIndex = j; }
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + depthIndex] ??= "0";
                                ConDataHeader[k * conCol + widthIndex] ??= "0";
                                ConDataHeader[k * conCol + twIndex] ??= "0";
                                ConDataHeader[k * conCol + radiusIndex] ??= "0";
                                ConDataHeader[k * conCol + lipDepthIndex] ??= "0";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                // The matching row's values are parsed and its cell texts are
                                // joined into Parameters with ';'.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    depth = float.Parse(ConDataHeader[k * conCol + depthIndex]); // Depth
                                    width = float.Parse(ConDataHeader[k * conCol + widthIndex]); // Width
                                    flangeThickness = float.Parse(ConDataHeader[k * conCol + tfIndex]); // tf
                                    filletRadius = float.Parse(ConDataHeader[k * conCol + radiusIndex]);

                                    ConParam = ConDataHeader[k * conCol + depthIndex] + ";" +
                                        ConDataHeader[k * conCol + widthIndex] + ";" +
                                        ConDataHeader[k * conCol + tfIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex] + ";" +
                                        ConDataHeader[k * conCol + radiusIndex];
                                    break;
                                }
                            }
                            break;
                        // Section Designer sections read no dimension columns, so Parameters stays
                        // "" and every dimension stays 0; only the type "SD" and the shape text
                        // are set.
                        case "SD Section":
                            sectionShape = shp;
                            sectionType = "SD";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Section Designer", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                ConDataHeader[k * conCol] ??= "";
                                ConDataHeader[k * conCol + guidIndex] ??= "";
                                ConDataHeader[k * conCol + notesIndex] ??= "";

                                // A matching row only ends the scan.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    break;
                                }
                            }
                            break;
                        case "Precast I":
                            sectionShape = shp;
                            sectionType = "Precast";
                            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Concrete Precast I", ref conFieldKeyList, "", ref conTableVersion, ref conHeaders, ref ConNumRecords, ref ConDataHeader);
                            conCol = conHeaders.Length;
                            int preB1Index = 0;
                            int preB2Index = 0;
                            int preB3Index = 0;
                            int preB4Index = 0;
                            int preD1Index = 0;
                            int preD2Index = 0;
                            int preD3Index = 0;
                            int preD4Index = 0;
                            int preD5Index = 0;
                            int preD6Index = 0;
                            for (int j = 0; j < conCol; j++)
                            {
                                if (conHeaders[j] == "GUID") { guidIndex = j; }
                                if (conHeaders[j] == "Notes") { notesIndex = j; }
                                if (conHeaders[j] == "B1") { preB1Index = j; }
                                if (conHeaders[j] == "B2") { preB2Index = j; }
                                if (conHeaders[j] == "B3") { preB3Index = j; }
                                if (conHeaders[j] == "B4") { preB4Index = j; }
                                if (conHeaders[j] == "D1") { preD1Index = j; }
                                if (conHeaders[j] == "D2") { preD2Index = j; }
                                if (conHeaders[j] == "D3") { preD3Index = j; }
                                if (conHeaders[j] == "D4") { preD4Index = j; }
                                if (conHeaders[j] == "D5") { preD5Index = j; }
                                if (conHeaders[j] == "D6") { preD6Index = j; }
                            }
                            for (int k = 0; k < ConNumRecords; k++)
                            {
                                // No null defaults are written for precast rows;
                                // string.IsNullOrEmpty below handles null and empty cells alike.
                                if (SectId == ConDataHeader[k * conCol])
                                {
                                    // Each dimension after the first is appended behind a ';', and
                                    // an empty cell still appends the ';', so every dimension
                                    // keeps a fixed position in Parameters even when a value is
                                    // blank; a blank B2 yields two adjacent separators.
                                    ConParam = string.IsNullOrEmpty(ConDataHeader[k * conCol + preB1Index]) ? "" : ConDataHeader[k * conCol + preB1Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preB1Index]) ? ";" : ";" + ConDataHeader[k * conCol + preB1Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preB2Index]) ? ";" : ";" + ConDataHeader[k * conCol + preB2Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preB3Index]) ? ";" : ";" + ConDataHeader[k * conCol + preB3Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preB4Index]) ? ";" : ";" + ConDataHeader[k * conCol + preB4Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD1Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD1Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD2Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD2Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD3Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD3Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD4Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD4Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD5Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD5Index];
                                    ConParam += string.IsNullOrEmpty(ConDataHeader[k * conCol + preD6Index]) ? ";" : ";" + ConDataHeader[k * conCol + preD6Index];
                                    break;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // One CrossSection per registered section. As mapped here, I33 and R33 go to
                    // Ix and rx, I22 and R22 to Iy and ry, and Z33 and Z22 to Zx and Zy; all
                    // double values are narrowed to float.
                    Model.CrossSections.Add(new CrossSection()
                    {
                        Name = SectDataHeader[i * SectCol + SectNameIndex],
                        Type = sectionType,
                        Shape = sectionShape,
                        Parameters = ConParam,
                        Material = SectDataHeader[i * SectCol + SectMatIndex],
                        Area = (float)area,
                        Ix = (float)i33,
                        Iy = (float)i22,
                        rx = (float)r33,
                        ry = (float)r22,
                        Ex = eModx,
                        Ey = eMody,
                        Zx = (float)z33,
                        Zy = (float)z22,
                        J = (float)torsion,
                        D = depth,
                        W = width,
                        Tf = flangeThickness,
                        Tw = webThickness,
                        T2b = t2b,
                        Tfb = tfb,
                        FilletRadius = filletRadius,
                        LipAngle = lipAngle
                    });
                }
            }
        }
        /// <summary>
        /// Adds one Node per row of the point connectivity table, with its name, coordinates and
        /// story; coordinates are parsed from text in the present units.
        /// </summary>
        protected override void ExportPointConnection()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] fieldsKeysIncluded = null;
            int NodePropNumRecords = 0;
            string[] NodeDataHeader = null;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Point Object Connectivity", ref fieldKeyList, "", ref tableVersion, ref fieldsKeysIncluded, ref NodePropNumRecords, ref NodeDataHeader);

            // Row stride of the connectivity table.
            int NodeCol = fieldsKeysIncluded.Length;

            // Find column indices for the required names in the header row
            List<string> headers = fieldsKeysIncluded.ToList();
            int nameIndex = headers.IndexOf("UniqueName");
            int AutoIndex = headers.IndexOf("IsAuto");
            int storyIndex = headers.IndexOf("Story");
            int BayLocationIndex = headers.IndexOf("PointBay");
            int specialIndex = headers.IndexOf("IsSpecial");
            int NodeX = headers.IndexOf("X");
            int NodeY = headers.IndexOf("Y");
            int NodeZ = headers.IndexOf("Z");
            int guidIndex = headers.IndexOf("GUID");
            // Nulls in the columns that are read are replaced first, so a missing coordinate
            // becomes "0" and float.Parse returns 0 for it.
            for (int i = 0; i < NodePropNumRecords; i++)
            {
                ReportStepProgress(i, NodePropNumRecords);
                if (NodeDataHeader[i * NodeCol + nameIndex] == null)
                    NodeDataHeader[i * NodeCol + nameIndex] = "";

                if (NodeDataHeader[i * NodeCol + NodeX] == null)
                    NodeDataHeader[i * NodeCol + NodeX] = "0";

                if (NodeDataHeader[i * NodeCol + NodeY] == null)
                    NodeDataHeader[i * NodeCol + NodeY] = "0";

                if (NodeDataHeader[i * NodeCol + NodeZ] == null)
                    NodeDataHeader[i * NodeCol + NodeZ] = "0";

                if (NodeDataHeader[i * NodeCol + guidIndex] == null)
                    NodeDataHeader[i * NodeCol + guidIndex] = "";

                if (NodeDataHeader[i * NodeCol + storyIndex] == null)
                    NodeDataHeader[i * NodeCol + storyIndex] = "";
                
                // Name is the UniqueName column, the same column ExportPointSupports stores as a
                // support's Node.
                Model.Nodes.Add(new Node()
                {
                    Name = NodeDataHeader[i * NodeCol + nameIndex],
                    X = float.Parse(NodeDataHeader[i * NodeCol + NodeX]),
                    Y = float.Parse(NodeDataHeader[i * NodeCol + NodeY]),
                    Z = float.Parse(NodeDataHeader[i * NodeCol + NodeZ]),
                    Storey = NodeDataHeader[i * NodeCol + storyIndex]
                });
            }
        }
        /// <summary>
        /// Adds one PointSupport per row of the restraint table with six fixity flags; if the table
        /// call returns non-zero the method returns without adding anything.
        /// </summary>
        protected override void ExportPointSupports()
        {
            // Only the text "yes", in any letter case, counts as restrained; null, "No" or any
            // other text gives false. For example "YES" gives true and "" gives false.
            bool YesNoToBool(string value)
            {
                return string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase);
            }
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] fieldsKeysIncluded = null;
            int restrRecords = 0;
            string[] RestrDataHeader = null;
            // A failed table call ends the method before any array is touched.
            if (SAPModel.DatabaseTables.GetTableForDisplayArray("Joint Assignments - Restraints", ref fieldKeyList, "", ref tableVersion, ref fieldsKeysIncluded, ref restrRecords, ref RestrDataHeader) != 0) { return; }

            int restrCol = fieldsKeysIncluded.Length;

            // Find column indices for the required names in the header row
            List<string> RestrHeaders = fieldsKeysIncluded.ToList();
            int RestrStoryIndex = RestrHeaders.IndexOf("Story");
            int RestrLabelIndex = RestrHeaders.IndexOf("Label");
            int RestrUniqueNameIndex = RestrHeaders.IndexOf("UniqueName");
            int RestrUXIndex = RestrHeaders.IndexOf("UX");
            int RestrUYIndex = RestrHeaders.IndexOf("UY");
            int RestrUZIndex = RestrHeaders.IndexOf("UZ");
            int RestrRXIndex = RestrHeaders.IndexOf("RX");
            int RestrRYIndex = RestrHeaders.IndexOf("RY");
            int RestrRZIndex = RestrHeaders.IndexOf("RZ");

            for (int i = 0; i < restrRecords; i++)
            {
                ReportStepProgress(i, restrRecords);
                // Label becomes the support's Name and UniqueName its Node; these two cells are
                // read without null defaults.
                String PointLabel = RestrDataHeader[i * restrCol + RestrLabelIndex];
                String PointUniqueName = RestrDataHeader[i * restrCol + RestrUniqueNameIndex];
                Boolean UX = YesNoToBool(RestrDataHeader[i * restrCol + RestrUXIndex]);
                Boolean UY = YesNoToBool(RestrDataHeader[i * restrCol + RestrUYIndex]);
                Boolean UZ = YesNoToBool(RestrDataHeader[i * restrCol + RestrUZIndex]);
                Boolean RX = YesNoToBool(RestrDataHeader[i * restrCol + RestrRXIndex]);
                Boolean RY = YesNoToBool(RestrDataHeader[i * restrCol + RestrRYIndex]);
                Boolean RZ = YesNoToBool(RestrDataHeader[i * restrCol + RestrRZIndex]);

                // Each restraint row becomes one support; no two rows are merged.
                Model.PointSupports.Add(new()
                {
                    Name = PointLabel,
                    Node = PointUniqueName,
                    UX = UX,
                    UY = UY,
                    UZ = UZ,
                    RX = RX,
                    RY = RY,
                    RZ = RZ
                });
            }
        }
        /// <summary>
        /// Walks every area object and, for each whose spring assignment and spring property can
        /// both be read, adds a ShellSupport with the property's three translational stiffnesses,
        /// GUID and description. Areas whose assignment or property call returns non-zero are
        /// skipped.
        /// </summary>
        protected override void ExportShellSupports()
        {            
            int count = 0;
            string[] AreaNames = null;
            SAPModel.AreaObj.GetNameList(ref count, ref AreaNames);
            for (int i = 0; i < count; i++)
            {
                ReportStepProgress(i, count);
                string areaSpring = "";
                // A zero return is treated as success, and areaSpring then holds the assigned
                // spring property name.
                int result = SAPModel.AreaObj.GetSpringAssignment(AreaNames[i], ref areaSpring);
                if (result == 0)
                {
                    double ux = 0, uy = 0, uz = 0;
                    int nonlinearOption = 0, springOption = 0;
                    string soilProfile = "";
                    double endLengthRatio = 0, period = 0;
                    int color = 0;
                    string guid = String.Empty;
                    string Description = String.Empty;
                    // The spring property is looked up by name, so two areas sharing one property
                    // produce two supports with the same Name and stiffnesses but different Area
                    // values.
                    if (SAPModel.PropAreaSpring.GetAreaSpringProp(areaSpring, ref ux, ref uy, ref uz, ref nonlinearOption,ref springOption, ref soilProfile, ref endLengthRatio, ref period, ref color, ref Description, ref guid) == 0)
                    {
                        // Stiffnesses are narrowed from double to float.
                        Model.AreaSupports.Add(new ShellSupport()
                        {
                            Name = areaSpring,
                            Area = AreaNames[i],
                            uxStiffness = (float)ux,
                            uyStiffness = (float)uy,
                            uzStiffness = (float)uz,
                            ID = guid,
                            Description = Description
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Adds one FrameMember per frame object that has a section, a readable type and an
        /// orientation allowed by Options, plus a FrameOffset when any end offset is non-zero and a
        /// FrameModifier when any modifier differs from 1. It also registers each exported frame's
        /// section in CrossSections for ExportCrossSection. Most data comes from FrameObj calls;
        /// only Length comes from the summary table.
        /// </summary>
        protected override void ExportFrames()
        {
            // These outputs are declared once for the whole loop and shared by all frames, so a
            // value that a call leaves unchanged stays as it was for the previous frame.
            int count = 0;
            string[] FramesNames = null;
            string frameType = "";
            string frameSection = "";
            string frameMat = "";
            int numPoints = 0;
            double tension = 0;
            int numSegments = 0;
            double[] wx = null;
            double[] wy = null;
            double[] wz = null;
            string storey = "";
            string label = "";
            string frameGuid = "";
            eFrameDesignOrientation orientation = eFrameDesignOrientation.Beam;
            double[] modifiers = null;
            int cardinalPointNumber = 0;
            bool mirror2 = false;
            bool stiffTransform = false;
            double[] startOffset = null;
            double[] endOffset = null;
            string insertionCSys = "";
            double localAngle = 0;
            bool advancedAxes = false;
            string startNode = "";
            string endNode = "";
            bool[] startReleases = null;
            bool[] endReleases = null;
            double[] startValues = null;
            double[] endValues = null;
            float length = 0;
            int numbPoint = 0;
            string[] pName = null;
            double[] pX = null;
            double[] pY = null;
            double[] pZ = null;

            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] FrameSummaryHeaders = null;
            int FrameSummaryRecordCount = 0;
            string[] FrameSummaryDataHeader = null;
            // Summary table used only to look up each frame's length by its UniqueName.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Assignments - Summary", ref fieldKeyList, "", ref tableVersion, ref FrameSummaryHeaders, ref FrameSummaryRecordCount, ref FrameSummaryDataHeader);
        
            // Row stride of the summary table.
            int FrameSummaryfieldCount = FrameSummaryHeaders.Length;

            // Find column indices for the required names in the header row
            List<string> headers = FrameSummaryHeaders.ToList();
            int storyIndex = headers.IndexOf("Story");
            int labelIndex = headers.IndexOf("Label");
            int nameIndex = headers.IndexOf("UniqueName");
            int typeIndex = headers.IndexOf("Type");
            int LengthIndex = headers.IndexOf("Length");
            int analysisSectionIndex = headers.IndexOf("AnalysisSect");
            int designSectionIndex = headers.IndexOf("DesignSect");
            int maxStaSpaceIndex = headers.IndexOf("MaxStaSpcg");
            int minNumStaIndex = headers.IndexOf("MinNumSta");

            //Get Overall Frame Data
            if (SAPModel.FrameObj.GetNameList(ref count, ref FramesNames) != 0) { return; }
            // The name list call above must return 0, otherwise the method returns before adding
            // anything; each name is then processed in list order.
            for (int i = 0; i < count; i++)
            {
                ReportStepProgress(i, count);
                string nodes = "";
                // frameSection is preset to "None" before GetSection, so a frame whose call leaves
                // it unchanged, or whose section really is "None", is skipped.
                frameSection = "None";
                SAPModel.FrameObj.GetSection(FramesNames[i], ref frameSection, ref frameMat);
                if (frameSection == "None") { continue; }

                // A non-zero return from the type call skips the frame as well.
                if (SAPModel.FrameObj.GetTypeOAPI(FramesNames[i], ref frameType) != 0) { continue; }

                // Linear search of the summary rows for this frame's UniqueName; the first match
                // sets length. The whole table is scanned once per frame.
                for (int j = 0; j < FrameSummaryRecordCount; j++)
                {
                    if (FramesNames[i] == FrameSummaryDataHeader[j * FrameSummaryfieldCount + nameIndex])
                    {
                        length = float.Parse(FrameSummaryDataHeader[j * FrameSummaryfieldCount + LengthIndex]);
                        break;
                    }
                }

                // Label and story, curve data, section modifiers, GUID and orientation are all
                // read before the orientation filter, so these calls run even for frames that are
                // then skipped.
                SAPModel.FrameObj.GetLabelFromName(FramesNames[i], ref label, ref storey);
                SAPModel.FrameObj.GetCurved_2(FramesNames[i], ref numPoints, ref tension, ref numSegments, ref wx, ref wy, ref wz);
                SAPModel.PropFrame.GetModifiers(frameSection, ref modifiers);               
                SAPModel.FrameObj.GetGUID(FramesNames[i], ref frameGuid);
                SAPModel.FrameObj.GetDesignOrientation(FramesNames[i], ref orientation);
                // Beams need Options.ExportBeams and columns Options.ExportColumns, while any
                // other orientation is always exported. A skipped frame does not register its
                // section, so ExportCrossSection omits it unless another exported frame uses it.
                if (orientation == eFrameDesignOrientation.Beam && !Options.ExportBeams) continue;
                if (orientation == eFrameDesignOrientation.Column && !Options.ExportColumns) continue;

                // This call comes after the section's GetModifiers and writes the same array, so
                // the exported modifiers are the frame object's own.
                SAPModel.FrameObj.GetModifiers(FramesNames[i], ref modifiers);

                // startOffset and endOffset hold at least three components, read below as X, Y and
                // Z.
                SAPModel.FrameObj.GetInsertionPoint(FramesNames[i], ref cardinalPointNumber, ref mirror2, ref stiffTransform, ref startOffset, ref endOffset, ref insertionCSys);
                SAPModel.FrameObj.GetLocalAxes(FramesNames[i], ref localAngle, ref advancedAxes);
                // The start and end point names feed Node1, Node2 and the coordinate lookups for
                // the local axes.
                SAPModel.FrameObj.GetPoints(FramesNames[i], ref startNode, ref endNode);
                SAPModel.FrameObj.GetReleases(FramesNames[i], ref startReleases, ref endReleases, ref startValues, ref endValues);
                // A straight frame, with no curve points, lists its two end points as "start;end".
                // A curved one lists every model point whose global coordinates lie within 0.001
                // of a curve point in all three axes, in curve-point order; a curve point that
                // matches no model point adds nothing.
                if (numPoints == 0)
                {
                    nodes = startNode + ";" + endNode;
                }
                else
                {
                    // All model points are fetched again for each curved frame and compared
                    // against every curve point, so the work grows with the number of points times
                    // the number of curve points.
                    SAPModel.PointObj.GetAllPoints(ref numbPoint, ref pName, ref pX, ref pY, ref pZ, "Global");
                    for (int k = 0; k < numPoints; k++)
                    {
                        for (int l = 0; l < numbPoint; l++)
                        {
                            if (Math.Abs(pX[l] - wx[k]) < 0.001 && Math.Abs(pY[l] - wy[k]) < 0.001 && Math.Abs(pZ[l] - wz[k]) < 0.001)
                            {
                                // The first curve point's match starts the list, and later matches
                                // are appended after ';'.
                                if (k == 0) { nodes = pName[l]; }
                                else { nodes += ";" + pName[l]; }
                            }
                        }
                    }
                }

                //Frame segments
                string frameSegment = null;
                // The curve point count picks the segment label; any count outside 0 to 4 leaves
                // Segments null.
                switch (numPoints)
                {
                    case 0:
                        // Individual Frame Element
                        frameSegment = "Line";
                        break;
                    case 1:
                        frameSegment = "Circular Curve"; // Single Curve
                        break;
                    case 2:
                        frameSegment = "Multilinear Curve";
                        break;
                    case 3:
                        frameSegment = "Bezier Curve";
                        break;
                    case 4:
                        frameSegment = "Spline Curve";
                        break;
                }

                //Cardinal Points
                string cardinalPoint = null;
                // Cardinal point numbers 1 to 11 map to the position names; any other number
                // leaves CardinalPoint null.
                switch (cardinalPointNumber)
                {
                    case 1:
                        cardinalPoint = "BottomLeft";
                        break;
                    case 2:
                        cardinalPoint = "BottomMiddle";
                        break;
                    case 3:
                        cardinalPoint = "BottomRight";
                        break;
                    case 4:
                        cardinalPoint = "MiddleLeft";
                        break;
                    case 5:
                        cardinalPoint = "MiddleMiddle";
                        break;
                    case 6:
                        cardinalPoint = "MiddleRight";
                        break;
                    case 7:
                        cardinalPoint = "TopLeft";
                        break;
                    case 8:
                        cardinalPoint = "TopMiddle";
                        break;
                    case 9:
                        cardinalPoint = "TopRight";
                        break;
                    case 10:
                        cardinalPoint = "Centroid";
                        break;
                    case 11:
                        cardinalPoint = "ShearCenter";
                        break;
                }

                List<Vector3> joint = new();
                double xp = 0;
                double yp = 0;
                double zp = 0;
                // Global coordinates of both ends are narrowed to float; xp, yp and zp are reused
                // for the end point after the start vector has been built, so the order of these
                // calls matters.
                SAPModel.PointObj.GetCoordCartesian(startNode, ref xp, ref yp, ref zp, "Global");
                joint.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                SAPModel.PointObj.GetCoordCartesian(endNode, ref xp, ref yp, ref zp, "Global");
                joint.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                Vector3 start = joint[0];
                Vector3 end = joint[1];
                string localAxisX = "";
                string localAxisY = "";
                string localAxisZ = "";
                // Writes the three local axis strings by ref from the start and end vectors.
                GenerateLocalAxis(start, end, ref localAxisX, ref localAxisY, ref localAxisZ);
                FrameSummaryDataHeader[i * FrameSummaryfieldCount + labelIndex] = FrameSummaryDataHeader[i * FrameSummaryfieldCount + labelIndex] ?? "";
                //Add frame member
                Model.Frames.Add(new FrameMember()
                {
                    Name = FramesNames[i],
                    Segments = frameSegment,
                    Storey = storey,
                    Nodes = nodes,
                    Node1 = startNode,
                    Node2 = endNode,
                    Length = length,
                    CardinalPoint = cardinalPoint,
                    CrossSection = frameSection,
                    Type = orientation.ToString(),
                    LocalAxisX = localAxisX,
                    LocalAxisY = localAxisY,
                    LocalAxisZ = localAxisZ
                });

                //Add FrameOffset
                if (startOffset[0] != 0 || startOffset[1] != 0 || startOffset[2] != 0 || endOffset[0] != 0 || endOffset[1] != 0 || endOffset[2] != 0)
                {
                    // An offset entry is recorded only when at least one of the six start or end
                    // components is non-zero; a start offset of (0, 0, 50) with a zero end offset
                    // adds one entry with Z1 = 50.
                    Model.FrameOffsets.Add(new FrameOffset()
                    {
                        Name = FramesNames[i],
                        X1 = (float)startOffset[0],
                        Y1 = (float)startOffset[1],
                        Z1 = (float)startOffset[2],
                        X2 = (float)endOffset[0],
                        Y2 = (float)endOffset[1],
                        Z2 = (float)endOffset[2]
                    });
                }

                //Add FrameModifiers
                if (modifiers[0] != 1 || modifiers[1] != 1 || modifiers[2] != 1 || modifiers[3] != 1 || modifiers[4] != 1 || modifiers[5] != 1 || modifiers[6] != 1 || modifiers[7] != 1)
                {
                    // A modifier entry is recorded only when one of the eight modifiers differs
                    // from 1; a frame with all ones except index 5 at 0.7 adds an entry with Izz =
                    // 0.7.
                    Model.FrameModifiers.Add(new FrameModifier()
                    {
                        Name = FramesNames[i],
                        Area = (float)modifiers[0],
                        Asy = (float)modifiers[1],
                        Asz = (float)modifiers[2],
                        Torsion = (float)modifiers[3],
                        Iyy = (float)modifiers[4],
                        Izz = (float)modifiers[5],
                        Mass = (float)modifiers[6],
                        Weight = (float)modifiers[7]
                    });
                }
                // Marks the section as used by an exported frame; the ContainsKey test avoids
                // adding a duplicate key when several frames share one section.
                if (!CrossSections.ContainsKey(frameSection))
                {
                    CrossSections.Add(frameSection, true);
                }
            }
        }

        /// <summary>
        /// Adds one slab or wall per row of the area summary table, using three tables: the summary
        /// for name, story, section and pier, the section summary for material, thickness and type,
        /// and the insertion point table for the cardinal point. A row becomes a slab when its
        /// combined type text contains "Slab", otherwise a wall, and each kind is added only when
        /// its option is on.
        /// </summary>
        protected override void ExportShells()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] AreaSummaryHeaders = null;
            int AreaSummaryRecordCount = 0;
            string[] AreaSummaryDataHeader = null;
            string[] secFieldKeyList = null;
            int secTableVersion = 0;
            string[] AreaSecHeaders = null;
            int AreaSecRecordCount = 0;
            string[] AreaSecDataHeader = null;
            string[] locFieldKeyList = null;
            int locTableVersion = 0;
            string[] AreaInsertionPointHeaders = null;
            int AreaInsertionPointRecordCount = 0;
            string[] AreaInsertionPointDataHeader = null;
            // All three tables are fetched once before the loop and then indexed by row.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Assignments - Summary", ref fieldKeyList, "", ref tableVersion, ref AreaSummaryHeaders, ref AreaSummaryRecordCount, ref AreaSummaryDataHeader);
            //Get Section Summary
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Section Property Definitions - Summary", ref secFieldKeyList, "", ref secTableVersion, ref AreaSecHeaders, ref AreaSecRecordCount, ref AreaSecDataHeader);
            //Get Insertion Points
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Assignments - Insertion Point", ref locFieldKeyList, "", ref locTableVersion, ref AreaInsertionPointHeaders, ref AreaInsertionPointRecordCount, ref AreaInsertionPointDataHeader);

            // Row strides of the three tables.
            int AreaSummaryfieldCount = AreaSummaryHeaders.Length;
            int areaSecFieldCount = AreaSecHeaders.Length;
            int areaInsertionPointFieldCount = AreaInsertionPointHeaders.Length;
            // Find column indices for the required names in the header row
            List<string> AreaSummaryHeadersList = AreaSummaryHeaders.ToList();
            List<string> AreaSecHeadersList = AreaSecHeaders.ToList();
            List<string> AreaInsertionPointHeadersList = AreaInsertionPointHeaders.ToList();
            int storyIndex = AreaSummaryHeadersList.IndexOf("Story");
            int sectPropCol = AreaSummaryHeadersList.IndexOf("SectProp");
            int nameIndex = AreaSummaryHeadersList.IndexOf("UniqueName");
            int pierIndex = AreaSummaryHeadersList.IndexOf("Pier");
            int matCol = AreaSecHeadersList.IndexOf("Material");
            int tCol = AreaSecHeadersList.IndexOf("TotalThick");
            int typeCol = AreaSecHeadersList.IndexOf("Type");
            int analCol = AreaSecHeadersList.IndexOf("AnalType");
            int systemPlanCol = AreaInsertionPointHeadersList.IndexOf("CardinalPt");
            // Every summary cell of the row is defaulted to "" before use, so the section, name,
            // story and column 3 strings below are never null.
            for (int i = 0; i < AreaSummaryRecordCount; i++)
            {
                ReportStepProgress(i, AreaSummaryRecordCount);
                string matName = "";
                // t starts as "0", so float.Parse gives a zero thickness when the section is
                // missing from the section summary; matName and type stay "" in that case.
                string t = "0";
                string type = "";
                string systemPlane = "";
                string pierLabel = "";
                double localAngle = 0;
                bool advancedAxes = false;
                int numberPoints = 0;
                string[] points = null;
                int numberEdges = 0;
                int offsetType = 0;
                int[] curveTypes = null;
                double[] tensions = null;
                int[] numberCurvePoints = null;
                double[] wx = null;
                double[] wy = null;
                double[] wz = null;
                double[] offsets = null;
                //Get Basic Info
                for (int j = 0; j < AreaSummaryHeadersList.Count; j++)
                {
                    AreaSummaryDataHeader[i * AreaSummaryfieldCount + j] = AreaSummaryDataHeader[i * AreaSummaryfieldCount + j] ?? "";
                }
                // Section and unique name of the area for this summary row.
                string sectionName = AreaSummaryDataHeader[i * AreaSummaryfieldCount + sectPropCol];
                string areaName = AreaSummaryDataHeader[i * AreaSummaryfieldCount + nameIndex];
                // The Pier column is optional; without that header pierLabel stays "" and walls
                // get an empty Pier.
                if (pierIndex != -1) { pierLabel = AreaSummaryDataHeader[i * AreaSummaryfieldCount + pierIndex]; }
                // Get properties from shell section
                for (int j = 0; j < AreaSecRecordCount; j++)
                {
                    // The section summary is matched on its first column, compared with the
                    // section name; the first match wins.
                    if (sectionName == AreaSecDataHeader[j * areaSecFieldCount])
                    {
                        matName = AreaSecDataHeader[j * areaSecFieldCount + matCol];
                        t = AreaSecDataHeader[j * areaSecFieldCount + tCol];
                        // type joins the section's Type and AnalType cells with '-', for example
                        // "Slab" and "Membrane" give "Slab-Membrane"; the Slab test below searches
                        // this combined text.
                        type = AreaSecDataHeader[j * areaSecFieldCount + typeCol] + "-" + AreaSecDataHeader[j * areaSecFieldCount + analCol];
                        break;
                    }
                }

                // Local axes, corner point names, offsets and curved-edge data come from object
                // calls; points becomes Nodes and offsets[2] the ZOffset.
                SAPModel.AreaObj.GetLocalAxes(areaName, ref localAngle, ref advancedAxes);
                SAPModel.AreaObj.GetPoints(areaName, ref numberPoints, ref points);
                SAPModel.AreaObj.GetOffsets3(areaName, ref offsetType, ref offsets);
                SAPModel.AreaObj.GetCurvedEdges(areaName, ref numberEdges, ref curveTypes, ref tensions, ref numberCurvePoints, ref wx, ref wy, ref wz);

                //Describe edge types
                string nodes;
                nodes = "";
                for (int j = 0; j < curveTypes.Length; j++)
                {
                    switch (curveTypes[j])
                    {
                        case 0:
                            nodes += "Line";
                            break;
                        case 1:
                            nodes += "Circular Curve";
                            break;
                        case 2:
                            nodes += "Multilinear Curve";
                            break;
                        case 3:
                            nodes += "Bezier Curve";
                            break;
                        case 4:
                            nodes += "Spline Curve";
                            break;
                    }
                    if (j != curveTypes.Length - 1) { nodes += ";"; }
                }
                //Get insertion point
                systemPlane = AreaInsertionPointDataHeader[i * areaInsertionPointFieldCount + systemPlanCol];
                // Row i of the insertion point table, read just above, supplies systemPlane, so
                // that table must list areas in the summary's order. isPier tests the summary's
                // column 3 against "None": area "A7" with "P2" there is named "A7-P2", and with
                // "None" it becomes "A7-Opening".
                bool isPier = AreaSummaryDataHeader[i * AreaSummaryfieldCount + 3] != "None";
                string shellType = isPier ? AreaSummaryDataHeader[i * AreaSummaryfieldCount + 3] : "Opening";
                //Wall and Slab Section
                if (type.Contains("Slab"))
                {
                    //Add Slab
                    if (Options.ExportSlabs)
                    {
                        // The slab name is UniqueName plus "-" plus shellType; thickness parses t
                        // in the present length unit, and ZOffset is the third offset value
                        // narrowed to float.
                        Model.Slabs.Add(new ShellSection()
                        {
                            Name = AreaSummaryDataHeader[i * AreaSummaryfieldCount + nameIndex] + "-" + shellType,
                            Storey = AreaSummaryDataHeader[i * AreaSummaryfieldCount + storyIndex],
                            Thickness = float.Parse(t),
                            Type = type,
                            SystemPlane = systemPlane,
                            ZOffset = (float)offsets[2],
                            Material = matName,
                            Nodes = points
                        });
                    }
                }
                else
                {
                    //Add Wall
                    if (Options.ExportWalls)
                    {
                        // Walls take the same fields as slabs plus the Pier label; any type text
                        // without "Slab" lands here, including the empty type of a section missing
                        // from the section summary.
                        Model.Walls.Add(new WallSection()
                        {
                            Name = AreaSummaryDataHeader[i * AreaSummaryfieldCount + nameIndex] + "-" + shellType,
                            Storey = AreaSummaryDataHeader[i * AreaSummaryfieldCount + storyIndex],
                            Thickness = float.Parse(t),
                            Type = type,
                            SystemPlane = systemPlane,
                            ZOffset = (float)offsets[2],
                            Material = matName,
                            Nodes = points,
                            Pier = pierLabel
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Turns the distributed frame load table into FrameLoad entries, merging consecutive rows
        /// that name the same frame into one entry whose values and distances are ';'-joined. The
        /// direction text comes from the frame's end coordinates for local directions and from
        /// fixed unit vectors for global and gravity ones. Columns are addressed by fixed offsets
        /// rather than header names.
        /// </summary>
        protected override void ExportCurveAction()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] FrameLineLoadAssHeaders = null;
            int FrameLineLoadAssRecordCount = 0;
            string[] FrameLineLoadAssDataHeader = null;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Loads Assignments - Distributed", ref fieldKeyList, "", ref tableVersion, ref FrameLineLoadAssHeaders, ref FrameLineLoadAssRecordCount, ref FrameLineLoadAssDataHeader);

            // Row stride of the distributed load table.
            int FrameLineLoadAssfield = FrameLineLoadAssHeaders.Length;

            string coordinateSystem = "";
            string option = "";
            string direction = "";
            string value = "";
            eLoadPatternType patternType = 0;
            int numberItems = 0;
            string[] frameNames = null;
            string[] loadPat = null;
            int[] myType = null;
            string[] cSys = null;
            int[] dir = null;
            double[] rd1 = null;
            double[] rd2 = null;
            double[] dist1 = null;
            double[] dist2 = null;
            double[] val1 = null;
            double[] val2 = null;
            int groupCount;

            // i advances by groupCount at the end of each pass, so rows merged into a group are
            // not visited again.
            int i = 0;
            while (i < FrameLineLoadAssRecordCount)
            {
                ReportStepProgress(i, FrameLineLoadAssRecordCount);
                groupCount = 1;
                // Null cells in the fixed columns are defaulted in place: text columns 2, 3, 4, 7,
                // 8 and 13 to "", numeric columns 9 to 12 to "0".
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2] ?? "";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 3] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 3] ?? "";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4] ?? "";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 7] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 7] ?? "";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 8] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 8] ?? "";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 9] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 9] ?? "0";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 10] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 10] ?? "0";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 11] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 11] ?? "0";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 12] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 12] ?? "0";
                FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 13] = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 13] ?? "";
                // When column 7 is "0" and column 8 is "1", the row is stored as a single value
                // with an empty Distance; otherwise value holds a start;end pair and option the
                // two distances from columns 9 and 10. Force rows read columns 11 and 12, other
                // load types 13 and 14.
                if (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 7] == "0" && FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 8] == "1")
                {
                    if (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4] == "Force")
                    {
                        value = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 11];
                    }
                    else value = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 13];
                    option = "";
                }
                else
                {
                    if (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4] == "Force")
                    {
                        value = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 11] + ";" + FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 12];
                    }
                    else value = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 13] + ";" + FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 14];
                    option = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 9] + ";" + FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 10];
                }
                // Following rows with the same column 2 text are folded in, each appending its
                // value pair and distance pair, until the first row for another frame. With rows 0
                // to 2 for frame F1 and row 3 for F2, the first load covers rows 0 to 2,
                // groupCount is 3, and the next pass starts at row 3.
                for (int j = i + 1; j <= FrameLineLoadAssRecordCount - 1; j++)
                {
                    FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 2] = FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 2] ?? "";
                    FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 9] = FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 9] ?? "0";
                    FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 10] = FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 10] ?? "0";
                    FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 11] = FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 11] ?? "0";
                    FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 12] = FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 12] ?? "0";
                    // Grouping compares only column 2, so rows of the same frame in different load
                    // patterns merge, and the first row's pattern and load type stand for the
                    // whole group.
                    if (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2] == FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 2])
                    {
                        if (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4] == "Force")
                        {
                            value = value + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 11] + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 12];
                        }
                        else value = value + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 13] + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 14];
                        option = option + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 9] + ";" + FrameLineLoadAssDataHeader[j * FrameLineLoadAssfield + 10];
                        groupCount++;
                    }
                    else { break; }
                }

                SAPModel.FrameObj.GetLoadDistributed(FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2], ref numberItems, ref frameNames, ref loadPat, ref myType, ref cSys, ref dir, ref rd1, ref rd2, ref dist1, ref dist2, ref val1, ref val2, eItemType.Objects);
                SAPModel.LoadPatterns.GetLoadType(FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 3], ref patternType);

                string joint1 = "";
                string joint2 = "";
                double xp = 0;
                double yp = 0;
                double zp = 0;
                // The frame's end coordinates give the axis for local directions; planeAxis1 is
                // the unit vector from the first end to the second.
                SAPModel.FrameObj.GetPoints(FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2], ref joint1, ref joint2);
                List<Vector3> points = new();
                SAPModel.PointObj.GetCoordCartesian(joint1, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                SAPModel.PointObj.GetCoordCartesian(joint2, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                Vector3 planeAxis1 = Vector3.Normalize(points[1] - points[0]);
                // c and s are the cosine and sine of 90 degrees; in double, c is a tiny non-zero
                // value near 6e-17 rather than 0, and rounding to 3 decimals removes it from the
                // printed text.
                double c = Math.Cos(Math.PI / 2);
                double s = Math.Sin(Math.PI / 2);
                Vector3 planeAxis2 = new();

                switch (FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 5])
                {
                    // Local-1 prints the member axis itself, each component rounded to 3 decimals.
                    case "Local-1":
                        direction = $"{Math.Round(planeAxis1.X, 3)},{Math.Round(planeAxis1.Y, 3)},{Math.Round(planeAxis1.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-2":
                        // Local-2 rotates the axis 90 degrees about global Y, mapping (x, y, z) to
                        // about (z, y, -x); a vertical member (0, 0, 1) gives "1,0,0".
                        planeAxis2 = new((float)(-planeAxis1.X * c + planeAxis1.Z * s), planeAxis1.Y, (float)(-planeAxis1.X * s + planeAxis1.Z * c));
                        direction = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-3":
                        // Local-3 drops the Z component and rotates 90 degrees within the XY
                        // plane, mapping (x, y) to about (y, -x); a member along Y, (0, 1, 0),
                        // gives "1,0,0".
                        planeAxis1.Z = 0;
                        planeAxis2 = new((float)(-planeAxis1.X * c + planeAxis1.Y * s), (float)(-planeAxis1.X * s + planeAxis1.Y * c), 0);
                        direction = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    // Gravity, global X and global Y, with or without the Proj suffix, map to
                    // fixed unit vectors in the Global system.
                    case "Gravity Proj":
                    case "Gravity":
                        direction = "0,0,-1";
                        coordinateSystem = "Global";
                        break;
                    case "Global-X Proj":
                    case "Global-X":
                        direction = "1,0,0";
                        coordinateSystem = "Global";
                        break;
                    case "Global-Y Proj":
                    case "Global-Y":
                        direction = "0,1,0";
                        coordinateSystem = "Global";
                        break;
                    default:
                        break;
                }

                // Name numbers the load by the index of its group's first row plus 1, so numbers
                // skip where rows were merged: groups starting at rows 0 and 3 become "Frame Load
                // 1" and "Frame Load 4".
                Model.FrameLoads.Add(new FrameLoad()
                {
                    Name = "Frame Load " + (i + 1).ToString(),
                    Member = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 2],
                    ID = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 13],
                    LoadType = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 4],
                    LoadGroup = FrameLineLoadAssDataHeader[i * FrameLineLoadAssfield + 3],
                    CoordinateSystem = coordinateSystem,
                    LoadValue = value,
                    LoadVector = direction,
                    Distance = option,
                });

                // Skips past every row consumed by this group.
                i += groupCount;
            }
        }
        /// <summary>
        /// Adds ShellLoad entries from four area load tables in turn: uniform, non-uniform,
        /// temperature and wind pressure coefficients. Only the uniform table uses header-name
        /// lookups, derives a direction from the area's first edge and parses a load value; the
        /// other three use fixed column offsets and store the load pattern's type as LoadGroup. The
        /// same locals are refilled by each table call.
        /// </summary>
        protected override void ExportSurfaceAction()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] AreaLoadAssHeaders = null;
            int AreaLoadAssRecordCount = 0;
            string[] AreaLoadAssDataHeader = null;
            // Uniform area loads come first and are the only ones with a parsed load value.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Load Assignments - Uniform", ref fieldKeyList, "", ref tableVersion, ref AreaLoadAssHeaders, ref AreaLoadAssRecordCount, ref AreaLoadAssDataHeader);

            int AreaLoadAssField = AreaLoadAssHeaders.Length;

            // Find column indices for the required names in the header row
            List<string> AreaUniLoadAssheaders = AreaLoadAssHeaders.ToList();
            // Positions in the uniform table by header name; the direction switch below still uses
            // the fixed column 4.
            int storyIndex = AreaUniLoadAssheaders.IndexOf("Story");
            int labelIndex = AreaUniLoadAssheaders.IndexOf("Label");
            int nameIndex = AreaUniLoadAssheaders.IndexOf("UniqueName");
            int loadPatternIndex = AreaUniLoadAssheaders.IndexOf("LoadPattern");
            int dirIndex = AreaUniLoadAssheaders.IndexOf("Dir");
            int loadIndex = AreaUniLoadAssheaders.IndexOf("Load");
            int guidIndex = AreaUniLoadAssheaders.IndexOf("GUID");

            string coordinateSystem = "";
            string dir = "";
            int numberItems = 0;
            string[] areaNames = null;
            string[] loadPat = null;
            string[] cSys = null;
            int[] directions = null;
            double[] values = null;
            string joint1 = "";
            string joint2 = "";
            int numberPoints = 0;
            string[] areaPoints = null;
            double xp = 0;
            double yp = 0;
            double zp = 0;
            
            eLoadPatternType lpType = 0;
            for (int i = 0; i < AreaLoadAssRecordCount; i++)
            {
                ReportStepProgress(i, AreaLoadAssRecordCount);
                // Nulls in the name, pattern, load and GUID cells are defaulted, so the object
                // calls get a string and float.Parse gets "0" for a missing load.
                if (AreaLoadAssDataHeader[i * AreaLoadAssField + nameIndex] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + nameIndex] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + loadPatternIndex] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + loadPatternIndex] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + loadIndex] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + loadIndex] = "0";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + guidIndex] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + guidIndex] = "";

                SAPModel.AreaObj.GetLoadUniform(AreaLoadAssDataHeader[i * AreaLoadAssField + nameIndex], ref numberItems, ref areaNames, ref loadPat, ref cSys, ref directions, ref values, eItemType.Objects);
                SAPModel.LoadPatterns.GetLoadType(AreaLoadAssDataHeader[i * AreaLoadAssField + loadPatternIndex], ref lpType);

                // The area's first two corner points define planeAxis1, the unit vector along its
                // first edge, from which the local directions are computed.
                SAPModel.AreaObj.GetPoints(AreaLoadAssDataHeader[i * AreaLoadAssField + nameIndex], ref numberPoints, ref areaPoints);
                joint1 = areaPoints[0];
                joint2 = areaPoints[1];
                List<Vector3> points = new();
                SAPModel.PointObj.GetCoordCartesian(joint1, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                SAPModel.PointObj.GetCoordCartesian(joint2, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                Vector3 planeAxis1 = Vector3.Normalize(points[1] - points[0]);
                // Same 90-degree cosine and sine as for frame loads; rounding hides the tiny
                // cosine in the printed text.
                double c = Math.Cos(Math.PI / 2);
                double s = Math.Sin(Math.PI / 2);
                Vector3 planeAxis2 = new();

                switch (AreaLoadAssDataHeader[i * AreaLoadAssField + 4])
                {
                    case "Local-1":
                        dir = $"{Math.Round(planeAxis1.X, 3)},{Math.Round(planeAxis1.Y, 3)},{Math.Round(planeAxis1.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-2":
                        // Local-2 uses the same rotation about global Y as frame loads.
                        planeAxis2 = new((float)(-planeAxis1.X * c + planeAxis1.Z * s), planeAxis1.Y, (float)(-planeAxis1.X * s + planeAxis1.Z * c));
                        dir = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-3":
                        // Local-3 here rotates about global X instead, mapping (x, y, z) to about
                        // (x, z, -y); an edge along Z, (0, 0, 1), gives "0,1,0".
                        planeAxis2 = new(planeAxis1.X, (float)(-planeAxis1.Y * c + planeAxis1.Z * s), (float)(-planeAxis1.Y * s + planeAxis1.Z * c));
                        dir = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Gravity Proj":
                    case "Gravity":
                        dir = "0,0,-1";
                        coordinateSystem = "Global";
                        break;
                    case "Global-X Proj":
                    case "Global-X":
                        dir = "1,0,0";
                        coordinateSystem = "Global";
                        break;
                    case "Global-Y Proj":
                    case "Global-Y":
                        dir = "0,1,0";
                        coordinateSystem = "Global";
                        break;
                    default:
                        break;
                }

                // Uniform loads are always stored as Pressure, uniform and not localized; Name
                // numbers rows from 1, and LoadValue is the parsed Load column.
                Model.ShellLoads.Add(new ShellLoad()
                {
                    Name = "Surface Load " + (i + 1).ToString(),
                    ID = AreaLoadAssDataHeader[i * AreaLoadAssField + guidIndex],
                    Member = AreaLoadAssDataHeader[i * AreaLoadAssField + nameIndex],
                    LoadType = "Pressure",
                    LoadGroup = AreaLoadAssDataHeader[i * AreaLoadAssField + loadPatternIndex],
                    IfUniform = true,
                    IfLocalized = false,
                    CoordinateSystem = coordinateSystem,
                    LoadValue = float.Parse(AreaLoadAssDataHeader[i * AreaLoadAssField + loadIndex]),
                    LoadVector = dir
                });
            }

            // The non-uniform table call reuses the same variables, so the header array and record
            // count now describe this table, and the stride is recomputed next.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Load Assignments - Non-uniform", ref fieldKeyList, "", ref tableVersion, ref AreaLoadAssHeaders, ref AreaLoadAssRecordCount, ref AreaLoadAssDataHeader);

            AreaLoadAssField = AreaLoadAssHeaders.Length;

            for (int i = 0; i < AreaLoadAssRecordCount; i++)
            {
                ReportStepProgress(i, AreaLoadAssRecordCount);
                // Fixed columns in this table: 2 is used as the member, 3 as the pattern name, 10
                // as the ID and 4 as the direction text.
                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 2] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 2] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 3] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 3] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 10] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 10] = "";

                // GetLoadType turns the pattern name into its pattern type; the type's name
                // becomes LoadGroup while the pattern name becomes Name.
                SAPModel.LoadPatterns.GetLoadType(AreaLoadAssDataHeader[i * AreaLoadAssField + 3], ref lpType);

                // Direction text maps to fixed vectors for gravity and global X and Y, with or
                // without Proj; any other text, including local directions, gives an empty vector.
                Model.ShellLoads.Add(new ShellLoad()
                {
                    Name = AreaLoadAssDataHeader[i * AreaLoadAssField + 3],
                    ID = AreaLoadAssDataHeader[i * AreaLoadAssField + 10],
                    Member = AreaLoadAssDataHeader[i * AreaLoadAssField + 2],
                    LoadGroup = lpType.ToString(),
                    IfUniform = false,
                    IfLocalized = false,
                    LoadVector = AreaLoadAssDataHeader[i * AreaLoadAssField + 4] switch { "Gravity" or "Gravity Proj" => "0,0,-1", "Global-X" or "Global-X Proj" => "1,0,0", "Global-Y" or "Global-Y Proj" => "0,1,0", _ => "" }
                });
            }

            // Temperature loads use the same member and pattern columns, with column 6 as the ID
            // and no direction vector.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Load Assignments - Temperature", ref fieldKeyList, "", ref tableVersion, ref AreaLoadAssHeaders, ref AreaLoadAssRecordCount, ref AreaLoadAssDataHeader);

            AreaLoadAssField = AreaLoadAssHeaders.Length;
            for (int i = 0; i < AreaLoadAssRecordCount; i++)
            {
                ReportStepProgress(i, AreaLoadAssRecordCount);
                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 2] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 2] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 3] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 3] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 6] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 6] = "";

                SAPModel.LoadPatterns.GetLoadType(AreaLoadAssDataHeader[i * AreaLoadAssField + 3], ref lpType);

                Model.ShellLoads.Add(new ShellLoad()
                {
                    Name = AreaLoadAssDataHeader[i * AreaLoadAssField + 3],
                    ID = AreaLoadAssDataHeader[i * AreaLoadAssField + 6],
                    Member = AreaLoadAssDataHeader[i * AreaLoadAssField + 2],
                    LoadGroup = lpType.ToString(),
                    IfUniform = false,
                    IfLocalized = false,
                    LoadVector = ""
                });
            }
            // Wind pressure coefficient loads are read with the same fixed layout as temperature
            // loads.
            SAPModel.DatabaseTables.GetTableForDisplayArray("Area Load Assignments - Wind Pressure Coefficients", ref fieldKeyList, "", ref tableVersion, ref AreaLoadAssHeaders, ref AreaLoadAssRecordCount, ref AreaLoadAssDataHeader);
            AreaLoadAssField = AreaLoadAssHeaders.Length;
            for (int i = 0; i < AreaLoadAssRecordCount; i++)
            {
                ReportStepProgress(i, AreaLoadAssRecordCount);
                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 2] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 2] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 3] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 3] = "";

                if (AreaLoadAssDataHeader[i * AreaLoadAssField + 6] == null)
                    AreaLoadAssDataHeader[i * AreaLoadAssField + 6] = "";

                SAPModel.LoadPatterns.GetLoadType(AreaLoadAssDataHeader[i * AreaLoadAssField + 3], ref lpType);

                Model.ShellLoads.Add(new ShellLoad()
                {
                    Name = AreaLoadAssDataHeader[i * AreaLoadAssField + 3],
                    ID = AreaLoadAssDataHeader[i * AreaLoadAssField + 6],
                    Member = AreaLoadAssDataHeader[i * AreaLoadAssField + 2],
                    LoadGroup = lpType.ToString(),
                    IfUniform = false,
                    IfLocalized = false,
                    LoadVector = ""
                });
            }
        }
        /// <summary>
        /// Adds one NodalLoad per row of the frame point load table, with the direction derived as
        /// for distributed frame loads, the value from a fixed column chosen by load type, and the
        /// distance along the member from column 8. Nothing is added if the table call fails.
        /// </summary>
        protected override void ExportPointAction()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] PointLoadAssHeaders = null;
            int PointLoadAssRecordCount = 0;
            string[] PointLoadAssDataHeader = null;
            // A non-zero return ends the method before any cell is read.
            if (SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Loads Assignments - Point", ref fieldKeyList, "", ref tableVersion, ref PointLoadAssHeaders, ref PointLoadAssRecordCount, ref PointLoadAssDataHeader) != 0) { return; }

            int PointLoadAssfield = PointLoadAssHeaders.Length;

            // Find the GUID column in the header row
            int guidIndex = 0;
            // Finds the GUID column; if there is none, guidIndex stays 0 and the ID comes from the
            // first column.
            for (int i = 0; i < PointLoadAssfield; i++)
            {
                if (PointLoadAssHeaders[i] == "GUID")
                {
                    guidIndex = i;
                    break;
                }
            }

            float value = 0;
            string coordinateSystem = "";
            string direction = "";
            int numberItems = 0;
            string[] frameNames = null;
            string[] loadPat = null;
            int[] myType = null;
            string[] cSys = null;
            int[] dir = null;
            double[] relDist = null;
            double[] dist = null;
            double[] loadValues = null;
            string joint1 = "";
            string joint2 = "";
            double xp = 0;
            double yp = 0;
            double zp = 0;

            eLoadPatternType lpType = 0;
            for (int i = 0; i < PointLoadAssRecordCount; i++)
            {
                ReportStepProgress(i, PointLoadAssRecordCount);
                // Nulls are defaulted in place: text columns to "", the distance and force value
                // columns 8 and 9 to "0".
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 2] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 2] = "";

                if (PointLoadAssDataHeader[i * PointLoadAssfield + 3] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 3] = "";

                if (PointLoadAssDataHeader[i * PointLoadAssfield + 4] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 4] = "";
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 5] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 5] = "";
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 8] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 8] = "0";
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 9] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 9] = "0";
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 10] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + 10] = "";
                if (PointLoadAssDataHeader[i * PointLoadAssfield + guidIndex] == null)
                    PointLoadAssDataHeader[i * PointLoadAssfield + guidIndex] = "";

                // The frame named in column 2 gives its end points, and planeAxis1 is computed
                // from them as for distributed loads.
                SAPModel.FrameObj.GetPoints(PointLoadAssDataHeader[i * PointLoadAssfield + 2], ref joint1, ref joint2);
                List<Vector3> points = new();
                SAPModel.PointObj.GetCoordCartesian(joint1, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                SAPModel.PointObj.GetCoordCartesian(joint2, ref xp, ref yp, ref zp, "Global");
                points.Add(new Vector3() { X = (float)xp, Y = (float)yp, Z = (float)zp });
                Vector3 planeAxis1 = Vector3.Normalize(points[1] - points[0]);
                double c = Math.Cos(Math.PI / 2);
                double s = Math.Sin(Math.PI / 2);
                Vector3 planeAxis2 = new();

                // direction is reset for every row, so direction text that matches no case leaves
                // LoadVector empty.
                direction = "";
                // Unlike the distributed loads, the Proj variants have no case here and fall to
                // default.
                switch (PointLoadAssDataHeader[i * PointLoadAssfield + 5])
                {
                    case "Local-1":
                        direction = $"{Math.Round(planeAxis1.X, 3)},{Math.Round(planeAxis1.Y, 3)},{Math.Round(planeAxis1.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-2":
                        planeAxis2 = new((float)(-planeAxis1.X * c + planeAxis1.Z * s), planeAxis1.Y, (float)(-planeAxis1.X * s + planeAxis1.Z * c));
                        direction = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Local-3":
                        planeAxis1.Z = 0;
                        planeAxis2 = new((float)(-planeAxis1.X * c + planeAxis1.Y * s), (float)(-planeAxis1.X * s + planeAxis1.Y * c), 0);
                        direction = $"{Math.Round(planeAxis2.X, 3)},{Math.Round(planeAxis2.Y, 3)},{Math.Round(planeAxis2.Z, 3)}";
                        coordinateSystem = "Local";
                        break;
                    case "Global-X":
                        direction = "1,0,0";
                        coordinateSystem = "Global";
                        break;
                    case "Global-Y":
                        direction = "0,1,0";
                        coordinateSystem = "Global";
                        break;
                    case "Gravity":
                        direction = "0,0,-1";
                        coordinateSystem = "Global";
                        break;
                    default:
                        break;
                }
                // Force rows take the value from column 9 and other load types from column 10; a
                // Force row with "25" there gives LoadValue 25.
                if (PointLoadAssDataHeader[i * PointLoadAssfield + 4] == "Force")
                {
                    value = float.Parse(PointLoadAssDataHeader[i * PointLoadAssfield + 9]);
                }
                else value = float.Parse(PointLoadAssDataHeader[i * PointLoadAssfield + 10]);

                SAPModel.FrameObj.GetLoadPoint(PointLoadAssDataHeader[i * PointLoadAssfield + 2], ref numberItems, ref frameNames, ref loadPat, ref myType, ref cSys, ref dir, ref relDist, ref dist, ref loadValues, eItemType.Objects);

                SAPModel.LoadPatterns.GetLoadType(PointLoadAssDataHeader[i * PointLoadAssfield + 3], ref lpType);

                // Name numbers every row from 1, because point loads are never grouped; Distance
                // parses column 8.
                Model.NodalLoads.Add(new NodalLoad()
                {
                    Name = "Point Load " + (i + 1).ToString(),
                    Member = PointLoadAssDataHeader[i * PointLoadAssfield + 2],
                    LoadType = PointLoadAssDataHeader[i * PointLoadAssfield + 4],
                    LoadGroup = PointLoadAssDataHeader[i * PointLoadAssfield + 3],
                    CoordinateSystem = coordinateSystem,
                    LoadValue = value,
                    LoadVector = direction,
                    Distance = float.Parse(PointLoadAssDataHeader[i * PointLoadAssfield + 8]),
                    ID = PointLoadAssDataHeader[i * PointLoadAssfield + guidIndex]
                });
            }
        }
        /// <summary>
        /// Adds one LoadPattern per row of the load pattern table whose column 1 is "No", with the
        /// name from column 0 and the factor from column 3. Wind and Seismic rows first look for a
        /// matching auto-load table whose name contains "Eurocode"; found or not, the pattern is
        /// added once with the same name and factor. Rows with other column 1 text add nothing.
        /// </summary>
        protected override void ExportLoadGroup()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] LoadPatternHeaders = null;
            int LoadPatternRecordCount = 0;
            string[] LoadPatternDataHeader = null;
            int guidIndex = 0;
            string[] autoFieldKeyList = null;
            int autoTableVersion = 0;
            string[] headers = null;
            int rowCount = 0;
            string[] autoTable = null;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Load Pattern Definitions", ref fieldKeyList, "", ref tableVersion, ref LoadPatternHeaders, ref LoadPatternRecordCount, ref LoadPatternDataHeader);

            int LoadPatternField = LoadPatternHeaders.Length;
            // Find column indices for the required names in the header row
            for (int i = 0; i < LoadPatternField; i++)
            {
                if (LoadPatternHeaders[i] == "GUID")
                {
                    guidIndex = i;
                }
            }

            for (int i = 0; i < LoadPatternRecordCount; i++)
            {
                // Process data in the default chunks (rows)
                if (LoadPatternDataHeader[i * LoadPatternField + 0] == null)
                    LoadPatternDataHeader[i * LoadPatternField + 0] = "";

                if (LoadPatternDataHeader[i * LoadPatternField + 2] == null)
                    LoadPatternDataHeader[i * LoadPatternField + 2] = "";

                if (LoadPatternDataHeader[i * LoadPatternField + 3] == null)
                    LoadPatternDataHeader[i * LoadPatternField + 3] = "";

                if (LoadPatternDataHeader[i * LoadPatternField + guidIndex] == null)
                    LoadPatternDataHeader[i * LoadPatternField + guidIndex] = "";

                // Only rows whose column 1 is exactly "No" are exported; the comparison is
                // case-sensitive.
                if (LoadPatternDataHeader[i * LoadPatternField + 1] == "No")
                {
                    if (LoadPatternDataHeader[i * LoadPatternField + 2] == "Wind")
                    {
                        int tableCount = 0;
                        string[] tableKeys = null;
                        string[] tableNames = null;
                        int[] importTypes = null;
                        string autoTableName = "";
                        // The available table list is scanned for the first name containing both
                        // the auto wind prefix and "Eurocode"; if none matches, autoTableName
                        // stays "".
                        SAPModel.DatabaseTables.GetAvailableTables(ref tableCount, ref tableKeys, ref tableNames, ref importTypes);
                        for (int j = 0; j < tableCount; j++)
                        {
                            if (tableNames[j].Contains("Load Pattern Definitions - Auto Wind - ") && tableNames[j].Contains("Eurocode"))
                            {
                                autoTableName = tableNames[j];
                                break;
                            }
                        }
                        SAPModel.DatabaseTables.GetTableForDisplayArray(autoTableName, ref autoFieldKeyList, "", ref autoTableVersion, ref headers, ref rowCount, ref autoTable);
                        // The test checks column 0 of each auto-table row against the pattern
                        // name; the loop then finds that row again, adds the pattern once and
                        // stops.
                        if (autoTable != null && Enumerable.Range(0, rowCount).Any(j => autoTable[j * headers.Length] == LoadPatternDataHeader[i * LoadPatternField]))
                        {
                            int fieldCount = headers.Length;
                            for (int j = 0; j < rowCount; j++)
                            {
                                ReportStepProgress(j, rowCount);
                                if (autoTable[j * fieldCount] == LoadPatternDataHeader[i * LoadPatternField])
                                {
                                    Model.LoadPatterns.Add(new LoadPattern()
                                    {
                                        Name = LoadPatternDataHeader[i * LoadPatternField],
                                        Factor = float.Parse(LoadPatternDataHeader[i * LoadPatternField + 3])
                                    });
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no matching auto-table entry, the pattern is added directly
                            // with the same fields.
                            Model.LoadPatterns.Add(new LoadPattern()
                            {
                                Name = LoadPatternDataHeader[i * LoadPatternField],
                                Factor = float.Parse(LoadPatternDataHeader[i * LoadPatternField + 3])
                            });
                        }
                    }
                    else if (LoadPatternDataHeader[i * LoadPatternField + 2] == "Seismic")
                    {
                        // Seismic rows repeat the wind steps with the auto seismic prefix.
                        int tableCount = 0;
                        string[] tableKeys = null;
                        string[] tableNames = null;
                        int[] importTypes = null;
                        string autoTableName = "";

                        int eccRatioCol = 0;
                        int countryCol = 0;
                        int agCol = 0;
                        int groundTypeCol = 0;
                        int sCol = 0;
                        int tbCol = 0;
                        int tcCol = 0;
                        int tdCol = 0;
                        int betaCol = 0;
                        int qCol = 0;
                        int lambdaCol = 0;
                        SAPModel.DatabaseTables.GetAvailableTables(ref tableCount, ref tableKeys, ref tableNames, ref importTypes);
                        for (int j = 0; j < tableCount; j++)
                        {
                            if (tableNames[j].Contains("Load Pattern Definitions - Auto Seismic - ") && tableNames[j].Contains("Eurocode"))
                            {
                                autoTableName = tableNames[j];
                                break;
                            }
                        }
                        SAPModel.DatabaseTables.GetTableForDisplayArray(autoTableName, ref autoFieldKeyList, "", ref autoTableVersion, ref headers, ref rowCount, ref autoTable);
                        if (autoTable != null && Enumerable.Range(0, rowCount).Any(j => autoTable[j * headers.Length] == LoadPatternDataHeader[i * LoadPatternField]))
                        {
                            int fieldCount = headers.Length;
                            // Seismic parameter columns are located by header name; each stays 0
                            // when its header is absent.
                            for (int j = 0; j < fieldCount; j++)
                            {
                                if (headers[j] == "EccRatio") { eccRatioCol = j; }
                                if (headers[j] == "Country") { countryCol = j; }
                                if (headers[j] == "Ag") { agCol = j; }
                                if (headers[j] == "GroundType") { groundTypeCol = j; }
                                if (headers[j] == "S") { sCol = j; }
                                if (headers[j] == "Tb") { tbCol = j; }
                                if (headers[j] == "Tc") { tcCol = j; }
                                if (headers[j] == "Td") { tdCol = j; }
                                if (headers[j] == "Beta") { betaCol = j; }
                                if (headers[j] == "q") { qCol = j; }
                                if (headers[j] == "Lambda") { lambdaCol = j; }
                            }
                            for (int j = 0; j < rowCount; j++)
                            {
                                ReportStepProgress(j, rowCount);
                                // Nulls in the seismic parameter columns are defaulted in place
                                // before the name match.
                                if (autoTable[j * fieldCount + eccRatioCol] == null)
                                    autoTable[j * fieldCount + eccRatioCol] = "0";

                                if (autoTable[j * fieldCount + countryCol] == null)
                                    autoTable[j * fieldCount + countryCol] = "";

                                if (autoTable[j * fieldCount + agCol] == null)
                                    autoTable[j * fieldCount + agCol] = "0";

                                if (autoTable[j * fieldCount + groundTypeCol] == null)
                                    autoTable[j * fieldCount + groundTypeCol] = "";

                                if (autoTable[j * fieldCount + sCol] == null)
                                    autoTable[j * fieldCount + sCol] = "0";

                                if (autoTable[j * fieldCount + tbCol] == null)
                                    autoTable[j * fieldCount + tbCol] = "0";

                                if (autoTable[j * fieldCount + tcCol] == null)
                                    autoTable[j * fieldCount + tcCol] = "0";

                                if (autoTable[j * fieldCount + tdCol] == null)
                                    autoTable[j * fieldCount + tdCol] = "0";

                                if (autoTable[j * fieldCount + betaCol] == null)
                                    autoTable[j * fieldCount + betaCol] = "0";

                                if (autoTable[j * fieldCount + qCol] == null)
                                    autoTable[j * fieldCount + qCol] = "0";

                                if (autoTable[j * fieldCount + lambdaCol] == null)
                                    autoTable[j * fieldCount + lambdaCol] = "0";

                                if (autoTable[j * fieldCount] == LoadPatternDataHeader[i * LoadPatternField])
                                {
                                    Model.LoadPatterns.Add(new LoadPattern()
                                    {
                                        Name = LoadPatternDataHeader[i * LoadPatternField],
                                        Factor = float.Parse(LoadPatternDataHeader[i * LoadPatternField + 3])
                                    });
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Model.LoadPatterns.Add(new LoadPattern()
                            {
                                Name = LoadPatternDataHeader[i * LoadPatternField],
                                Factor = float.Parse(LoadPatternDataHeader[i * LoadPatternField + 3])
                            });
                        }                        
                    }
                    else
                    {
                        // Pattern types other than Wind and Seismic are added directly.
                        Model.LoadPatterns.Add(new LoadPattern()
                        {
                            Name = LoadPatternDataHeader[i * LoadPatternField],
                            Factor = float.Parse(LoadPatternDataHeader[i * LoadPatternField + 3])
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Adds LoadCaseModel entries from the load case summary, attaching load types, load names
        /// and scale factors taken from the detail table for each case's analysis type. Static,
        /// buckling and time history cases read their own tables, response spectrum cases the
        /// spectrum table, hyperstatic cases the hyperstatic table; any other type is added with
        /// name, action type and analysis type only. Static, buckling, history and hyperstatic
        /// cases with no detail row add nothing.
        /// </summary>
        protected override void ExportLoadCase()
        {
            eLoadCaseType type = 0;
            int subType = 0;
            eLoadPatternType loadPatType = 0;
            int designTypeOption = 0;
            int auto = 0;
            string[] summaryFieldKeyList = null;
            int summaryTableVersion = 0;
            string[] summaryHeaders = null;
            int count = 0;
            string[] table = null;
            string[] detailFieldKeyList = null;
            int detailTableVersion = 0;
            string[] detailHeaders = null;
            int detailCount = 0;
            string[] detailTable = null;
            string[] spectrumFieldKeyList = null;
            int spectrumTableVersion = 0;
            string[] spectrumHeaders = null;
            int spectrumCount = 0;
            string[] spectrumTable = null;
            int groupCount;
            string actiontype = "";
            string loadGroupName = "";
            string loadType = "";
            string multiplier = "";
            int scaleIndex = 0;
            int targetIndex = 0;
            int loadNameIndex = 0;
            int loadTypeIndex = 0;
            string tableName = "";
            SAPModel.DatabaseTables.GetTableForDisplayArray("Load Case Definitions - Summary", ref summaryFieldKeyList, "", ref summaryTableVersion, ref summaryHeaders, ref count, ref table);
            // num is the summary's column count; column 0 is read as the case name and column 1 as
            // the analysis type text.
            int num = summaryHeaders.Length;
            for (int i = 0; i < count; i++)
            {
                multiplier = "";
                actiontype = "";
                // GetTypeOAPI_1 fills the case type, subtype and a load pattern type; that pattern
                // type's enum name picks ActionType below.
                SAPModel.LoadCases.GetTypeOAPI_1(table[i * num], ref type, ref subType, ref loadPatType, ref designTypeOption, ref auto);
                // Enum names map to action types, for example Dead and SuperDead to "Permanent"
                // and Other to "Accidental"; a name with no case leaves actiontype "" from the
                // reset above.
                switch (loadPatType.ToString())
                {
                    case "Dead":
                    case "SuperDead":
                        actiontype = "Permanent";
                        break;
                    case "Live":
                    case "ReduceLive":
                    case "Rooflive":
                    case "PatternLive":
                    case "Pattern Live - Auto":
                        actiontype = "Imposed";
                        break;
                    case "Notional":
                        actiontype = "Notional";
                        break;
                    case "Quake":
                    case "Seismic (Drift)":
                        actiontype = "Seismic";
                        break;
                    case "Wind":
                        actiontype = "Wind";
                        break;
                    case "Snow":
                        actiontype = "Snow";
                        break;
                    case "Construction":
                        actiontype = "Construction";
                        break;
                    case "Prestress":
                    case "Prestress-Transfer":
                        actiontype = "Prestress";
                        break;
                    case "Temperature":
                        actiontype = "Temperature";
                        break;
                    case "Other":
                        actiontype = "Accidental";
                        break;

                    default:
                        break;
                }

                // These seven analysis types share one path: choose a detail table name, locate
                // the LoadSF, TransAccSF, LoadName and LoadType columns, and collect the case's
                // rows.
                if (table[i * num + 1] == "Linear Static" ||
                     table[i * num + 1] == "Nonlinear Static" ||
                     table[i * num + 1] == "Buckling" ||
                     table[i * num + 1] == "Linear Modal History" ||
                     table[i * num + 1] == "Nonlinear Modal History (FNA)" ||
                     table[i * num + 1] == "Linear Direct Integration History" ||
                     table[i * num + 1] == "Nonlinear Direct Integration History")
                {
                    // The four history types map to table names that differ from their analysis
                    // type text; the other three use the text directly, so "Linear Static" reads
                    // "Load Case Definitions - Linear Static".
                    if (table[i * num + 1] == "Linear Modal History")
                    {
                        tableName = "Time History - Linear Modal";
                    }
                    else if (table[i * num + 1] == "Nonlinear Modal History (FNA)")
                    {
                        tableName = "Time History - Nonlinear Modal";
                    }
                    else if (table[i * num + 1] == "Linear Direct Integration History")
                    {
                        tableName = "Time History - Linear Direct Integration";
                    }
                    else if (table[i * num + 1] == "Nonlinear Direct Integration History")
                    {
                        tableName = "Time History - Nonlin Direct Integration";
                    }
                    else
                    {
                        tableName = table[i * num + 1];
                    }
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Load Case Definitions - " + tableName, ref detailFieldKeyList, "", ref detailTableVersion, ref detailHeaders, ref detailCount, ref detailTable);
                    int fieldCount = detailHeaders.Length;
                    targetIndex = 0;
                    for (int j = 0; j < fieldCount; j++)
                    {
                        if (detailHeaders[j] == "LoadSF")
                        {
                            scaleIndex = j;
                        }
                        if (detailHeaders[j] == "TransAccSF")
                        {
                            targetIndex = j;
                        }
                        if (detailHeaders[j] == "LoadName")
                        {
                            loadNameIndex = j;
                        }
                        if (detailHeaders[j] == "LoadType")
                        {
                            loadTypeIndex = j;
                        }
                    }
                    // The scan stops at the first row naming this case; that row and the
                    // consecutive rows after it with the same name form the case.
                    for (int row = 0; row < detailCount; row++)
                    {
                        ReportStepProgress(row, detailCount);

                        // Null defaults keep the comparisons and the joined text non-null; a
                        // missing scale becomes "0".
                        if (detailTable[row * fieldCount] == null)
                            detailTable[row * fieldCount] = "";
                        if (detailTable[row * fieldCount + loadTypeIndex] == null)
                            detailTable[row * fieldCount + loadTypeIndex] = "";
                        if (detailTable[row * fieldCount + loadNameIndex] == null)
                            detailTable[row * fieldCount + loadNameIndex] = "";
                        if (detailTable[row * fieldCount + scaleIndex] == null)
                            detailTable[row * fieldCount + scaleIndex] = "0";
                        if (detailTable[row * fieldCount + targetIndex] == null)
                            detailTable[row * fieldCount + targetIndex] = "0";

                        if (detailTable[row * fieldCount] == table[i * num])
                        {
                            // Mode and Load rows take their multiplier from LoadSF and
                            // acceleration rows from TransAccSF; "Load" is renamed "Load Pattern"
                            // and "Accel" "Acceleration".
                            switch (detailTable[row * fieldCount + loadTypeIndex])
                            {
                                case "Mode":
                                    loadType = "Mode";
                                    multiplier = detailTable[row * fieldCount + scaleIndex];
                                    break;
                                case "Load":
                                    loadType = "Load Pattern";
                                    multiplier = detailTable[row * fieldCount + scaleIndex];
                                    break;
                                case "Accel":
                                    loadType = "Acceleration";
                                    multiplier = detailTable[row * fieldCount + targetIndex];
                                    break;
                                default:
                                    break;
                            }
                            loadGroupName = detailTable[row * fieldCount + loadNameIndex];
                            // Following rows with the same case name append ';' plus their type,
                            // multiplier and load name. For case DL with rows (Load, DEAD, 1) and
                            // (Load, SDL, 1), LoadType is "Load Pattern;Load Pattern",
                            // LoadGroupName "DEAD;SDL" and Multiplier "1;1".
                            for (int j = row + 1; j <= detailCount - 1; j++)
                            {
                                if (detailTable[j * fieldCount] == null)
                                    detailTable[j * fieldCount] = "";
                                if (detailTable[j * fieldCount + loadTypeIndex] == null)
                                    detailTable[j * fieldCount + loadTypeIndex] = "";
                                if (detailTable[j * fieldCount + loadNameIndex] == null)
                                    detailTable[j * fieldCount + loadNameIndex] = "";
                                if (detailTable[j * fieldCount + scaleIndex] == null)
                                    detailTable[j * fieldCount + scaleIndex] = "0";
                                if (detailTable[j * fieldCount + targetIndex] == null)
                                    detailTable[j * fieldCount + targetIndex] = "0";

                                if (detailTable[row * fieldCount] == detailTable[j * fieldCount])
                                {
                                    switch (detailTable[j * fieldCount + loadTypeIndex])
                                    {
                                        case "Mode":
                                            loadType = loadType + ";" + "Mode";
                                            multiplier = multiplier + ";" + detailTable[j * fieldCount + scaleIndex];
                                            break;
                                        case "Load":
                                            loadType = loadType + ";" + "Load Pattern";
                                            multiplier = multiplier + ";" + detailTable[j * fieldCount + scaleIndex];
                                            break;
                                        case "Accel":
                                            loadType = loadType + ";" + "Acceleration";
                                            multiplier = multiplier + ";" + detailTable[j * fieldCount + targetIndex];
                                            break;
                                        default:
                                            break;
                                    }
                                    loadGroupName = loadGroupName + ";" + detailTable[j * fieldCount + loadNameIndex];
                                }
                                else { break; }
                            }
                            // One model entry per case; the break after it ends the row scan, so
                            // rows for the same case that come later and apart are not read.
                            Model.LoadCases.Add(new LoadCaseModel()
                            {
                                Name = table[i * num],
                                ActionType = actiontype,
                                AnalysisType = table[i * num + 1],
                                LoadType = loadType,
                                LoadGroupName = loadGroupName,
                                Multiplier = multiplier
                            });
                            break;
                        }
                    }
                }
                else if (table[i * num + 1] == "Response Spectrum")
                {
                    // These locals serve the function-table search further down.
                    int tableCount = 0;
                    string[] tableKeys = null;
                    string[] tableNames = null;
                    int[] importTypes = null;
                    string spectrumFunctionName = "";
                    string directName = "";
                    // Response spectrum rows are grouped by case name; only the TransAccSF and
                    // LoadName columns are located by header, the rest by fixed offsets.
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Load Case Definitions - Response Spectrum", ref spectrumFieldKeyList, "", ref spectrumTableVersion, ref spectrumHeaders, ref spectrumCount, ref spectrumTable);
                    int spectrumCol = spectrumHeaders.Length;
                    for (int j = 0; j < spectrumCol; j++)
                    {
                        if (spectrumHeaders[j] == "TransAccSF")
                        {
                            targetIndex = j;
                        }
                        if (spectrumHeaders[j] == "LoadName")
                        {
                            loadNameIndex = j;
                        }
                    }
                    // k advances by groupCount: 1 for a row of another case, or the size of the
                    // matched group.
                    int k = 0;
                    while (k < spectrumCount)
                    {
                        ReportStepProgress(k, spectrumCount);
                        groupCount = 1;
                        if (spectrumTable[k * spectrumCol] == null)
                            spectrumTable[k * spectrumCol] = "";
                        if (spectrumTable[k * spectrumCol + 3] == null)
                            spectrumTable[k * spectrumCol + 3] = "";
                        // Column 11 gets the default "0.05" when null; column 3 is read as the
                        // function name that is matched further down.
                        if (spectrumTable[k * spectrumCol + 11] == null)
                            spectrumTable[k * spectrumCol + 11] = "0.05";
                        if (spectrumTable[k * spectrumCol + loadNameIndex] == null)
                            spectrumTable[k * spectrumCol + loadNameIndex] = "";
                        if (spectrumTable[k * spectrumCol + targetIndex] == null)
                            spectrumTable[k * spectrumCol + targetIndex] = "";

                        // For the matching group every row counts as an acceleration: LoadType
                        // repeats "Acceleration", and multipliers and load names are ';'-joined.
                        // If the case appears in several separate groups, the last group's text
                        // remains.
                        if (table[i * num] == spectrumTable[k * spectrumCol])
                        {
                            directName = spectrumTable[k * spectrumCol + 3];
                            float.Parse(spectrumTable[k * spectrumCol + 11]);
                            loadType = "Acceleration";
                            multiplier = spectrumTable[k * spectrumCol + targetIndex];
                            loadGroupName = spectrumTable[k * spectrumCol + loadNameIndex];
                            for (int j = k + 1; j <= spectrumCount - 1; j++)
                            {
                                if (spectrumTable[j * spectrumCol] == null)
                                    spectrumTable[j * spectrumCol] = "";
                                if (spectrumTable[j * spectrumCol + loadNameIndex] == null)
                                    spectrumTable[j * spectrumCol + loadNameIndex] = "0";
                                if (spectrumTable[j * spectrumCol + targetIndex] == null)
                                    spectrumTable[j * spectrumCol + targetIndex] = "0";

                                if (spectrumTable[k * spectrumCol] != spectrumTable[j * spectrumCol]) { break; }
                                loadType = loadType + ";" + "Acceleration";
                                multiplier = multiplier + ";" + spectrumTable[j * spectrumCol + targetIndex];
                                loadGroupName = loadGroupName + ";" + spectrumTable[j * spectrumCol + loadNameIndex];
                                groupCount++;
                            }
                        }
                        k += groupCount;
                    }
                    // isProcessed starts true and is cleared only when the function table has a
                    // row for this case's function, so exactly one entry is added whichever path
                    // runs.
                    bool hasExisted = false;
                    bool isProcessed = true;

                    SAPModel.DatabaseTables.GetAvailableTables(ref tableCount, ref tableKeys, ref tableNames, ref importTypes);

                    // Looks for the first available table whose name contains the response
                    // spectrum function prefix and "Eurocode"; the function name is the text
                    // starting 22 characters after the first hyphen.
                    for (int j = 0; j < tableCount; j++)
                    {
                        if (tableNames[j].Contains("Functions - Response Spectrum - ") && tableNames[j].Contains("Eurocode"))
                        {
                            spectrumFunctionName = tableNames[j].Substring(tableNames[j].IndexOf('-') + 22);
                            hasExisted = true;
                            break;
                        }
                    }
                    if (hasExisted)
                    {
                        // This call reuses the spectrum variables, replacing the case table read
                        // above with the function table.
                        SAPModel.DatabaseTables.GetTableForDisplayArray("Functions - Response Spectrum - " + spectrumFunctionName, ref spectrumFieldKeyList, "", ref spectrumTableVersion, ref spectrumHeaders, ref spectrumCount, ref spectrumTable);
                        spectrumCol = spectrumHeaders.Length;
                        for (int j = 0; j < spectrumCount; j++)
                        {
                            ReportStepProgress(j, spectrumCount);
                            // Null cells in the fixed columns are defaulted in place before the
                            // function name is compared with column 0.
                            if (spectrumTable[j * spectrumCol] == null)
                                spectrumTable[j * spectrumCol] = "";
                            if (spectrumTable[j * spectrumCol + 3] == null)
                                spectrumTable[j * spectrumCol + 3] = "0";
                            if (spectrumTable[j * spectrumCol + 5] == null)
                                spectrumTable[j * spectrumCol + 5] = "";
                            if (spectrumTable[j * spectrumCol + 7] == null)
                                spectrumTable[j * spectrumCol + 7] = "0";
                            if (spectrumTable[j * spectrumCol + 8] == null)
                                spectrumTable[j * spectrumCol + 8] = "";
                            if (spectrumTable[j * spectrumCol + 9] == null)
                                spectrumTable[j * spectrumCol + 9] = "0";
                            if (spectrumTable[j * spectrumCol + 10] == null)
                                spectrumTable[j * spectrumCol + 10] = "0";
                            if (spectrumTable[j * spectrumCol + 11] == null)
                                spectrumTable[j * spectrumCol + 11] = "0";
                            if (spectrumTable[j * spectrumCol + 12] == null)
                                spectrumTable[j * spectrumCol + 12] = "0";
                            if (spectrumTable[j * spectrumCol + 13] == null)
                                spectrumTable[j * spectrumCol + 13] = "0";
                            if (spectrumTable[j * spectrumCol + 14] == null)
                                spectrumTable[j * spectrumCol + 14] = "0";
                            if (directName == spectrumTable[j * spectrumCol])
                            {
                                Model.LoadCases.Add(new LoadCaseModel()
                                {
                                    Name = table[i * num],
                                    ActionType = actiontype,
                                    AnalysisType = table[i * num + 1],
                                    LoadType = loadType,
                                    LoadGroupName = loadGroupName,
                                    Multiplier = multiplier
                                });
                                isProcessed = false;
                                break;
                            }
                        }
                    }
                    // Fallback when no function table exists or no row names this function; it
                    // adds the same fields.
                    if (isProcessed)
                    {
                        Model.LoadCases.Add(new LoadCaseModel()
                        {
                            Name = table[i * num],
                            ActionType = actiontype,
                            AnalysisType = table[i * num + 1],
                            LoadType = loadType,
                            LoadGroupName = loadGroupName,
                            Multiplier = multiplier
                        });
                    }
                }
                else if (table[i * num + 1] == "Hyperstatic")
                {
                    // Hyperstatic cases take RelativeSF as the multiplier column and BaseCase as
                    // the load name, and the first matching row adds the case with LoadType "Load
                    // Pattern".
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Load Case Definitions - Hyperstatic", ref detailFieldKeyList, "", ref detailTableVersion, ref detailHeaders, ref detailCount, ref detailTable);
                    int hyperCol = detailHeaders.Length;

                    for (int j = 0; j < hyperCol; j++)
                    {
                        if (detailHeaders[j] == "RelativeSF")
                        {
                            scaleIndex = j;
                        }
                        if (detailHeaders[j] == "BaseCase")
                        {
                            loadNameIndex = j;
                        }
                    }
                    for (int j = 0; j < detailCount; j++)
                    {
                        ReportStepProgress(j, detailCount);
                        if (detailTable[j * hyperCol] == null)
                            detailTable[j * hyperCol] = "";
                        if (detailTable[j * hyperCol + loadTypeIndex] == null)
                            detailTable[j * hyperCol + loadTypeIndex] = "";
                        if (detailTable[j * hyperCol + loadNameIndex] == null)
                            detailTable[j * hyperCol + loadNameIndex] = "";
                        if (detailTable[j * hyperCol + scaleIndex] == null)
                            detailTable[j * hyperCol + scaleIndex] = "0";

                        if (detailTable[j * hyperCol] == table[i * num])
                        {
                            loadType = "Load Pattern";
                            loadGroupName = detailTable[j * hyperCol + loadNameIndex];
                            multiplier = detailTable[j * hyperCol + scaleIndex];
                            Model.LoadCases.Add(new LoadCaseModel()
                            {
                                Name = table[i * num],
                                ActionType = actiontype,
                                AnalysisType = table[i * num + 1],
                                LoadType = loadType,
                                LoadGroupName = loadGroupName,
                                Multiplier = multiplier
                            });
                            break;
                        }
                    }
                }
                else
                {
                    // Any other analysis type is added without load types, load names or
                    // multipliers.
                    Model.LoadCases.Add(new LoadCaseModel()
                    {
                        Name = table[i * num],
                        ActionType = actiontype,
                        AnalysisType = table[i * num + 1]
                    });
                }
            }
        }

        /// <summary>
        /// Adds one LoadCombination per combination name, joining its cases and scale factors with
        /// ';', naming its type from the numeric code, and taking ID from column 5 of the first
        /// definitions row for that combination whose column 5 is not null.
        /// </summary>
        protected override void ExportLoadCombination()
        {
            int comboCount = 0;
            string[] comboNames = null;
            int numberItems = 0;
            eCNameType[] caseTypes = null;
            string[] caseNames = null;
            double[] scaleFactors = null;
            int type = 0;
            string combType = null;
            // The name list drives the loop; the definitions table is used only for the ID column.
            SAPModel.RespCombo.GetNameList(ref comboCount, ref comboNames);
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] table = null;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Load Combination Definitions", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table);
            int fieldCount = headers.Length;
            for (int i = 0; i < comboCount; i++)
            {
                ReportStepProgress(i, numberRecords);
                string addType = "";
                string loadCaseName = "";
                string loadFactor = "";
                // The case list is fetched first but read below only when its return is 0;
                // otherwise LoadCase and LoadFactor stay empty.
                int retGetCaseList = SAPModel.RespCombo.GetCaseList(comboNames[i], ref numberItems, ref caseTypes, ref caseNames, ref scaleFactors);
                if (SAPModel.RespCombo.GetTypeCombo(comboNames[i], ref type) == 0)
                {
                    // Type codes 0 to 4 map to the five combination type names.
                    switch (type)
                    {
                        case 0:
                            combType = "Linear Additive";
                            break;
                        case 1:
                            combType = "Envelope";
                            break;
                        case 2:
                            combType = "Absolute Additive";
                            break;
                        case 3:
                            combType = "SRSS";
                            break;
                        case 4:
                            combType = "Range Additive";
                            break;
                        default:
                            break;
                    }
                }

                for (int j = 0; j < numberRecords; j++)
                {
                    // Rows whose column 0 equals the combination name are checked in order; the
                    // first with a non-null column 5 supplies ID.
                    if (table[j * fieldCount] == comboNames[i] && table[j * fieldCount + 5] != null)
                    {                        
                        addType = table[j * fieldCount + 5];
                        break;
                    }
                }
                if (retGetCaseList == 0)
                {
                    // Cases and factors are joined in the order the API returned them: cases DL
                    // and LL with factors 1.35 and 1.5 give "DL;LL" and "1.35;1.5".
                    for (int j = 0; j < caseNames.Length; j++)
                    {
                        if (j == 0)
                        {
                            loadCaseName += caseNames[j];

                            loadFactor += scaleFactors[j].ToString();
                        }
                        else
                        {
                            loadCaseName = loadCaseName + ";" + caseNames[j];

                            loadFactor = loadFactor + ";" + scaleFactors[j].ToString();
                        }
                    }
                }
                // ID is the column 5 text found above, or "" when none was found.
                Model.LoadCombinations.Add(new LoadCombination()
                {
                    Name = comboNames[i],
                    ID = addType,
                    CombinationType = combType,
                    LoadCase = loadCaseName,
                    LoadFactor = loadFactor
                });
            }
        }
        /// <summary>
        /// Reads the joint reactions table for all load combinations in batches of 20 and adds one
        /// NodalReaction per run of consecutive rows sharing their first two columns, with each
        /// force and moment component ';'-joined over the run. The method returns when no
        /// combination names come back.
        /// </summary>
        protected override void ExportPointReaction()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] table = null;
            string[] loadCases = null;
            int comboCount = 0;
            string[] names = null;
            int index1 = 0;
            int index2 = 0;
            int index3 = 0;
            int index4 = 0;
            int index5 = 0;
            int index6 = 0;
            string fx = "";
            string fy = "";
            string fz = "";
            string mx = "";
            string my = "";
            string mz = "";
            string loadCaseName = "";
            int p;
            // Batch size: how many combinations are selected for display at once.
            int group = 20;
            int count = 0;
            List<string> groups = new List<string>();
            SAPModel.RespCombo.GetNameList(ref comboCount, ref names);
            if (names == null) { return; }

            // Each outer pass handles one batch of combination names.
            for (int i = 0; i < names.Length; i++)
            {
                count = 0;
                // The inner loop advances the outer index while filling a batch, and the i--
                // afterwards undoes its last step so the outer i++ lands on the first name not yet
                // batched. With 45 names the batches are 0 to 19, 20 to 39 and 40 to 44.
                for (; count < group && i < names.Length; i++)
                {
                    groups.Add(names[i]);
                    count++;
                }
                i--;
                string[] selectedLoad = groups.ToArray();
                groups.Clear();

                // The batch's combinations are selected for display before the table is fetched.
                SAPModel.DatabaseTables.SetLoadCasesSelectedForDisplay(ref loadCases);
                SAPModel.DatabaseTables.SetLoadCombinationsSelectedForDisplay(ref selectedLoad);

                // A batch whose table call fails is skipped; later batches still run.
                if (SAPModel.DatabaseTables.GetTableForDisplayArray("Joint Reactions", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table) != 0) { continue; }
                int reactCol = headers.Length;
                
                for (int k = 0; k < reactCol; k++)
                {
                    if (headers[k] == "FX")
                    {
                        index1 = k;
                    }
                    if (headers[k] == "FY")
                    {
                        index2 = k;
                    }
                    if (headers[k] == "FZ")
                    {
                        index3 = k;
                    }
                    if (headers[k] == "MX")
                    {
                        index4 = k;
                    }
                    if (headers[k] == "MY")
                    {
                        index5 = k;
                    }
                    if (headers[k] == "MZ")
                    {
                        index6 = k;
                    }
                }
                // k advances by p, the number of rows merged into the current reaction.
                for (int k = 0; k < numberRecords; k += p)
                {
                    p = 1;
                    if (table[k * reactCol] == null)
                        table[k * reactCol] = "";
                    if (table[k * reactCol + 1] == null)
                        table[k * reactCol + 1] = "";
                    // Row k starts the run and reads the six components and the column 3 text;
                    // later rows join while both first columns equal row k's, appending their
                    // values after ';'. Three such rows with FX 1, 2 and 3 give fx "1;2;3" and p =
                    // 3.
                    for (int j = k; j < numberRecords; j++)
                    {
                        if (j == k)
                        {
                            fx = table[k * reactCol + index1] ?? "";
                            fy = table[k * reactCol + index2] ?? "";
                            fz = table[k * reactCol + index3] ?? "";
                            mx = table[k * reactCol + index4] ?? "";
                            my = table[k * reactCol + index5] ?? "";
                            mz = table[k * reactCol + index6] ?? "";
                            loadCaseName = table[k * reactCol + 3] ?? "";
                        }
                        else
                        {
                            // Rows are grouped by the first two columns
                            if (!(table[k * reactCol + 1].Equals(table[j * reactCol + 1]) && table[k * reactCol].Equals(table[j * reactCol]))) { break; }
                            fx += ";" + table[j * reactCol + index1];
                            fy += ";" + table[j * reactCol + index2];
                            fz += ";" + table[j * reactCol + index3];
                            mx += ";" + table[j * reactCol + index4];
                            my += ";" + table[j * reactCol + index5];
                            mz += ";" + table[j * reactCol + index6];
                            loadCaseName += ";" + table[j * reactCol + 3];
                            p++;
                        }
                    }
                    // Name, ID and Point all come from column 2 of the run's first row;
                    // LoadCombination lists column 3 of each merged row.
                    Model.Reactions.Add(new NodalReaction()
                    {
                        Name = "Reaction" + table[k * reactCol + 2],
                        ID = "Reaction" + table[k * reactCol + 2],
                        Point = table[k * reactCol + 2],
                        ReactionX = fx,
                        ReactionY = fy,
                        ReactionZ = fz,
                        ReactionXX = mx,
                        ReactionYY = my,
                        ReactionZZ = mz,
                        LoadCombination = loadCaseName
                    });
                }
            }
        }                
        /// <summary>
        /// Exports column and beam force results by station for the load cases and combinations
        /// chosen in Options, grouping consecutive rows with the same column 2 text into one
        /// FrameResult. Column and beam tables are read at station and force columns one apart: 5
        /// to 11 for columns, 6 to 12 for beams.
        /// </summary>
        protected override void ExportFrameResult()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] table = null;
            int comboCount = 0;
            string[] comboNames = null;
            // An empty case selection becomes null, while an empty combination selection becomes
            // an empty array.
            string[] selectedLoadCases = Options.SelectedFrameResultLoadCases.Count > 0 ? Options.SelectedFrameResultLoadCases.ToArray() : null;
            
            SAPModel.RespCombo.GetNameList(ref comboCount, ref comboNames);
            // The method returns when no combination names come back, even if load cases were
            // selected.
            if (comboNames == null) { return; }
            string[] selectedLoadCombinations = Options.SelectedFrameResultLoadCombinations.Count > 0 ? Options.SelectedFrameResultLoadCombinations.ToArray() : Array.Empty<string>();

            SAPModel.DatabaseTables.SetLoadCasesSelectedForDisplay(ref selectedLoadCases);
            SAPModel.DatabaseTables.SetLoadCombinationsSelectedForDisplay(ref selectedLoadCombinations);
            // Add Column Section Force Result
            if (SAPModel.DatabaseTables.GetTableForDisplayArray("Element Forces - Columns", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table) == 0 && Options.ExportFrameResultColumns)
            {
                // The table call in the condition runs before the option test because it is the
                // left operand of &&, so the column table is fetched even when
                // ExportFrameResultColumns is off.
                int fieldCount = headers.Length;
                // A placeholder so frameResults is assigned; the first row always differs from the
                // empty frameId and replaces it, so the placeholder is never added.
                FrameResult frameResults = new();
                frameResults.Values = new();
                string frameId = "";

                for (int j = 0; j < numberRecords; j++)
                {
                    ReportStepProgress(j, numberRecords);
                    // A new FrameResult starts whenever column 2 changes and is added to
                    // ColumnResults at once; later rows fill its Values through the same
                    // reference. Rows of one frame that are not consecutive produce separate
                    // results.
                    if (table[j * fieldCount + 2] != frameId)
                    {
                        frameResults = new FrameResult();
                        frameResults.Values = new();
                        frameId = table[j * fieldCount + 2];
                        frameResults.Name = table[j * fieldCount + 2];
                        // LoadCase on the result comes from the first row of the run, while each
                        // value keeps its own row's case.
                        frameResults.LoadCase = table[j * fieldCount + 3];
                        Model.ColumnResults.Add(frameResults);
                    }

                    FrameResultValues valuesResult = new();
                    valuesResult.Station = table[j * fieldCount + 5];
                    valuesResult.P = table[j * fieldCount + 6];
                    valuesResult.V2 = table[j * fieldCount + 7];
                    valuesResult.V3 = table[j * fieldCount + 8];
                    valuesResult.T = table[j * fieldCount + 9];
                    valuesResult.M2 = table[j * fieldCount + 10];
                    valuesResult.M3 = table[j * fieldCount + 11];
                    valuesResult.LoadCase = table[j * fieldCount + 3];
                    frameResults.Values.Add(valuesResult);
                }
            }

            // Add Beam Section Force Result
            if (SAPModel.DatabaseTables.GetTableForDisplayArray("Element Forces - Beams", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table) == 0 && Options.ExportFrameResultBeams)
            {
                // Same grouping as the column table, adding to BeamResults.
                int fieldCount = headers.Length;
                FrameResult frameResults = new();
                frameResults.Values = new();
                string frameId = "";

                for (int j = 0; j < numberRecords; j++)
                {
                    ReportStepProgress(j, numberRecords);
                    if (table[j * fieldCount + 2] != frameId)
                    {
                        frameResults = new FrameResult();
                        frameResults.Values = new();
                        frameId = table[j * fieldCount + 2];
                        frameResults.Name = table[j * fieldCount + 2];
                        frameResults.LoadCase = table[j * fieldCount + 3];
                        Model.BeamResults.Add(frameResults);
                    }

                    FrameResultValues valuesResult = new();
                    // Beam rows are read one column further right than column rows for every
                    // value.
                    valuesResult.Station = table[j * fieldCount + 6];
                    valuesResult.P = table[j * fieldCount + 7];
                    valuesResult.V2 = table[j * fieldCount + 8];
                    valuesResult.V3 = table[j * fieldCount + 9];
                    valuesResult.T = table[j * fieldCount + 10];
                    valuesResult.M2 = table[j * fieldCount + 11];
                    valuesResult.M3 = table[j * fieldCount + 12];
                    valuesResult.LoadCase = table[j * fieldCount + 3];
                    frameResults.Values.Add(valuesResult);
                }
            }
        }
        /// <summary>
        /// For each area whose pier label, or else spandrel label, is not "None", scans the pier or
        /// spandrel design forces table for rows matching that label in column 1 and the area's
        /// story in column 0, reads them two rows at a time, and adds a ShellResult whose fields
        /// are sums over those pairs. All combination names are selected for display first.
        /// </summary>
        protected override void ExportSurfaceResult()
        {
            int count = 0;
            string[] areaNames = null;
            string[] areaLabels = null;
            string[] areaStories = null;
            int step;
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] table = null;
            int fieldCount;
            float max5, min5, mean5, max6, min6, mean6, max9, min9, mean9, max8, min8, mean8;
            float axialTop = 0, axialBottom = 0, torsionTop = 0, torsionBottom = 0;
            float shearMajorMax = 0, shearMajorMin = 0, shearMajorStart = 0, shearMajorMiddle = 0, shearMajorEnd = 0;
            float shearMinorMax = 0, shearMinorMin = 0, shearMinorStart = 0, shearMinorMiddle = 0, shearMinorEnd = 0;
            float momentMajorMax = 0, momentMajorMin = 0, momentMajorStart = 0, momentMajorMiddle = 0, momentMajorEnd = 0;
            float momentMinorMax = 0, momentMinorMin = 0, momentMinorStart = 0, momentMinorMiddle = 0, momentMinorEnd = 0;

            string loadCombination = "";
            string[] loadCases = null;
            int comboCount = 0;
            string[] comboNames = null;
            SAPModel.RespCombo.GetNameList(ref comboCount, ref comboNames);
            SAPModel.DatabaseTables.SetLoadCasesSelectedForDisplay(ref loadCases);
            SAPModel.DatabaseTables.SetLoadCombinationsSelectedForDisplay(ref comboNames);
            // GetLabelNameList returns parallel arrays; areaStories[i] is the story compared with
            // table column 0.
            SAPModel.AreaObj.GetLabelNameList(ref count, ref areaNames, ref areaLabels, ref areaStories);
            for (int i = 0; i < count; i++)
            {
                string pierName = "";
                string spandrelName = "";
                string pierLabel = "";
                string pierOrSpandrel = "";
                SAPModel.AreaObj.GetPier(areaNames[i], ref pierName);
                SAPModel.AreaObj.GetSpandrel(areaNames[i], ref spandrelName);
                // The pier label is used when it is not "None"; otherwise the spandrel label is
                // used, and if that is also "None" the area is skipped.
                if (pierName != "None") { pierLabel = pierName; pierOrSpandrel = "Piers"; }
                else { pierLabel = spandrelName; pierOrSpandrel = "Spandrels"; }
                if (pierLabel != "None")
                {
                    // The whole design forces table is fetched again for every area that passes
                    // the label test.
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Design Forces - " + pierOrSpandrel, ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table);
                    fieldCount = headers.Length;
                    int j = 0;
                    // j advances by step, which counts rows consumed: 2 for an unmatched position,
                    // more when a matched block spans several pairs.
                    while (j < numberRecords)
                    {
                        ReportStepProgress(j, numberRecords);
                        // Null defaults keep the parses and comparisons from seeing null; numeric
                        // columns 4 to 9 default to "0".
                        step = 2;
                        if (table[j * fieldCount] == null)
                            table[j * fieldCount] = "";
                        if (table[j * fieldCount + 1] == null)
                            table[j * fieldCount + 1] = "";
                        if (table[j * fieldCount + 2] == null)
                            table[j * fieldCount + 2] = "";
                        if (table[j * fieldCount + 4] == null)
                            table[j * fieldCount + 4] = "0";
                        if (table[j * fieldCount + 5] == null)
                            table[j * fieldCount + 5] = "0";
                        if (table[j * fieldCount + 6] == null)
                            table[j * fieldCount + 6] = "0";
                        if (table[j * fieldCount + 7] == null)
                            table[j * fieldCount + 7] = "0";
                        if (table[j * fieldCount + 8] == null)
                            table[j * fieldCount + 8] = "0";
                        if (table[j * fieldCount + 9] == null)
                            table[j * fieldCount + 9] = "0";
                        if (pierLabel == table[j * fieldCount + 1] && areaStories[i] == table[j * fieldCount])
                        {
                            // Sums restart for each matched block, while the axial, torsion and
                            // loadCombination values are overwritten by each pair.
                            shearMajorMax = shearMajorMin = shearMajorStart = shearMajorMiddle = shearMajorEnd = 0;
                            shearMinorMax = shearMinorMin = shearMinorStart = shearMinorMiddle = shearMinorEnd = 0;
                            momentMajorMax = momentMajorMin = momentMajorStart = momentMajorMiddle = momentMajorEnd = 0;
                            momentMinorMax = momentMinorMin = momentMinorStart = momentMinorMiddle = momentMinorEnd = 0;
                            // Rows k and k+1 form one pair. For columns 5, 6, 9 and 8, the value
                            // of larger magnitude goes to max, the smaller to min, and mean is
                            // their average. Column 5 values 3 and -5 give max -5, min 3 and mean
                            // -1; the start sum gets -5 and the end sum 3.
                            for (int k = j; k < numberRecords; k += 2)
                            {
                                max5 = float.Parse(table[k * fieldCount + 5]);
                                min5 = float.Parse(table[k * fieldCount + 5]);
                                mean5 = (float.Parse(table[k * fieldCount + 5]) + float.Parse(table[(k + 1) * fieldCount + 5])) / 2f;
                                max6 = float.Parse(table[k * fieldCount + 6]);
                                min6 = float.Parse(table[k * fieldCount + 6]);
                                mean6 = (float.Parse(table[k * fieldCount + 6]) + float.Parse(table[(k + 1) * fieldCount + 6])) / 2f;
                                max9 = float.Parse(table[k * fieldCount + 9]);
                                min9 = float.Parse(table[k * fieldCount + 9]);
                                mean9 = (float.Parse(table[k * fieldCount + 9]) + float.Parse(table[(k + 1) * fieldCount + 9])) / 2f;
                                max8 = float.Parse(table[k * fieldCount + 8]);
                                min8 = float.Parse(table[k * fieldCount + 8]);
                                mean8 = (float.Parse(table[k * fieldCount + 8]) + float.Parse(table[(k + 1) * fieldCount + 8])) / 2f;
                                if (Math.Abs(max5) < Math.Abs(float.Parse(table[(k + 1) * fieldCount + 5]))) { max5 = float.Parse(table[(k + 1) * fieldCount + 5]); }
                                if (Math.Abs(min5) > Math.Abs(float.Parse(table[(k + 1) * fieldCount + 5]))) { min5 = float.Parse(table[(k + 1) * fieldCount + 5]); }
                                if (Math.Abs(max6) < Math.Abs(float.Parse(table[(k + 1) * fieldCount + 6]))) { max6 = float.Parse(table[(k + 1) * fieldCount + 6]); }
                                if (Math.Abs(min6) > Math.Abs(float.Parse(table[(k + 1) * fieldCount + 6]))) { min6 = float.Parse(table[(k + 1) * fieldCount + 6]); }
                                if (Math.Abs(max9) < Math.Abs(float.Parse(table[(k + 1) * fieldCount + 9]))) { max9 = float.Parse(table[(k + 1) * fieldCount + 9]); }
                                if (Math.Abs(min9) > Math.Abs(float.Parse(table[(k + 1) * fieldCount + 9]))) { min9 = float.Parse(table[(k + 1) * fieldCount + 9]); }
                                if (Math.Abs(max8) < Math.Abs(float.Parse(table[(k + 1) * fieldCount + 8]))) { max8 = float.Parse(table[(k + 1) * fieldCount + 8]); }
                                if (Math.Abs(min8) > Math.Abs(float.Parse(table[(k + 1) * fieldCount + 8]))) { min8 = float.Parse(table[(k + 1) * fieldCount + 8]); }
                                // The block ends at the first pair whose label or story differs
                                // from row j's; that pair's values are computed but not added.
                                if (table[j * fieldCount + 1] != table[k * fieldCount + 1] || table[j * fieldCount] != table[k * fieldCount]) { break; }
                                // Axial and torsion keep only the last pair's values, with row k
                                // going to the top fields and row k+1 to the bottom.
                                axialTop = float.Parse(table[k * fieldCount + 4]);
                                axialBottom = float.Parse(table[(k + 1) * fieldCount + 4]);
                                torsionTop = float.Parse(table[k * fieldCount + 7]);
                                torsionBottom = float.Parse(table[(k + 1) * fieldCount + 7]);
                                shearMajorMax += max5;
                                shearMajorMin += min5;
                                shearMajorStart += float.Parse(table[(k + 1) * fieldCount + 5]);
                                shearMajorMiddle += mean5;
                                shearMajorEnd += float.Parse(table[k * fieldCount + 5]);
                                shearMinorMax += max6;
                                shearMinorMin += min6;
                                shearMinorStart += float.Parse(table[(k + 1) * fieldCount + 6]);
                                shearMinorMiddle += mean6;
                                shearMinorEnd += float.Parse(table[k * fieldCount + 6]);
                                momentMajorMax += max9;
                                momentMajorMin += min9;
                                momentMajorStart += float.Parse(table[(k + 1) * fieldCount + 9]);
                                momentMajorMiddle += mean9;
                                momentMajorEnd += float.Parse(table[k * fieldCount + 9]);
                                momentMinorMax += max8;
                                momentMinorMin += min8;
                                momentMinorStart += float.Parse(table[(k + 1) * fieldCount + 8]);
                                momentMinorMiddle += mean8;
                                momentMinorEnd += float.Parse(table[k * fieldCount + 8]);
                                // loadCombination holds column 2 of the last pair in the block.
                                loadCombination = table[k * fieldCount + 2];
                                // Each pair after the first adds 2 to step: with matching pairs at
                                // rows 10 and 12 and row 14 different, step is 4 and j moves from
                                // 10 to 14.
                                if (k != j) { step = step + 2; }
                            }
                            // One ShellResult per matched block; PierLabel is left empty, and
                            // areas that share a label and a story receive identical sums.
                            Model.ShellResults.Add(new ShellResult()
                            {
                                Name = "SurfaceResultFor" + areaNames[i],
                                ID = "SurfaceResultFor" + areaNames[i],
                                Member = areaNames[i],
                                PierLabel = "",
                                LoadCombination = loadCombination,
                                AxialTop = axialTop,
                                AxialBottom = axialBottom,
                                TorsionTop = torsionTop,
                                TorsionBottom = torsionBottom,
                                ShearMajorMax = shearMajorMax,
                                ShearMajorMin = shearMajorMin,
                                ShearMajorStart = shearMajorStart,
                                ShearMajorMiddle = shearMajorMiddle,
                                ShearMajorEnd = shearMajorEnd,
                                ShearMinorMax = shearMinorMax,
                                ShearMinorMin = shearMinorMin,
                                ShearMinorStart = shearMinorStart,
                                ShearMinorMiddle = shearMinorMiddle,
                                ShearMinorEnd = shearMinorEnd,
                                MomentMajorMax = momentMajorMax,
                                MomentMajorMin = momentMajorMin,
                                MomentMajorStart = momentMajorStart,
                                MomentMajorMiddle = momentMajorMiddle,
                                MomentMajorEnd = momentMajorEnd,
                                MomentMinorMax = momentMinorMax,
                                MomentMinorMin = momentMinorMin,
                                MomentMinorStart = momentMinorStart,
                                MomentMinorMiddle = momentMinorMiddle,
                                MomentMinorEnd = momentMinorEnd
                            });
                        }
                        // Moves past every row the block consumed, or past one pair when this
                        // position did not match.
                        j += step;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces Model.CenterOfMassRigidity with one entry per row of the centers of mass and
        /// rigidity table, reading columns 0 to 11 by position. Clearing first keeps a repeated
        /// call from duplicating entries.
        /// </summary>
        protected override void ExportCenterMassRigidity()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            string[] table = null;
            int numberRecords = 0;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Centers Of Mass And Rigidity", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref table);
            Model.CenterOfMassRigidity.Clear();
            CenterMassRigidity centerMassRigidity = new CenterMassRigidity();
            for (int i = 0; i < numberRecords; i++)
            {
                ReportStepProgress(i, numberRecords);
                // startindex is the row's first cell in the flat array; Get and GetFloat capture
                // it, so each row's helpers read only that row.
                var startindex = i * headers.Count();
                string Get(int j)
                {
                    return table[startindex + j];
                }
                float GetFloat(int j)
                {
                    // float.TryParse returns false for null, empty or non-numeric text, which
                    // GetFloat turns into 0; "" gives 0 and "12.5" gives 12.5.
                    if (!float.TryParse(Get(j), out float result))
                    {
                        return 0;
                    }
                    return result;
                }
                // A new instance per row, so each list entry is a separate object.
                centerMassRigidity = new CenterMassRigidity();
                centerMassRigidity.Storey = Get(0);
                centerMassRigidity.Diaphragm = Get(1);
                centerMassRigidity.MassX = GetFloat(2);
                centerMassRigidity.MassY = GetFloat(3);
                centerMassRigidity.XCM = GetFloat(4);
                centerMassRigidity.YCM = GetFloat(5);
                centerMassRigidity.CumMassX = GetFloat(6);
                centerMassRigidity.CumMassY = GetFloat(7);
                centerMassRigidity.XCCM = GetFloat(8);
                centerMassRigidity.YCCM = GetFloat(9);
                centerMassRigidity.XCR = GetFloat(10);
                centerMassRigidity.YCR = GetFloat(11);
                Model.CenterOfMassRigidity.Add(centerMassRigidity);
            }
        }
        /// <summary>
        /// Replaces Model.AllStoryStiffness with one entry per row of the story stiffness table,
        /// locating columns by header name; text that does not parse becomes 0 through GetFloat.
        /// </summary>
        protected override void ExportStoryStiffness()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] tableData = null;
            SAPModel.DatabaseTables.GetTableForDisplayArray("Story Stiffness", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref tableData);
            int fieldCount = headers.Count();
            Model.AllStoryStiffness.Clear();
            StoryStiffness storyStiffness = new StoryStiffness();
            var headersByName = headers.ToList();
            // Column positions by header name, so the table's column order does not matter.
            int Storyidx = headersByName.IndexOf("Story");
            int OutputCaseidx = headersByName.IndexOf("OutputCase");
            int CaseTypeidx = headersByName.IndexOf("CaseType");
            int StepTypeidx = headersByName.IndexOf("StepType");
            int ShearXidx = headersByName.IndexOf("ShearX");
            int ShearYidx = headersByName.IndexOf("ShearY");
            int DriftXidx = headersByName.IndexOf("DriftX");
            int DriftYidx = headersByName.IndexOf("DriftY");
            int StiffXidx = headersByName.IndexOf("StiffX");
            int StiffYidx = headersByName.IndexOf("StiffY");
            for (int i = 0; i < numberRecords; i++)
            {
                ReportStepProgress(i, numberRecords);
                // Row start in the flat array, captured by the two local helpers.
                var startindex = i * fieldCount;
                string GetValue(int j)
                {
                    return tableData[startindex + j];
                }
                float GetFloat(int j)
                {
                    if (!float.TryParse(GetValue(j), out float result))
                    {
                        return 0;
                    }
                    return result;
                }
                // Story, case and step fields are copied as text; shears, drifts and stiffnesses
                // are parsed.
                storyStiffness = new StoryStiffness
                {
                    Storey = GetValue(Storyidx),
                    OutputCase = GetValue(OutputCaseidx),
                    CaseType = GetValue(CaseTypeidx),
                    StepType = GetValue(StepTypeidx),
                    ShearX = GetFloat(ShearXidx),
                    ShearY = GetFloat(ShearYidx),
                    DriftX = GetFloat(DriftXidx),
                    DriftY = GetFloat(DriftYidx),
                    StiffX = GetFloat(StiffXidx),
                    StiffY = GetFloat(StiffYidx)
                };
                Model.AllStoryStiffness.Add(storyStiffness);
            }
        }
        /// <summary>
        /// Starts concrete design and detailing, then, depending on Options, builds beam, column
        /// and wall reinforcement records from the design summary tables, keeping per station the
        /// largest value seen for each quantity. Beam and column table names embed the design code
        /// text, and the wall table is found by prefix among the available tables.
        /// </summary>
        protected override void ExportReinforcement()
        {
            string[] fieldKeyList = null;
            int tableVersion = 0;
            string[] headers = null;
            int numberRecords = 0;
            string[] reinfFieldKeyList = null;
            int reinfTableVersion = 0;
            string[] reinfHeaders = null;
            int reinfRecords = 0;
            string[] reinfData = null;
            string[] sectFieldKeyList = null;
            int sectTableVersion = 0;
            string[] sectHeaders = null;
            int sectRecords = 0;
            string[] sectData = null;
            string designCode = "";
            bool overwriteExisting = true;
            
            //Beam Design
            SAPModel.DesignConcrete.StartDesign();
            // Design is started before the code is read and before detailing; the summary tables
            // read below come after this run.
            SAPModel.DesignConcrete.GetCode(ref designCode);
            SAPModel.Detailing.StartDetailing(overwriteExisting);
            // The table names below embed the code text, and this one code is rewritten with a
            // hyphen in place of the colon before use; other codes are used as returned.
            if (designCode == "IS 456:2000") { designCode = "IS 456-2000"; }
            if (Options.ExportDesignBeams)
            {
                string[] tableData = null;
                // Beam summary rows are grouped below by UniqueName and then by station.
                SAPModel.DatabaseTables.GetTableForDisplayArray("Concrete Beam Design Summary - " + designCode, ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref tableData);
                SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Concrete Beam Reinforcing", ref reinfFieldKeyList, "", ref reinfTableVersion, ref reinfHeaders, ref reinfRecords, ref reinfData);

                int fieldCount = headers.Length;
                int mainCol = reinfHeaders.Length;
                List<string> columns = headers.ToList();
                int nameIndex = columns.IndexOf("UniqueName");
                int stationIndex = columns.IndexOf("Station");
                int astTopIndex = columns.IndexOf("AsTop");
                int totTopIndex = columns.IndexOf("totTopRebar");
                int astMinTopIndex = columns.IndexOf("AsMinTop");
                int astBotIndex = columns.IndexOf("AsBot");
                int totBotIndex = columns.IndexOf("totBotRebar");
                int astMinBotIndex = columns.IndexOf("AsMinBot");
                int vIndex = columns.IndexOf("VRebar");
                string frame_id = "";
                BeamReinforcement beamReinforcement = null;
                // Clearing first means a repeated call replaces the earlier beam records.
                Model.BeamReinforcements.Clear();
                for (int i = 0; i < numberRecords; i++)
                {
                    ReportStepProgress(i, reinfRecords);
                    //Start the next frame's reinforcement
                    if (beamReinforcement == null || frame_id != tableData[i * fieldCount + nameIndex])
                    {
                        // A new record starts when UniqueName changes; the finished one is added
                        // when the next starts, and the last after the loop. Rows of one frame
                        // must be consecutive, or the frame yields several records.
                        frame_id = tableData[i * fieldCount + nameIndex];
                        if (beamReinforcement != null)
                        {
                            Model.BeamReinforcements.Add(beamReinforcement);
                        }
                        beamReinforcement = new BeamReinforcement()
                        {
                            Name = frame_id // Identifiable name
                        };
                    }

                    // The station is parsed as a double and used as the dictionary key, so rows at
                    // the same station share one entry.
                    double station = double.Parse(tableData[i * fieldCount + stationIndex]);
                    string d1 = tableData[i * fieldCount + astTopIndex];
                    string asTot1 = tableData[i * fieldCount + totTopIndex];
                    string asMin1 = tableData[i * fieldCount + astMinTopIndex];
                    string d2 = tableData[i * fieldCount + astBotIndex];
                    string asTot2 = tableData[i * fieldCount + totBotIndex];
                    string asMin2 = tableData[i * fieldCount + astMinBotIndex];
                    string v = tableData[i * fieldCount + vIndex];
                    // Add the data to the collection
                    if (!(beamReinforcement.Reinforcements.ContainsKey(station)))
                    {
                        // The first row at a station creates its entry, with empty cells counted
                        // as 0.
                        beamReinforcement.Reinforcements.Add(station, new BeamElementReinforcement()
                        {
                            Ast = string.IsNullOrEmpty(d1) ? 0 : float.Parse(d1),
                            AstTotal = string.IsNullOrEmpty(asTot1) ? 0 : float.Parse(asTot1),
                            AstMin = string.IsNullOrEmpty(asMin1) ? 0 : float.Parse(asMin1),
                            Asb = string.IsNullOrEmpty(d2) ? 0 : float.Parse(d2),
                            AsbTotal = string.IsNullOrEmpty(asTot2) ? 0 : float.Parse(asTot2),
                            AsbMin = string.IsNullOrEmpty(asMin2) ? 0 : float.Parse(asMin2),
                            V = string.IsNullOrEmpty(v) ? 0 : float.Parse(v),
                        });
                    }
                    else
                    {
                        // Later rows at a station only raise values: each non-empty cell replaces
                        // the stored one when larger. AsTop 120, then 150, then 100 leaves 150.
                        // Ast, AstMin, Asb, AsbMin and V compare against the stored magnitude; the
                        // two totals compare signed values.
                        var tmpRein = beamReinforcement.Reinforcements[station];
                        if (!string.IsNullOrEmpty(d1))
                        {
                            float tmpAst1 = float.Parse(d1);
                            if (Math.Abs(tmpRein.Ast) < tmpAst1)
                            {
                                tmpRein.Ast = tmpAst1;
                            }
                        }
                        if (!string.IsNullOrEmpty(asTot1))
                        {
                            float tmpAst1Total = float.Parse(asTot1);
                            if (tmpRein.AstTotal < tmpAst1Total)
                            {
                                tmpRein.AstTotal = tmpAst1Total;
                            }
                        }
                        if (!string.IsNullOrEmpty(asMin1))
                        {
                            var tmpAst1min = float.Parse(asMin1);
                            if (Math.Abs(tmpRein.AstMin) < tmpAst1min)
                            {
                                tmpRein.AstMin = tmpAst1min;
                            }
                        }
                        if (!string.IsNullOrEmpty(d2))
                        {
                            float tmpAst2 = float.Parse(d2);
                            if (Math.Abs(tmpRein.Asb) < tmpAst2)
                            {
                                tmpRein.Asb = tmpAst2;
                            }
                        }
                        if (!string.IsNullOrEmpty(asTot2))
                        {
                            float tmpAst2Total = float.Parse(asTot2);
                            if (tmpRein.AsbTotal < tmpAst2Total)
                            {
                                tmpRein.AsbTotal = tmpAst2Total;
                            }
                        }
                        if (!string.IsNullOrEmpty(asMin2))
                        {
                            var tmpAst2min = float.Parse(asMin2);
                            if (Math.Abs(tmpRein.AsbMin) < tmpAst2min)
                            {
                                tmpRein.AsbMin = tmpAst2min;
                            }
                        }
                        if (!string.IsNullOrEmpty(v))
                        {
                            var tmpV = float.Parse(v);
                            if (Math.Abs(tmpRein.V) < tmpV)
                            {
                                tmpRein.V = tmpV;
                            }
                        }
                    }
                }
                // Adds the last frame's record, which no name change would otherwise flush.
                if (beamReinforcement != null)
                {
                    Model.BeamReinforcements.Add(beamReinforcement);
                }
            }

            //Column Design
            if (Options.ExportDesignColumns)
            {
                string[] tableData = null;
                // Column tables follow the same naming scheme with the design code text.
                SAPModel.DatabaseTables.GetTableForDisplayArray("Concrete Column Design Summary - " + designCode, ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref tableData);
                SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Section Property Definitions - Concrete Column Reinforcing", ref reinfFieldKeyList, "", ref reinfTableVersion, ref reinfHeaders, ref reinfRecords, ref reinfData);

                int fieldCount = headers.Length;
                int mainCol = reinfHeaders.Length;
                List<string> columns = headers.ToList();
                int nameIndex = columns.IndexOf("UniqueName");
                int stationIndex = columns.IndexOf("Station");
                int astMinIndex = columns.IndexOf("AsMin");
                int astIndex = columns.IndexOf("As");
                int barAsIndex = columns.IndexOf("BarAs");
                int cornerBarAsIndex = columns.IndexOf("CornerBarAs");
                int vmaIndex = columns.IndexOf("VMajRebar");
                int vmiIndex = columns.IndexOf("VMinRebar");
                string frame_id = "";
                ColumnReinforcement columnReinforcement = null;
                // Clearing first means a repeated call replaces the earlier column records.
                Model.ColumnReinforcements.Clear();
                for (int i = 0; i < numberRecords; i++)
                {
                    ReportStepProgress(i, numberRecords);
                    // Columns 2, 3 and 5 are defaulted to "" by position before the name check.
                    if (tableData[i * fieldCount + 2] == null) { tableData[i * fieldCount + 2] = ""; }
                    if (tableData[i * fieldCount + 3] == null) { tableData[i * fieldCount + 3] = ""; }
                    if (tableData[i * fieldCount + 5] == null) { tableData[i * fieldCount + 5] = ""; }
                    //Start the next frame's reinforcement
                    if (columnReinforcement == null || frame_id != tableData[i * fieldCount + nameIndex])
                    {
                        // Same grouping as beams: the finished record is added when UniqueName
                        // changes.
                        frame_id = tableData[i * fieldCount + nameIndex];
                        if (columnReinforcement != null)
                        {
                            Model.ColumnReinforcements.Add(columnReinforcement);
                        }
                        columnReinforcement = new ColumnReinforcement()
                        {
                            Name = frame_id // Identifiable name
                        };
                    }

                    // Station parsed as the dictionary key, as for beams.
                    double station = double.Parse(tableData[i * fieldCount + stationIndex]);
                    string minAs = tableData[i * fieldCount + astMinIndex];
                    string d1 = tableData[i * fieldCount + astIndex];
                    string d2 = tableData[i * fieldCount + barAsIndex];
                    string d3 = tableData[i * fieldCount + cornerBarAsIndex];
                    string vMaj = tableData[i * fieldCount + vmaIndex];
                    string vMin = tableData[i * fieldCount + vmiIndex];
                    SAPModel.DatabaseTables.GetTableForDisplayArray("Frame Assignments - Section Properties", ref sectFieldKeyList, "", ref sectTableVersion, ref sectHeaders, ref sectRecords, ref sectData);

                    // Add the data to the collection
                    if (!(columnReinforcement.Reinforcements.ContainsKey(station)))
                    {
                        // The first row at a station creates its entry, with empty cells as 0.
                        columnReinforcement.Reinforcements.Add(station, new ColumnElementReinforcement()
                        {
                            As = string.IsNullOrEmpty(d1) ? 0 : float.Parse(d1),
                            AsMin = string.IsNullOrEmpty(minAs) ? 0 : float.Parse(minAs),
                            AsMid = string.IsNullOrEmpty(d2) ? 0 : float.Parse(d2),
                            AsCorner = string.IsNullOrEmpty(d3) ? 0 : float.Parse(d3),
                            Vmaj = string.IsNullOrEmpty(vMaj) ? 0 : float.Parse(vMaj),
                            Vmin = string.IsNullOrEmpty(vMin) ? 0 : float.Parse(vMin)
                        });
                    }
                    else
                    {
                        // Later rows raise each value when the new one is larger; As compares
                        // signed values, the others the stored magnitude.
                        var tmpCol = columnReinforcement.Reinforcements[station];
                        if (!string.IsNullOrEmpty(minAs))
                        {
                            float tmpMinAs = float.Parse(minAs);
                            if (Math.Abs(tmpCol.AsMin) < tmpMinAs)
                            {
                                tmpCol.AsMin = tmpMinAs;
                            }
                        }
                        if (!string.IsNullOrEmpty(d1))
                        {
                            float tmpAst1 = float.Parse(d1);
                            if (tmpCol.As < tmpAst1)
                            {
                                tmpCol.As = tmpAst1;
                            }
                        }
                        if (!string.IsNullOrEmpty(d2))
                        {
                            float tmpAst2 = float.Parse(d2);
                            if (Math.Abs(tmpCol.AsMid) < tmpAst2)
                            {
                                tmpCol.AsMid = tmpAst2;
                            }
                        }
                        if (!string.IsNullOrEmpty(d3))
                        {
                            float tmpAst3 = float.Parse(d3);
                            if (Math.Abs(tmpCol.AsCorner) < tmpAst3)
                            {
                                tmpCol.AsCorner = tmpAst3;
                            }
                        }
                        if (!string.IsNullOrEmpty(vMaj))
                        {
                            float tmpV = float.Parse(vMaj);
                            if (Math.Abs(tmpCol.Vmaj) < tmpV)
                            {
                                tmpCol.Vmaj = tmpV;
                            }
                        }
                        if (!string.IsNullOrEmpty(vMin))
                        {
                            float tmpVmi = float.Parse(vMin);
                            if (Math.Abs(tmpCol.Vmin) < tmpVmi)
                            {
                                tmpCol.Vmin = tmpVmi;
                            }
                        }
                    }
                }
                // Adds the last column record.
                if (columnReinforcement != null)
                {
                    Model.ColumnReinforcements.Add(columnReinforcement);
                }
            }
            //Wall Design
            if (Options.ExportDesignWalls)
            {
                // Walls are keyed by pier label rather than frame name, using the design summary
                // and the pier label assignments.
                string[] tableData = null;
                string codeSuffix = "";

                int count = 0;
                string[] tableKeys = null;
                string[] tableNames = null;
                int[] importTypes = null;
                SAPModel.DatabaseTables.GetAvailableTables(ref count, ref tableKeys, ref tableNames, ref importTypes);
                // The loop has no break, so the last table whose name contains the prefix decides
                // codeSuffix: the text two characters past the first hyphen, so "Shear Wall Pier
                // Design Summary - Code1" gives "Code1".
                for (int i = 0; i < count; i++)
                {
                    if (tableNames[i].Contains("Shear Wall Pier Design Summary - "))
                    {
                        codeSuffix = tableNames[i].Substring(tableNames[i].IndexOf('-') + 2);
                    }
                }
                // Reads the pier design summary chosen by the suffix found above.
                SAPModel.DatabaseTables.GetTableForDisplayArray("Shear Wall Pier Design Summary - " + codeSuffix, ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref tableData);
                
                int fieldCount;
                int storyIndex;
                int stationIndex;
                int reiPerIndex;
                int avIndex;
                List<string> columns = headers.ToList();
                fieldCount = headers.Length;
                storyIndex = columns.IndexOf("Story");
                int pierIndex = columns.IndexOf("Pier");
                stationIndex = columns.IndexOf("Station");
                reiPerIndex = columns.IndexOf("ReinfPcent");
                avIndex = columns.IndexOf("ShearAv");
                // Both maps are keyed by pier, then story, then location, with percent and shear
                // Av stored in parallel.
                var reinforcementPercent = new Dictionary<string, Dictionary<string, Dictionary<double, float>>>();
                var shearAv = new Dictionary<string, Dictionary<string, Dictionary<double, float>>>();
                for (int i = 0; i < numberRecords; i++)
                {
                    string sectName = tableData[i * fieldCount + pierIndex];
                    string location = tableData[i * fieldCount + stationIndex];
                    string storyName = tableData[i * fieldCount + storyIndex];
                    string wallReinforPer = tableData[i * fieldCount + reiPerIndex];
                    string wallReinforPerAs = tableData[i * fieldCount + avIndex];
                    Dictionary<string, Dictionary<double, float>> valuePairs = new();
                    Dictionary<string, Dictionary<double, float>> valuePairs2 = new();
                    // Station text containing "Top" maps to 1 and any other, such as "Bottom", to
                    // 0, so a pier and story hold at most two values in each map.
                    double tmp = location.Contains("Top") ? 1 : 0;
                    // Only the first value for a pier, story and location is kept; later rows with
                    // the same keys are ignored.
                    if (reinforcementPercent.ContainsKey(sectName))
                    {
                        valuePairs = reinforcementPercent[sectName];
                        valuePairs2 = shearAv[sectName];
                        if (valuePairs.ContainsKey(storyName))
                        {
                            if (!valuePairs[storyName].ContainsKey(tmp))
                            {
                                valuePairs[storyName].Add(tmp, string.IsNullOrEmpty(wallReinforPer) ? 0 : float.Parse(wallReinforPer));
                                valuePairs2[storyName].Add(tmp, string.IsNullOrEmpty(wallReinforPerAs) ? 0 : float.Parse(wallReinforPerAs));
                            }
                        }
                        else
                        {
                            // A new story under an existing pier gets fresh inner maps in both
                            // dictionaries.
                            Dictionary<double, float> tmp1 = new();
                            tmp1.Add(tmp, string.IsNullOrEmpty(wallReinforPer) ? 0 : float.Parse(wallReinforPer));
                            Dictionary<double, float> tmp2 = new();
                            tmp2.Add(tmp, string.IsNullOrEmpty(wallReinforPerAs) ? 0 : float.Parse(wallReinforPerAs));
                            valuePairs.Add(storyName, tmp1);
                            valuePairs2.Add(storyName, tmp2);
                        }
                        reinforcementPercent[sectName] = valuePairs;
                        shearAv[sectName] = valuePairs2;
                    }
                    else
                    {
                        // A pier seen for the first time starts both maps with this row's story
                        // and location.
                        Dictionary<double, float> tmp1 = new();
                        tmp1.Add(tmp, string.IsNullOrEmpty(wallReinforPer) ? 0 : float.Parse(wallReinforPer));
                        Dictionary<double, float> tmp2 = new();
                        tmp2.Add(tmp, string.IsNullOrEmpty(wallReinforPerAs) ? 0 : float.Parse(wallReinforPerAs));
                        valuePairs.Add(storyName, tmp1);
                        valuePairs2.Add(storyName, tmp2);
                        reinforcementPercent.Add(sectName, valuePairs);
                        shearAv.Add(sectName, valuePairs2);
                    }
                }

                // The pier label assignments table drives the records: each area row whose pier
                // and story have design values contributes that story's locations to the pier's
                // record.
                SAPModel.DatabaseTables.GetTableForDisplayArray("Area Assignments - Pier Labels", ref fieldKeyList, "", ref tableVersion, ref headers, ref numberRecords, ref tableData);
                List<string> pierHeaders = headers.ToList();
                fieldCount = headers.Length;
                storyIndex = pierHeaders.IndexOf("Story");
                int labelIndex = pierHeaders.IndexOf("PierName");
                int pierLabelIndex = pierHeaders.IndexOf("Label");
                string frame_id = "";
                WallReinforcement wallReinforcement = null;
                Model.WallReinforcements.Clear();
                for (int i = 0; i < numberRecords; i++)
                {
                    ReportStepProgress(i, numberRecords);
                    // Rows whose pier or story has no design values are skipped before grouping.
                    if (!reinforcementPercent.ContainsKey(tableData[i * fieldCount + labelIndex]) || !reinforcementPercent[tableData[i * fieldCount + labelIndex]].ContainsKey(tableData[i * fieldCount + storyIndex])) { continue; }
                    // Grouping by consecutive PierName follows the beam pattern: the finished
                    // record is added when the name changes, the last after the loop.
                    if (wallReinforcement == null || frame_id != tableData[i * fieldCount + labelIndex])
                    {
                        frame_id = tableData[i * fieldCount + labelIndex];
                        if (wallReinforcement != null)
                        {
                            Model.WallReinforcements.Add(wallReinforcement);
                        }
                        wallReinforcement = new WallReinforcement()
                        {
                            Name = frame_id // Identifiable name
                        };
                    }
                    string tmpAs;
                    string tmpAv;
                    // Values are keyed by location 0 or 1, so several stories of one pier fold
                    // into the same two entries, keeping the larger value. P1 top 0.25 at S1 and
                    // 0.4 at S2 leaves 0.4 under key 1.
                    foreach (var tmpLocation in reinforcementPercent[tableData[i * fieldCount + labelIndex]][tableData[i * fieldCount + storyIndex]])
                    {
                        // The stored floats are turned into text and parsed back, both in the
                        // current culture.
                        tmpAs = reinforcementPercent[tableData[i * fieldCount + labelIndex]][tableData[i * fieldCount + storyIndex]][tmpLocation.Key].ToString();
                        tmpAv = shearAv[tableData[i * fieldCount + labelIndex]][tableData[i * fieldCount + storyIndex]][tmpLocation.Key].ToString();
                        if (!(wallReinforcement.Reinforcements.ContainsKey(tmpLocation.Key)))
                        {
                            wallReinforcement.Reinforcements.Add(tmpLocation.Key, new WallElementReinforcement()
                            {
                                As = string.IsNullOrEmpty(tmpAs) ? 0 : float.Parse(tmpAs),
                                Av = string.IsNullOrEmpty(tmpAv) ? 0 : float.Parse(tmpAv)
                            });
                        }
                        else
                        {
                            // As compares signed values and Av the stored magnitude; only larger
                            // new values replace stored ones.
                            var tmpCol = wallReinforcement.Reinforcements[tmpLocation.Key];
                            if (!string.IsNullOrEmpty(tmpAs))
                            {
                                float tmpAs1 = float.Parse(tmpAs);
                                if (tmpCol.As < tmpAs1)
                                {
                                    tmpCol.As = tmpAs1;
                                }
                            }
                            if (!string.IsNullOrEmpty(tmpAv))
                            {
                                float tmpAs2 = float.Parse(tmpAv);
                                if (Math.Abs(tmpCol.Av) < tmpAs2)
                                {
                                    tmpCol.Av = tmpAs2;
                                }
                            }
                        }
                    }
                }
                // Adds the last pier's record.
                if (wallReinforcement != null)
                {
                    Model.WallReinforcements.Add(wallReinforcement);
                }
            }
        }
    }
}
