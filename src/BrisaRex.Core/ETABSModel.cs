#pragma warning disable 8618

using System;
using System.Collections.Generic;

namespace BrisaRex.CSI
{
    /// <summary>
    /// Root object that WriteOutput serializes. Newtonsoft.Json uses the property names as JSON
    /// keys by default, so renaming a property changes the keys in the output file.
    /// </summary>
    public class ETABSModel
    {
        public List<Storey> Stories { get; set; }
        public List<Material> Materials { get; set; }
        public List<CrossSection> CrossSections { get; set; }
        public List<Node> Nodes { get; set; }
        public List<NodeSupport> PointSupports { get; set; }
        public List<ShellSupport> AreaSupports { get; set; }
        public List<FrameMember> Frames { get; set; }
        public List<FrameModifier> FrameModifiers { get; set; }
        public List<FrameOffset> FrameOffsets { get; set; }
        public List<WallSection> Walls { get; set; }
        /// <summary>
        /// Slabs and Shells share the ShellSection type, so an item's list is the only thing that
        /// separates a slab from a shell.
        /// </summary>
        public List<ShellSection> Slabs { get; set; }
        public List<ShellSection> Shells { get; set; }
        /// <summary>
        /// FrameResults, ColumnResults and BeamResults all hold FrameResult, so the list an entry
        /// sits in is what separates column, beam and general frame results.
        /// </summary>
        public List<FrameResult> FrameResults { get; set; }
        public List<FrameResult> ColumnResults { get; set; }
        public List<FrameResult> BeamResults { get; set; }
        public List<ShellResult> ShellResults { get; set; }
        public List<NodalReaction> Reactions { get; set; }
        public List<ShellLoad> ShellLoads { get; set; }
        public List<FrameLoad> FrameLoads { get; set; }
        public List<NodalLoad> NodalLoads { get; set; }
        public List<LoadPattern> LoadPatterns { get; set; }
        public List<LoadCaseModel> LoadCases { get; set; }
        public List<LoadCombination> LoadCombinations { get; set; }
        public List<GridSystem> GridSystems { get; set; }
        public List<BeamReinforcement> BeamReinforcements { get; set; }
        public List<ColumnReinforcement> ColumnReinforcements { get; set; }
        public List<WallReinforcement> WallReinforcements { get; set; }
        public List<StoryStiffness> AllStoryStiffness { get; set; }
        public List<CenterMassRigidity> CenterOfMassRigidity { get; set; }

        /// <summary>
        /// Assigns an empty list to each of the 29 list properties. Export steps can then call Add
        /// without null checks, and a model whose steps all failed still serializes with empty
        /// arrays rather than nulls.
        /// </summary>
        public ETABSModel()
        {
            Stories = new List<Storey>();
            Materials = new List<Material>();
            CrossSections = new List<CrossSection>();
            Nodes = new List<Node>();
            PointSupports = new List<NodeSupport>();
            Frames = new List<FrameMember>();
            FrameModifiers = new List<FrameModifier>();
            FrameOffsets = new List<FrameOffset>();
            Slabs = new List<ShellSection>();
            Walls = new List<WallSection>();
            Shells = new List<ShellSection>();
            FrameResults = new List<FrameResult>();
            BeamResults = new List<FrameResult>();
            ColumnResults = new List<FrameResult>();
            ShellResults = new List<ShellResult>();
            Reactions = new List<NodalReaction>();
            ShellLoads = new List<ShellLoad>();
            FrameLoads = new List<FrameLoad>();
            NodalLoads = new List<NodalLoad>();
            LoadPatterns = new List<LoadPattern>();
            LoadCases = new List<LoadCaseModel>();
            LoadCombinations = new List<LoadCombination>();
            AreaSupports = new List<ShellSupport>();
            GridSystems = new List<GridSystem>();
            ColumnReinforcements = new List<ColumnReinforcement>();
            BeamReinforcements = new List<BeamReinforcement>();
            WallReinforcements = new List<WallReinforcement>();
            AllStoryStiffness = new List<StoryStiffness>();
            CenterOfMassRigidity = new List<CenterMassRigidity>();
        }
    }

    /// <summary>
    /// Ordinate is a single coordinate, so whether a line runs in X or Y is given only by which
    /// GridSystem list, XGridLines or YGridLines, holds it.
    /// </summary>
    public class GridLine
    {
        public string? Name { get; set; }
        public double Ordinate { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// These nullable lists have no initializer, so each stays null until an exporter assigns it.
    /// Newtonsoft.Json then writes it as null by default.
    /// </summary>
    public class GeneralGridSystem
    {
        public List<string>? GridLineIDGen { get; set; }
        public List<double>? GenOrdinateX1 { get; set; }
        public List<double>? GenOrdinateX2 { get; set; }
        public List<double>? GenOrdinateY1 { get; set; }
        public List<double>? GenOrdinateY2 { get; set; }
        public List<string>? BubleLocGen { get; set; }
        public List<bool>? Visible { get; set; }

    }

    /// <summary>
    /// XGridLines, YGridLines and GeneralGrid are all nullable and start null, so a reader has to
    /// check which of them an exporter filled; GridType is a free string.
    /// </summary>
    public class GridSystem
    {
        public string? Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float RZ { get; set; }
        public float BubbleSize { get; set; }
        public List<GridLine>? XGridLines { get; set; }
        public List<GridLine>? YGridLines { get; set; }
        public string? GridType { get; set; }
        public GeneralGridSystem? GeneralGrid { get; set; }
    }

    public class Storey
    {
        public string? Name { get; set; }
        public float StoreyElevation { get; set; }
    }

    public class Material
    {
        public string? Name { get; set; }
        public string? Type { get; set; }
        public float Grade { get; set; }
        public float EModulus { get; set; }
        public float GModulus { get; set; }
        public float PoissonRatio { get; set; }
        public float ThermalCoefficient { get; set; }
        public float UnitWeight { get; set; }
    }

    /// <summary>
    /// Material is a free string, so it matches an entry in ETABSModel.Materials only by name.
    /// Numeric properties an exporter leaves unset serialize as 0.
    /// </summary>
    public class CrossSection
    {
        public string? Name { get; set; }
        public string? Type { get; set; }
        public string? Shape { get; set; }
        public string? Parameters { get; set; }
        public string? Material { get; set; }
        public string? IFCGUID { get; set; }
        public float Area { get; set; }
        public float Ix { get; set; }
        public float Iy { get; set; }
        public float rx { get; set; }
        public float ry { get; set; }
        public float Ex { get; set; }
        public float Ey { get; set; }
        public float Zx { get; set; }
        public float Zy { get; set; }
        public float J { get; set; }
        public float D { get; set; }
        public float W { get; set; }
        public float Tf { get; set; }
        public float Tw { get; set; }
        public float T2b { get; set; }
        public float Tfb { get; set; }
        public float FilletRadius { get; set; }
        public float LipAngle { get; set; }
    }

    /// <summary>
    /// Storey holds a storey name as text rather than a Storey object, so any link to
    /// ETABSModel.Stories is by matching names.
    /// </summary>
    public class Node
    {
        public string? Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public string? Storey { get; set; }
    }

    /// <summary>
    /// Node names a joint as a string rather than holding a Node object; the six flags default to
    /// false.
    /// </summary>
    public class NodeSupport
    {
        public string? Name { get; set; }
        public string? Node { get; set; }
        public bool UX { get; set; }
        public bool UY { get; set; }
        public bool UZ { get; set; }
        public bool RX { get; set; }
        public bool RY { get; set; }
        public bool RZ { get; set; }
    }

    /// <summary>
    /// Area is a name string rather than a reference to a shell object; the stiffness values
    /// default to 0.
    /// </summary>
    public class ShellSupport
    {
        public string? Name { get; set; }
        public string? Area { get; set; }
        public float uxStiffness { get; set; }
        public float uyStiffness { get; set; }
        public float uzStiffness { get; set; }
        public string? ID { get; set; }
        public string? Description { get; set; }
    }
}
