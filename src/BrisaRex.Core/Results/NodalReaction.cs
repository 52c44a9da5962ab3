/*
 * Holds one point's reaction under a load combination.
 */
namespace BrisaRex.CSI
{
    public class NodalReaction
    {

        public string Name { get; set; }
        public string ID { get; set; }
        public string Point { get; set; }
        public string LoadCombination { get; set; }
        /// <summary>
        /// All six reaction components are strings, so sorting or summing them requires parsing
        /// first.
        /// </summary>
        public string ReactionX { get; set; }
        public string ReactionY { get; set; }
        public string ReactionZ { get; set; }
        public string ReactionXX { get; set; }
        public string ReactionYY { get; set; }
        public string ReactionZZ { get; set; }
        public string AnalysisType { get; set; }

    }
}
