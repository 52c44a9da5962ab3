/*
 * Three plain records for load patterns, load cases and load combinations.
 */
namespace BrisaRex.CSI
{
    public class LoadPattern
    {
        public string Name { get; set; }
        /// <summary>
        /// Only this factor is numeric; the case multiplier and the combination factor below are
        /// strings.
        /// </summary>
        public float Factor { get; set; }
    }
    public class LoadCaseModel
    {
        public string Name { get; set; }
        public string ActionType { get; set; }
        public string AnalysisType { get; set; }
        public string LoadType { get; set; }
        public string LoadGroupName { get; set; }
        public string Multiplier { get; set; }
    }
    /// <summary>
    /// One instance holds a single load case and factor, so a combination of several cases needs
    /// several instances that share a Name.
    /// </summary>
    public class LoadCombination
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string CombinationType { get; set; }
        public string LoadCase { get; set; }
        public string LoadFactor { get; set; }
        public string Description { get; set; }
    }
}
