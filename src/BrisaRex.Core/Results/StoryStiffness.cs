/*
 * Holds one storey's row for an output case and step, with shear, drift and stiffness in X and Y.
 */
namespace BrisaRex.CSI
{
    public class StoryStiffness
    {
        public string Storey { get; set; }
        public string OutputCase { get; set; }
        public string CaseType { get; set; }
        public string StepType { get; set; }
        public int StepNumber { get; set; }
        public float ShearX { get; set; }
        public float DriftX { get; set; }
        /// <summary>
        /// Stored as given; the class does not derive StiffX from ShearX and DriftX.
        /// </summary>
        public float StiffX { get; set; }
        public float ShearY { get; set; }
        public float DriftY { get; set; }
        public float StiffY { get; set; }

    }
}
