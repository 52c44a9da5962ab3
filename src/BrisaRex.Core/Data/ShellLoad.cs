/*
 * Carries one load on a shell member as plain properties with no behaviour.
 */
namespace BrisaRex.CSI
{
    public class ShellLoad
    {
        public string Name{ get; set; }
        public string ID{ get; set; }
        public string Member{ get; set; }
        public string LoadType{ get; set; }
        public string LoadGroup{ get; set; }
        public string LoadCase{ get; set; }
        /// <summary>
        /// IfUniform and IfLocalized are separate booleans that both start false; nothing stops
        /// both being true or ties them to the value fields.
        /// </summary>
        public bool IfUniform{ get; set; }
        public bool IfLocalized{ get; set; }
        public string CoordinateSystem{ get; set; }
        public float LoadValue{ get; set; }
        public float LoadValueTop{ get; set; }
        public float LoadValueBottom{ get; set; }
        public string Node{ get; set; }
        public float OffsetX{ get; set; }
        public float OffsetY{ get; set; }
        /// <summary>
        /// This is a single float, not a collection of points.
        /// </summary>
        public float PolygonLoadPoints{ get; set; }
        public float PolygonLoadValue{ get; set; }
        public float PolygonLoadVector { get; set; }
        public string LoadVector { get; set; }


    }
}
