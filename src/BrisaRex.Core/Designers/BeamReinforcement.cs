/*
 * Holds reinforcement results for beams, columns and walls. Each member class has a name and a
 * dictionary keyed by a double that maps to that member's element values. Each constructor creates
 * an empty dictionary, so callers can add entries without a null check. Column and wall members
 * also carry member-level values such as cover.
 */
using System.Collections.Generic;

namespace BrisaRex.CSI
{
    public class BeamReinforcement
    {
        public string Name { get; set; }
        /// <summary>
        /// Each key appears only once. Calling Add again with the same key throws, while the
        /// indexer overwrites the existing entry.
        /// </summary>
        public Dictionary<double,BeamElementReinforcement> Reinforcements { get; set; }

        public BeamReinforcement()
        {
            Reinforcements = new Dictionary<double,BeamElementReinforcement>();
        }
    }

    public class BeamElementReinforcement 
    {
        /// <summary>
        /// The Ast and Asb fields form two parallel triples, and nothing here computes one value
        /// from another.
        /// </summary>
        public double Ast { get; set; }
        public double AstMin { get; set; }
        public double AstTotal { get; set; }
        public double Asb { get; set; }
        public double AsbMin { get; set; }
        public double AsbTotal { get; set; }
        public double V { get; set; }
    }

    public class ColumnReinforcement
    {
        public string Name { get; set; }
        public string Member { get; set; }
        public double Cover { get; set; }
        public double Location { get; set; }
        public double AreaRequired { get; set; }
        /// <summary>
        /// The keys are compared as exact doubles: 0.1 + 0.2 is not equal to 0.3, so a computed
        /// position can miss an existing key.
        /// </summary>
        public Dictionary<double, ColumnElementReinforcement> Reinforcements { get; set; }

        public ColumnReinforcement()
        {
            Reinforcements = new Dictionary<double, ColumnElementReinforcement>();
        }
    }

    public class ColumnElementReinforcement
    {
        public double As { get; set; }
        public double AsMin { get; set; }
        public double AsMid { get; set; }
        public double AsCorner { get; set; }
        public double Vmaj { get; set; }
        public double Vmin { get; set; }
        public double V { get; set; }
    }

    public class WallReinforcement
    {
        public string Name { get; set; }
        public string Member { get; set; }
        public double Cover { get; set; }
        public double Vertical { get; set; }
        public double Horizontal { get; set; }
        public double Stirrup { get; set; }
        /// <summary>
        /// This uses the same double-keyed scheme as beams and columns, and the constructor creates
        /// the dictionary empty.
        /// </summary>
        public Dictionary<double, WallElementReinforcement> Reinforcements { get; set; }

        public WallReinforcement()
        {
            Reinforcements = new Dictionary<double, WallElementReinforcement>();
        }
    }

    public class WallElementReinforcement
    {
        public double As { get; set; }
        public double Av { get; set; }
    }
}
