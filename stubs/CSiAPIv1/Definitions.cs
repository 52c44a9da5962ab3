// Stand-in for CSI's API (CSiAPIv1): the model's definitions (grids, storeys, materials, sections,
// springs, load patterns, load cases, combinations, design), each answered from the database
// tables of the model file that File.OpenFile loaded. A name the model does not hold gives a
// non-zero return and leaves the ref arguments as they were.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSiAPIv1
{
    public class cGridSys(cSapModel model)
    {
        private const string General = "Grid Definitions - General";

        public int GetNameList(ref int numberNames, ref string[] myName)
        {
            myName = cSapModel.Texts(model.Records(General), "Name");
            numberNames = myName.Length;
            return 0;
        }

        public int GetGridSysType(string name, ref string gridSysType)
        {
            var grid = model.Find(General, "Name", name);
            if (grid == null)
            {
                return 1;
            }
            gridSysType = grid["Type"];
            return 0;
        }

        /// <summary>
        /// The storyRangeIsDefault, topStory, bottomStory and gridColor arguments are left as
        /// passed in this stub, unlike the API, which returns them for the grid system.
        /// </summary>
        public int GetGridSysCartesian(string name, ref double xo, ref double yo, ref double rz, ref bool storyRangeIsDefault, ref string topStory, ref string bottomStory, ref double bubbleSize, ref int gridColor,
            ref int numXLines, ref string[] gridLineIDX, ref double[] ordinateX, ref bool[] visibleX, ref string[] bubbleLocX,
            ref int numYLines, ref string[] gridLineIDY, ref double[] ordinateY, ref bool[] visibleY, ref string[] bubbleLocY,
            ref int numGenLines, ref string[] gridLineIDGen, ref double[] genOrdX1, ref double[] genOrdY1, ref double[] genOrdX2, ref double[] genOrdY2, ref bool[] visibleGen, ref string[] bubbleLocGen)
        {
            if (!Origin(name, "Cartesian", ref xo, ref yo, ref rz, ref bubbleSize))
            {
                return 1;
            }
            Lines(name, "X", ref numXLines, ref gridLineIDX, ref ordinateX, ref visibleX, ref bubbleLocX);
            Lines(name, "Y", ref numYLines, ref gridLineIDY, ref ordinateY, ref visibleY, ref bubbleLocY);
            double[] unused = null;
            var general = Lines(name, "General", ref numGenLines, ref gridLineIDGen, ref unused, ref visibleGen, ref bubbleLocGen);
            genOrdX1 = cSapModel.Numbers(general, "X1");
            genOrdY1 = cSapModel.Numbers(general, "Y1");
            genOrdX2 = cSapModel.Numbers(general, "X2");
            genOrdY2 = cSapModel.Numbers(general, "Y2");
            return 0;
        }

        /// <summary>
        /// As in the Cartesian case, storyRangeIsDefault, topStory, bottomStory and gridColor are
        /// never set here, though the API fills them.
        /// </summary>
        public int GetGridSysCylindrical(string name, ref double xo, ref double yo, ref double rz, ref bool storyRangeIsDefault, ref string topStory, ref string bottomStory, ref double bubbleSize, ref int gridColor,
            ref int numRLines, ref string[] gridLineIDR, ref double[] ordinateR, ref bool[] visibleR, ref string[] bubbleLocR,
            ref int numTLines, ref string[] gridLineIDT, ref double[] ordinateT, ref bool[] visibleT, ref string[] bubbleLocT)
        {
            if (!Origin(name, "Cylindrical", ref xo, ref yo, ref rz, ref bubbleSize))
            {
                return 1;
            }
            Lines(name, "R", ref numRLines, ref gridLineIDR, ref ordinateR, ref visibleR, ref bubbleLocR);
            Lines(name, "T", ref numTLines, ref gridLineIDT, ref ordinateT, ref visibleT, ref bubbleLocT);
            return 0;
        }

        private bool Origin(string name, string type, ref double xo, ref double yo, ref double rz, ref double bubbleSize)
        {
            var grid = model.Find(General, "Name", name);
            if (grid == null || grid["Type"] != type)
            {
                return false;
            }
            xo = cSapModel.Number(grid, "Ux");
            yo = cSapModel.Number(grid, "Uy");
            rz = cSapModel.Number(grid, "Rz");
            bubbleSize = cSapModel.Number(grid, "BubbleSize");
            return true;
        }

        private List<Dictionary<string, string>> Lines(string name, string lineType, ref int count, ref string[] ids, ref double[] ordinates, ref bool[] visible, ref string[] bubbleLoc)
        {
            var lines = model.Records("Grid Definitions - Grid Lines", "Name", name).Where(r => r["LineType"] == lineType).ToList();
            count = lines.Count;
            ids = cSapModel.Texts(lines, "ID");
            ordinates = cSapModel.Numbers(lines, "Ordinate");
            visible = lines.Select(r => r.GetValueOrDefault("Visible") == "Yes").ToArray();
            bubbleLoc = cSapModel.Texts(lines, "BubbleLoc");
            return lines;
        }
    }

    public class cStory(cSapModel model)
    {
        private const string Stories = "Story Definitions";

        /// <summary>
        /// The storeys as the model file lists them, from the top down; each elevation is the base
        /// elevation plus the heights of the storey and of those below it.
        /// </summary>
        public int GetStories_2(ref double baseElevation, ref int numberStories, ref string[] storyNames, ref double[] storyHeights, ref double[] storyElevations,
            ref bool[] isMasterStory, ref string[] similarToStory, ref bool[] spliceAbove, ref double[] spliceHeight, ref int[] color)
        {
            var stories = model.Records(Stories);
            if (stories.Count == 0)
            {
                return 1;
            }
            var tower = model.Records("Tower and Base Story Definitions").FirstOrDefault();
            baseElevation = tower == null ? 0 : cSapModel.Number(tower, "BSElev");
            numberStories = stories.Count;
            storyNames = cSapModel.Texts(stories, "Story");
            storyHeights = cSapModel.Numbers(stories, "Height");
            storyElevations = new double[numberStories];
            double elevation = baseElevation;
            for (int i = numberStories - 1; i >= 0; i--)
            {
                elevation += storyHeights[i];
                storyElevations[i] = elevation;
            }
            isMasterStory = stories.Select(s => s.GetValueOrDefault("IsMaster") == "Yes").ToArray();
            similarToStory = cSapModel.Texts(stories, "SimilarTo");
            spliceAbove = stories.Select(s => s.GetValueOrDefault("IsSpliced") == "Yes").ToArray();
            spliceHeight = cSapModel.Numbers(stories, "SpliceHeight");
            color = cSapModel.Numbers(stories, "Color").Select(c => (int)c).ToArray();
            return 0;
        }

        public int GetGUID(string name, ref string guid)
        {
            var story = model.Find(Stories, "Story", name);
            if (story == null)
            {
                return 1;
            }
            guid = story.GetValueOrDefault("GUID");
            return 0;
        }
    }

    public class cPropMaterial(cSapModel model)
    {
        private const string Mechanical = "Material Properties - Basic Mechanical Properties";

        public int GetWeightAndMass(string name, ref double w, ref double m)
        {
            var material = model.Find(Mechanical, "Material", name);
            if (material == null)
            {
                return 1;
            }
            w = cSapModel.Number(material, "UnitWeight");
            m = cSapModel.Number(material, "UnitMass");
            return 0;
        }

        public int GetMPIsotropic(string name, ref double e, ref double u, ref double a, ref double g)
        {
            var material = Properties(name, "Isotropic");
            if (material == null)
            {
                return 1;
            }
            e = cSapModel.Number(material, "E1");
            u = cSapModel.Number(material, "U12");
            a = cSapModel.Number(material, "A1");
            g = cSapModel.Number(material, "G12");
            return 0;
        }

        public int GetMPOrthotropic(string name, ref double[] e, ref double[] u, ref double[] a, ref double[] g)
        {
            var material = Properties(name, "Orthotropic");
            if (material == null)
            {
                return 1;
            }
            e = new[] { "E1", "E2", "E3" }.Select(f => cSapModel.Number(material, f)).ToArray();
            u = new[] { "U12", "U13", "U23" }.Select(f => cSapModel.Number(material, f)).ToArray();
            a = new[] { "A1", "A2", "A3" }.Select(f => cSapModel.Number(material, f)).ToArray();
            g = new[] { "G12", "G13", "G23" }.Select(f => cSapModel.Number(material, f)).ToArray();
            return 0;
        }

        private Dictionary<string, string> Properties(string name, string symmetryType)
        {
            var general = model.Find("Material Properties - General", "Material", name);
            return general?.GetValueOrDefault("SymType") == symmetryType ? model.Find(Mechanical, "Material", name) : null;
        }
    }

    public class cPropFrame(cSapModel model)
    {
        private Dictionary<string, string> Section(string name) => model.Find("Frame Section Property Definitions - Summary", "Name", name);

        public int GetSectProps(string name, ref double area, ref double as2, ref double as3, ref double torsion, ref double i22, ref double i33,
            ref double s22, ref double s33, ref double z22, ref double z33, ref double r22, ref double r33)
        {
            var section = Section(name);
            if (section == null)
            {
                return 1;
            }
            area = cSapModel.Number(section, "Area");
            as2 = cSapModel.Number(section, "As2");
            as3 = cSapModel.Number(section, "As3");
            torsion = cSapModel.Number(section, "J");
            i22 = cSapModel.Number(section, "I22");
            i33 = cSapModel.Number(section, "I33");
            s22 = cSapModel.Number(section, "S22Pos");
            s33 = cSapModel.Number(section, "S33Pos");
            z22 = cSapModel.Number(section, "Z22");
            z33 = cSapModel.Number(section, "Z33");
            r22 = cSapModel.Number(section, "R22");
            r33 = cSapModel.Number(section, "R33");
            return 0;
        }

        public int GetModifiers(string name, ref double[] value)
        {
            return cSapModel.Modifiers(Section(name), ref value);
        }
    }

    public class cPropAreaSpring(cSapModel model)
    {
        /// <summary>
        /// nonlinearOption, springOption, soilProfile, endLengthRatio, period and color are left as
        /// passed in this stub, whereas the API returns them with the spring's stiffnesses.
        /// </summary>
        public int GetAreaSpringProp(string name, ref double u1, ref double u2, ref double u3, ref int nonlinearOption, ref int springOption, ref string soilProfile,
            ref double endLengthRatio, ref double period, ref int color, ref string notes, ref string guid)
        {
            var spring = model.Find("Spring Property Definitions - Area Springs", "Name", name);
            if (spring == null)
            {
                return 1;
            }
            u1 = cSapModel.Number(spring, "U1");
            u2 = cSapModel.Number(spring, "U2");
            u3 = cSapModel.Number(spring, "U3");
            notes = spring.GetValueOrDefault("Notes");
            guid = spring.GetValueOrDefault("GUID");
            return 0;
        }
    }

    public class cLoadPatterns(cSapModel model)
    {
        public int GetLoadType(string name, ref eLoadPatternType myType)
        {
            var pattern = model.Find("Load Pattern Definitions", "Name", name);
            return pattern != null && cSapModel.Parse(pattern["Type"], ref myType) ? 0 : 1;
        }
    }

    public class cLoadCases(cSapModel model)
    {
        /// <summary>
        /// subType, designTypeOption and auto are left as passed here, unlike the API, which
        /// returns them together with the case type.
        /// </summary>
        public int GetTypeOAPI_1(string name, ref eLoadCaseType caseType, ref int subType, ref eLoadPatternType designType, ref int designTypeOption, ref int auto)
        {
            var loadCase = model.Find("Load Case Definitions - Summary", "Name", name);
            if (loadCase == null)
            {
                return 1;
            }
            cSapModel.Parse(loadCase["Type"], ref caseType);
            cSapModel.Parse(loadCase.GetValueOrDefault("DesignType"), ref designType);
            return 0;
        }
    }

    public class cCombo(cSapModel model)
    {
        private static readonly string[] ComboTypes = { "Linear Additive", "Envelope", "Absolute Additive", "SRSS", "Range Additive" };
        private const string Combinations = "Load Combination Definitions";

        public int GetNameList(ref int numberNames, ref string[] myName)
        {
            myName = cSapModel.Texts(model.Records(Combinations), "Name").Distinct().ToArray();
            numberNames = myName.Length;
            return 0;
        }

        public int GetCaseList(string name, ref int numberItems, ref eCNameType[] cNameType, ref string[] cName, ref double[] sf)
        {
            var items = model.Records(Combinations, "Name", name);
            if (items.Count == 0)
            {
                return 1;
            }
            numberItems = items.Count;
            cName = cSapModel.Texts(items, "CaseName");
            cNameType = cName.Select(c => model.Find(Combinations, "Name", c) != null ? eCNameType.LoadCombo : eCNameType.LoadCase).ToArray();
            sf = cSapModel.Numbers(items, "ScaleFactor");
            return 0;
        }

        public int GetTypeCombo(string name, ref int comboType)
        {
            int type = Array.IndexOf(ComboTypes, model.Find(Combinations, "Name", name)?.GetValueOrDefault("Type"));
            if (type < 0)
            {
                return 1;
            }
            comboType = type;
            return 0;
        }
    }

    public class cDesignConcrete(cSapModel model)
    {
        /// <summary>
        /// Nothing is designed: the design tables the model file holds stand for the design's output, which needs the analysis.
        /// </summary>
        public int StartDesign()
        {
            return model.Analyzed ? 0 : 1;
        }

        public int GetCode(ref string codeName)
        {
            var preferences = model.Records("Concrete Frame Design Preferences").FirstOrDefault();
            if (preferences == null)
            {
                return 1;
            }
            codeName = preferences["Code"];
            return 0;
        }
    }

    public class cDetailing
    {
        /// <summary>
        /// Nothing is detailed and 0 is always returned, whereas the API's StartDetailing runs
        /// detailing on the model.
        /// </summary>
        public int StartDetailing(bool overwriteExisting)
        {
            return 0;
        }
    }
}
