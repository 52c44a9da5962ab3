/*
 * Holds the flags and name lists that choose what gets exported. Every flag starts true, so a new
 * instance asks for everything.
 */
using System.Collections.Generic;

namespace BrisaRex.CSI
{
    public class ExportOptions
    {
        /// <summary>
        /// Read-only and derived: it is false only when both ExportBeams and ExportColumns are
        /// false.
        /// </summary>
        public bool Frames => ExportBeams || ExportColumns;
        public bool ExportBeams { get; set; } = true;
        public bool ExportColumns { get; set; } = true;

        /// <summary>
        /// Also derived: it is false only when both slabs and walls are switched off.
        /// </summary>
        public bool Area => ExportSlabs || ExportWalls;
        public bool ExportSlabs { get; set; } = true;
        public bool ExportWalls { get; set; } = true;

        public bool ExportFrameResultBeams { get; set; } = true;
        public bool ExportFrameResultColumns { get; set; } = true;

        public bool ExportDesignBeams { get; set; } = true;
        public bool ExportDesignColumns { get; set; } = true;
        public bool ExportDesignWalls { get; set; } = true;

        /// <summary>
        /// Each list starts empty rather than null, so callers can add to it or loop over it at
        /// once.
        /// </summary>
        public List<string> SelectedFrameResultLoadCases { get; set; } = new();
        public List<string> SelectedFrameResultLoadCombinations { get; set; } = new();
        public List<string> SelectedDesignLoadCombinations { get; set; } = new();
        public bool JointResults { get; set; } = true;
    }
}
