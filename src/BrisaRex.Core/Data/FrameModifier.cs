/*
 * Holds a name and eight float values for one frame, as a plain data holder with no behaviour.
 */
namespace BrisaRex.CSI
{
    public class FrameModifier
    {
        public string Name { get; set; }
        public float Area { get; set; }
        public float Asy { get; set; }
        public float Asz { get; set; }
        public float Torsion { get; set; }
        public float Iyy { get; set; }
        public float Izz { get; set; }
        public float Mass { get; set; }
        public float Weight { get; set; }
    }
}
