/*
 * Carries one load on a frame member as plain properties with no behaviour.
 */
namespace BrisaRex.CSI
{
    public class FrameLoad
    {
        public string Member{ get; set; }
        public string Name{ get; set; }
        public string ID{ get; set; }
        public string LoadGroup{ get; set; }
        public string LoadCase{ get; set; }
        public string CoordinateSystem{ get; set; }
        public string LoadVector{ get; set; }
        /// <summary>
        /// Kept as a string, unlike the float LoadValueGeneral below; nothing in the class keeps
        /// the two in step.
        /// </summary>
        public string LoadValue{ get; set; }
        public string Distance{ get; set; }
        public string LoadType{ get; set; }
        public string SurfaceMember{ get; set; }
        public string Storey{ get; set; }
        public float LoadVectorGeneral { get; set; }
        public float LoadValueGeneral { get; set; }
        public string Node { get; set; }
        /// <summary>
        /// The four offsets are strings as well, and no parsing happens here.
        /// </summary>
        public string OffsetStartX { get; set; }
        public string OffsetStartY { get; set; }
        public string OffsetEndX { get; set; }
        public string OffsetEndY { get; set; }



    }
}
