/*
 * Describes one frame element: its two end nodes, cross section, storey, type and local axes.
 */
using Newtonsoft.Json;
using System;

namespace BrisaRex.CSI
{
    public class FrameMember
    {
        public string Name { get; set; }
        /// <summary>
        /// Newtonsoft.Json skips Segments, Nodes and Length when it serializes or deserializes, so
        /// these three exist only in memory.
        /// </summary>
        [JsonIgnoreAttribute]
        public string Segments { get; set; }

        public string Storey { get; set; }
        [JsonIgnoreAttribute]
        public string Nodes { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        [JsonIgnoreAttribute]
        public float Length { get; set; }

        public string CardinalPoint { get; set; }
        public string CrossSection { get; set; }
        public string Type { get; set; }
        public string LocalAxisX { get; set; }
        public string LocalAxisY { get; set; }
        public string LocalAxisZ { get; set; }


    }
}
