/*
 * Describes one shell element by its node names, thickness, plane, material and Z offset.
 * WallSection adds a pier label.
 */
using System;

namespace BrisaRex.CSI
{
    public class ShellSection
    {
        public string Name { get; set; }
        public string Storey { get; set; }

        /// <summary>
        /// Nodes and Transformations are arrays that stay null until assigned.
        /// </summary>
        public string[] Nodes { get; set; }
        public float Thickness { get; set; }

        public string Type { get; set; }
        public string SystemPlane { get; set; }
        public string Material { get; set; }
        public float ZOffset { get; set; }
        public double[] Transformations { get; set; }
    }

    public class WallSection : ShellSection 
    {
        public string Pier { get; set; }
    }

}
