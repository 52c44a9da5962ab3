// Stand-in for CSI's API (CSiAPIv1), the interface that ships with ETABS and SAP2000 and that no
// package registry serves. It starts no program and analyses nothing: File.OpenFile loads a model
// file that holds the program's database tables as JSON (table name -> rows, the first row holding
// the field names), and every member answers from those tables. README.md describes the format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace CSiAPIv1
{
    public enum eUnits { N_mm_C = 9 }

    public enum eCaseStatus { NotRun = 1, Finished = 4 }

    public enum eItemType { Objects }

    public enum eCNameType { LoadCase, LoadCombo }

    public enum eFrameDesignOrientation { Column = 1, Beam, Brace }

    public enum eLoadPatternType { Dead = 1, SuperDead, Live, ReduceLive, Rooflive, PatternLive, Notional, Quake, Wind, Snow, Construction, Prestress, Temperature, Other }

    public enum eLoadCaseType { LinearStatic = 1, NonlinearStatic, Modal, ResponseSpectrum, Buckling, Hyperstatic }

    public interface cHelper
    {
        cOAPI CreateObject(string fullPath);
    }

    public class Helper : cHelper
    {
        public cOAPI CreateObject(string fullPath)
        {
            if (!System.IO.File.Exists(fullPath))
            {
                throw new System.IO.FileNotFoundException("Cannot start the program: " + fullPath + " does not exist.", fullPath);
            }
            return new cOAPI();
        }
    }

    public class cOAPI
    {
        public cSapModel SapModel { get; private set; }

        public int ApplicationStart()
        {
            SapModel = new cSapModel();
            return 0;
        }

        /// <summary>
        /// In this stub, fileSave is ignored and nothing is closed, unlike the real
        /// ApplicationExit, which closes the running program and first saves the model when
        /// fileSave is true.
        /// </summary>
        public int ApplicationExit(bool fileSave)
        {
            return 0;
        }
    }

    public class cSapModel
    {
        internal static readonly string[] ModifierFields = { "AMod", "A2Mod", "A3Mod", "JMod", "I2Mod", "I3Mod", "MMod", "WMod" };
        internal static readonly string[] Directions = { "", "Local-1", "Local-2", "Local-3", "Global-X", "Global-Y", "Global-Z", "Global-X Proj", "Global-Y Proj", "Global-Z Proj", "Gravity", "Gravity Proj" };

        internal Dictionary<string, List<string[]>> Tables = new();
        internal bool Analyzed;
        internal string[] SelectedCases;
        internal string[] SelectedCombos;

        public cSapModel()
        {
            File = new cFile(this);
            Analyze = new cAnalyze(this);
            DatabaseTables = new cDatabaseTables(this);
            GridSys = new cGridSys(this);
            Story = new cStory(this);
            PropMaterial = new cPropMaterial(this);
            PropFrame = new cPropFrame(this);
            PropAreaSpring = new cPropAreaSpring(this);
            PointObj = new cPointObj(this);
            FrameObj = new cFrameObj(this);
            AreaObj = new cAreaObj(this);
            LoadPatterns = new cLoadPatterns(this);
            LoadCases = new cLoadCases(this);
            RespCombo = new cCombo(this);
            DesignConcrete = new cDesignConcrete(this);
            Detailing = new cDetailing();
        }

        public cFile File { get; }
        public cAnalyze Analyze { get; }
        public cDatabaseTables DatabaseTables { get; }
        public cGridSys GridSys { get; }
        public cStory Story { get; }
        public cPropMaterial PropMaterial { get; }
        public cPropFrame PropFrame { get; }
        public cPropAreaSpring PropAreaSpring { get; }
        public cPointObj PointObj { get; }
        public cFrameObj FrameObj { get; }
        public cAreaObj AreaObj { get; }
        public cLoadPatterns LoadPatterns { get; }
        public cLoadCases LoadCases { get; }
        public cCombo RespCombo { get; }
        public cDesignConcrete DesignConcrete { get; }
        public cDetailing Detailing { get; }

        /// <summary>
        /// The model file holds its values in N, mm and C, the only units this stand-in presents.
        /// </summary>
        public int SetPresentUnits(eUnits units)
        {
            return 0;
        }

        internal List<Dictionary<string, string>> Records(string table)
        {
            if (!Tables.TryGetValue(table, out var rows))
            {
                return new List<Dictionary<string, string>>();
            }
            return rows.Skip(1).Select(row => rows[0].Zip(row).ToDictionary(cell => cell.First, cell => cell.Second)).ToList();
        }

        internal List<Dictionary<string, string>> Records(string table, string field, string value)
        {
            return Records(table).Where(r => r.GetValueOrDefault(field) == value).ToList();
        }

        internal Dictionary<string, string> Find(string table, string field, string value)
        {
            return Records(table, field, value).FirstOrDefault();
        }

        internal bool IsSelected(string outputCase)
        {
            var selected = Find("Load Combination Definitions", "Name", outputCase) != null ? SelectedCombos : SelectedCases;
            return selected == null || selected.Contains(outputCase);
        }

        internal static double Number(Dictionary<string, string> record, string field)
        {
            return double.TryParse(record.GetValueOrDefault(field), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        internal static double[] Numbers(IEnumerable<Dictionary<string, string>> records, string field)
        {
            return records.Select(r => Number(r, field)).ToArray();
        }

        internal static string[] Texts(IEnumerable<Dictionary<string, string>> records, string field)
        {
            return records.Select(r => r.GetValueOrDefault(field)).ToArray();
        }

        /// <summary>
        /// The tables' words for the load pattern types that the API names otherwise.
        /// </summary>
        private static readonly Dictionary<string, string> TypeWords = new() { ["Seismic"] = "Quake", ["Reducible Live"] = "ReduceLive" };

        internal static bool Parse<T>(string text, ref T value) where T : struct, Enum
        {
            if (!Enum.TryParse(TypeWords.GetValueOrDefault(text ?? "", text ?? "").Replace(" ", ""), true, out T parsed))
            {
                return false;
            }
            value = parsed;
            return true;
        }

        internal static int Modifiers(Dictionary<string, string> record, ref double[] value)
        {
            if (record == null || !record.ContainsKey(ModifierFields[0]))
            {
                return 1;
            }
            value = ModifierFields.Select(f => Number(record, f)).ToArray();
            return 0;
        }
    }

    public class cFile(cSapModel model)
    {
        public int OpenFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return 1;
            }
            model.Tables = JsonConvert.DeserializeObject<Dictionary<string, List<string[]>>>(System.IO.File.ReadAllText(fileName));
            model.Analyzed = false;
            model.SelectedCases = null;
            model.SelectedCombos = null;
            return 0;
        }
    }

    public class cAnalyze(cSapModel model)
    {
        public int GetCaseStatus(ref int numberItems, ref string[] caseName, ref int[] status)
        {
            caseName = cSapModel.Texts(model.Records("Load Case Definitions - Summary"), "Name");
            numberItems = caseName.Length;
            // Here every case shares one status: Finished after a successful RunAnalysis and
            // NotRun otherwise. The real call reports each case's own run state.
            status = Enumerable.Repeat((int)(model.Analyzed ? eCaseStatus.Finished : eCaseStatus.NotRun), numberItems).ToArray();
            return 0;
        }

        /// <summary>
        /// Nothing is computed: the results the model file holds (tables with an OutputCase field) become readable.
        /// </summary>
        public int RunAnalysis()
        {
            model.Analyzed = model.Tables.Count > 0;
            return model.Analyzed ? 0 : 1;
        }
    }

    public class cDatabaseTables(cSapModel model)
    {
        public int GetAvailableTables(ref int numberTables, ref string[] tableKey, ref string[] tableName, ref int[] importType)
        {
            tableKey = model.Tables.Keys.ToArray();
            tableName = tableKey.ToArray();
            importType = new int[tableKey.Length];
            numberTables = tableKey.Length;
            return 0;
        }

        /// <summary>
        /// In this stub, groupName and fieldKeyList are ignored, so every field of the table comes
        /// back and rows are filtered only by the selected cases and combinations. The real call
        /// limits the rows to the objects in groupName and the fields to those listed.
        /// </summary>
        public int GetTableForDisplayArray(string tableKey, ref string[] fieldKeyList, string groupName, ref int tableVersion, ref string[] fieldsKeysIncluded, ref int numberRecords, ref string[] tableData)
        {
            if (!model.Tables.TryGetValue(tableKey, out var rows))
            {
                return 1;
            }
            int caseField = Array.IndexOf(rows[0], "OutputCase");
            if (caseField >= 0 && !model.Analyzed)
            {
                return 1;
            }
            var shown = rows.Skip(1).Where(row => caseField < 0 || model.IsSelected(row[caseField])).ToList();
            fieldsKeysIncluded = rows[0].ToArray();
            numberRecords = shown.Count;
            tableData = shown.SelectMany(row => row).ToArray();
            return 0;
        }

        public int SetLoadCasesSelectedForDisplay(ref string[] loadCaseList)
        {
            model.SelectedCases = loadCaseList ?? Array.Empty<string>();
            return 0;
        }

        public int SetLoadCombinationsSelectedForDisplay(ref string[] loadCombinationList)
        {
            model.SelectedCombos = loadCombinationList ?? Array.Empty<string>();
            return 0;
        }
    }
}
