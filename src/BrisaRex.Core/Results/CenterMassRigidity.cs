/*
 * Holds one storey and diaphragm row of mass values and their positions as floats.
 */
namespace BrisaRex.CSI
{
    public class CenterMassRigidity
    {
        public string Storey { get; set; }
        public string Diaphragm { get; set; }
        public float MassX { get; set; }
        public float MassY { get; set; }
        public float XCM { get; set; }
        public float YCM { get; set; }
        /// <summary>
        /// The cumulative values are stored as given; nothing in this class sums them across
        /// storeys.
        /// </summary>
        public float CumMassX { get; set; }
        public float CumMassY { get; set; }
        public float XCCM { get; set; }
        public float YCCM { get; set; }
        public float XCR { get; set; }
        public float YCR { get; set; }
    }
}
