// Stand-in for CSI's API (CSiAPIv1): the model's point, frame and area objects and their loads,
// each answered from the database tables of the model file that File.OpenFile loaded. Frames are
// straight lines between their two points and areas have straight edges: the model file holds no
// curves. A name the model does not hold gives a non-zero return and leaves the ref arguments as they were.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSiAPIv1
{
    public class cPointObj(cSapModel model)
    {
        private const string Points = "Point Object Connectivity";

        /// <summary>
        /// cSys is not used in this stub: the coordinates come back as the model file holds them,
        /// while the API reports them in the named coordinate system.
        /// </summary>
        public int GetAllPoints(ref int numberNames, ref string[] myName, ref double[] x, ref double[] y, ref double[] z, string cSys = "Global")
        {
            var points = model.Records(Points);
            numberNames = points.Count;
            myName = cSapModel.Texts(points, "UniqueName");
            x = cSapModel.Numbers(points, "X");
            y = cSapModel.Numbers(points, "Y");
            z = cSapModel.Numbers(points, "Z");
            return 0;
        }

        /// <summary>
        /// cSys is not used here either, unlike the API, which transforms the coordinates into that
        /// system.
        /// </summary>
        public int GetCoordCartesian(string name, ref double x, ref double y, ref double z, string cSys = "Global")
        {
            var point = model.Find(Points, "UniqueName", name);
            if (point == null)
            {
                return 1;
            }
            x = cSapModel.Number(point, "X");
            y = cSapModel.Number(point, "Y");
            z = cSapModel.Number(point, "Z");
            return 0;
        }
    }

    public class cFrameObj(cSapModel model)
    {
        private const string Frames = "Frame Assignments - Summary";

        private Dictionary<string, string> Frame(string name) => model.Find(Frames, "UniqueName", name);

        public int GetNameList(ref int numberNames, ref string[] myName)
        {
            myName = cSapModel.Texts(model.Records(Frames), "UniqueName");
            numberNames = myName.Length;
            return 0;
        }

        /// <summary>
        /// sAuto is left as passed in this stub, while the API returns the auto select list
        /// assigned to the frame.
        /// </summary>
        public int GetSection(string name, ref string propName, ref string sAuto)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            propName = frame["AnalysisSect"];
            return 0;
        }

        public int GetTypeOAPI(string name, ref string frameType)
        {
            if (Frame(name) == null)
            {
                return 1;
            }
            frameType = "Straight";
            return 0;
        }

        public int GetLabelFromName(string name, ref string label, ref string story)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            label = frame["Label"];
            story = frame["Story"];
            return 0;
        }

        public int GetCurved_2(string name, ref int numberPoints, ref double tension, ref int numberSegments, ref double[] gx, ref double[] gy, ref double[] gz)
        {
            if (Frame(name) == null)
            {
                return 1;
            }
            numberPoints = 0;
            gx = gy = gz = Array.Empty<double>();
            return 0;
        }

        public int GetGUID(string name, ref string guid)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            guid = frame.GetValueOrDefault("GUID");
            return 0;
        }

        public int GetDesignOrientation(string name, ref eFrameDesignOrientation designOrientation)
        {
            var frame = Frame(name);
            return frame != null && cSapModel.Parse(frame["Type"], ref designOrientation) ? 0 : 1;
        }

        public int GetModifiers(string name, ref double[] value)
        {
            return cSapModel.Modifiers(Frame(name), ref value);
        }

        /// <summary>
        /// mirror2, stiffTransform and cSys are left as passed in this stub, unlike the API, which
        /// returns them with the cardinal point and offsets.
        /// </summary>
        public int GetInsertionPoint(string name, ref int cardinalPoint, ref bool mirror2, ref bool stiffTransform, ref double[] offset1, ref double[] offset2, ref string cSys)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            cardinalPoint = (int)cSapModel.Number(frame, "CardinalPt");
            offset1 = new[] { "OffsetXI", "OffsetYI", "OffsetZI" }.Select(f => cSapModel.Number(frame, f)).ToArray();
            offset2 = new[] { "OffsetXJ", "OffsetYJ", "OffsetZJ" }.Select(f => cSapModel.Number(frame, f)).ToArray();
            return 0;
        }

        /// <summary>
        /// advanced is left as passed here, whereas the API reports whether advanced local axes are
        /// set.
        /// </summary>
        public int GetLocalAxes(string name, ref double ang, ref bool advanced)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            ang = cSapModel.Number(frame, "Angle");
            return 0;
        }

        public int GetPoints(string name, ref string point1, ref string point2)
        {
            var frame = Frame(name);
            if (frame == null)
            {
                return 1;
            }
            point1 = frame["UniquePtI"];
            point2 = frame["UniquePtJ"];
            return 0;
        }

        /// <summary>
        /// startValue and endValue are never set in this stub, while the API returns the partial
        /// fixity spring values for each released degree of freedom.
        /// </summary>
        public int GetReleases(string name, ref bool[] ii, ref bool[] jj, ref double[] startValue, ref double[] endValue)
        {
            var release = model.Find("Frame Assignments - Releases and Partial Fixity", "UniqueName", name);
            if (release == null)
            {
                return 1;
            }
            ii = new[] { "PI", "V2I", "V3I", "TI", "M2I", "M3I" }.Select(f => release.GetValueOrDefault(f) == "Yes").ToArray();
            jj = new[] { "PJ", "V2J", "V3J", "TJ", "M2J", "M3J" }.Select(f => release.GetValueOrDefault(f) == "Yes").ToArray();
            return 0;
        }

        /// <summary>
        /// itemType is not used: only loads on the one named frame are returned, whereas the API
        /// with Group or SelectedObjects gathers loads from several objects.
        /// </summary>
        public int GetLoadDistributed(string name, ref int numberItems, ref string[] frameName, ref string[] loadPat, ref int[] myType, ref string[] cSys, ref int[] dir,
            ref double[] rd1, ref double[] rd2, ref double[] dist1, ref double[] dist2, ref double[] val1, ref double[] val2, eItemType itemType)
        {
            var loads = Loads("Frame Loads Assignments - Distributed", name, ref numberItems, ref frameName, ref loadPat, ref myType, ref cSys, ref dir);
            rd1 = cSapModel.Numbers(loads, "RelDistA");
            rd2 = cSapModel.Numbers(loads, "RelDistB");
            dist1 = cSapModel.Numbers(loads, "AbsDistA");
            dist2 = cSapModel.Numbers(loads, "AbsDistB");
            val1 = loads.Select(r => cSapModel.Number(r, r["LoadType"] == "Force" ? "FOverLA" : "MOverLA")).ToArray();
            val2 = loads.Select(r => cSapModel.Number(r, r["LoadType"] == "Force" ? "FOverLB" : "MOverLB")).ToArray();
            return 0;
        }

        /// <summary>
        /// itemType is not used here either, unlike the API, which can return the point loads of a
        /// group or of the selection.
        /// </summary>
        public int GetLoadPoint(string name, ref int numberItems, ref string[] frameName, ref string[] loadPat, ref int[] myType, ref string[] cSys, ref int[] dir,
            ref double[] relDist, ref double[] dist, ref double[] val, eItemType itemType)
        {
            var loads = Loads("Frame Loads Assignments - Point", name, ref numberItems, ref frameName, ref loadPat, ref myType, ref cSys, ref dir);
            relDist = cSapModel.Numbers(loads, "RelDist");
            dist = cSapModel.Numbers(loads, "AbsDist");
            val = loads.Select(r => cSapModel.Number(r, r["LoadType"])).ToArray();
            return 0;
        }

        private List<Dictionary<string, string>> Loads(string table, string name, ref int numberItems, ref string[] frameName, ref string[] loadPat, ref int[] myType, ref string[] cSys, ref int[] dir)
        {
            var loads = model.Records(table, "UniqueName", name);
            numberItems = loads.Count;
            frameName = cSapModel.Texts(loads, "UniqueName");
            loadPat = cSapModel.Texts(loads, "LoadPattern");
            myType = loads.Select(r => r["LoadType"] == "Force" ? 1 : 2).ToArray();
            cSys = loads.Select(r => r["Dir"].StartsWith("Local") ? "Local" : "Global").ToArray();
            dir = loads.Select(r => Array.IndexOf(cSapModel.Directions, r["Dir"])).ToArray();
            return loads;
        }
    }

    public class cAreaObj(cSapModel model)
    {
        private const string Areas = "Area Assignments - Summary";

        private Dictionary<string, string> Area(string name) => model.Find(Areas, "UniqueName", name);

        private static string[] Points(Dictionary<string, string> area)
        {
            return Enumerable.Range(1, area.Count).Select(k => area.GetValueOrDefault("UniquePt" + k)).TakeWhile(p => !string.IsNullOrEmpty(p)).ToArray();
        }

        public int GetNameList(ref int numberNames, ref string[] myName)
        {
            myName = cSapModel.Texts(model.Records(Areas), "UniqueName");
            numberNames = myName.Length;
            return 0;
        }

        public int GetLabelNameList(ref int numberNames, ref string[] myName, ref string[] myLabel, ref string[] myStory)
        {
            var areas = model.Records(Areas);
            numberNames = areas.Count;
            myName = cSapModel.Texts(areas, "UniqueName");
            myLabel = cSapModel.Texts(areas, "Label");
            myStory = cSapModel.Texts(areas, "Story");
            return 0;
        }

        public int GetSpringAssignment(string name, ref string springProp)
        {
            var spring = Area(name)?.GetValueOrDefault("SpringProp");
            if (string.IsNullOrEmpty(spring) || spring == "None")
            {
                return 1;
            }
            springProp = spring;
            return 0;
        }

        /// <summary>
        /// advanced is left as passed in this stub, whereas the API reports whether the area has
        /// advanced local axes.
        /// </summary>
        public int GetLocalAxes(string name, ref double ang, ref bool advanced)
        {
            var area = Area(name);
            if (area == null)
            {
                return 1;
            }
            ang = cSapModel.Number(area, "Angle");
            return 0;
        }

        public int GetPoints(string name, ref int numberPoints, ref string[] point)
        {
            var area = Area(name);
            if (area == null)
            {
                return 1;
            }
            point = Points(area);
            numberPoints = point.Length;
            return 0;
        }

        /// <summary>
        /// One offset for each point of the area, from the fields Offset1, Offset2, ... of its insertion point row.
        /// </summary>
        public int GetOffsets3(string name, ref int offsetType, ref double[] offset)
        {
            // offsetType is left as passed here, while the API returns it along with the offsets.
            var area = Area(name);
            var insertion = model.Find("Area Assignments - Insertion Point", "UniqueName", name);
            if (area == null || insertion == null)
            {
                return 1;
            }
            offset = Enumerable.Range(1, Points(area).Length).Select(k => cSapModel.Number(insertion, "Offset" + k)).ToArray();
            return 0;
        }

        public int GetCurvedEdges(string name, ref int numberEdges, ref int[] curveType, ref double[] tension, ref int[] numPoints, ref double[] gx, ref double[] gy, ref double[] gz)
        {
            var area = Area(name);
            if (area == null)
            {
                return 1;
            }
            numberEdges = Points(area).Length;
            curveType = new int[numberEdges];
            tension = new double[numberEdges];
            numPoints = new int[numberEdges];
            gx = gy = gz = Array.Empty<double>();
            return 0;
        }

        /// <summary>
        /// itemType is not used: only the named area's loads come back, unlike the API, which can
        /// collect them over a group or the selection.
        /// </summary>
        public int GetLoadUniform(string name, ref int numberItems, ref string[] areaName, ref string[] loadPat, ref string[] cSys, ref int[] dir, ref double[] value, eItemType itemType)
        {
            var loads = model.Records("Area Load Assignments - Uniform", "UniqueName", name);
            numberItems = loads.Count;
            areaName = cSapModel.Texts(loads, "UniqueName");
            loadPat = cSapModel.Texts(loads, "LoadPattern");
            cSys = loads.Select(r => r["Dir"].StartsWith("Local") ? "Local" : "Global").ToArray();
            dir = loads.Select(r => Array.IndexOf(cSapModel.Directions, r["Dir"])).ToArray();
            value = cSapModel.Numbers(loads, "Load");
            return 0;
        }

        public int GetPier(string name, ref string pierName)
        {
            var area = Area(name);
            if (area == null)
            {
                return 1;
            }
            pierName = area["Pier"];
            return 0;
        }

        public int GetSpandrel(string name, ref string spandrelName)
        {
            var area = Area(name);
            if (area == null)
            {
                return 1;
            }
            spandrelName = area.GetValueOrDefault("Spandrel");
            return 0;
        }
    }
}
