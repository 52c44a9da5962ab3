/*
 * Holds a name and two points of float coordinates, X1–Z1 and X2–Z2.
 */
namespace BrisaRex.CSI
{
    public class FrameOffset
    {
        public string Name { get; set; }
        public float X1 { get; set; }
        public float Y1 { get; set; }
        public float Z1 { get; set; }
        public float X2 { get; set; }
        public float Y2 { get; set; }
        public float Z2 { get; set; }
    }
}
