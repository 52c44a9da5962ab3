/*
 * Carries one load applied at a node, with its offsets, case, group and vector.
 */
namespace BrisaRex.CSI
{
    public class NodalLoad
    {
        public string Node{ get; set; }
        public float OffsetX{ get; set; }
        public float OffsetY{ get; set; }
        public string LoadGroup{ get; set; }
        public string LoadCase{ get; set; }
        public string CoordinateSystem{ get; set; }
        /// <summary>
        /// Nullable, so it stays null until set, while OffsetX, OffsetY and LoadValue default to 0.
        /// </summary>
        public float? Distance{ get; set; }
        public string LoadType{ get; set; }
        public float LoadValue { get; set; }
        public string Name { get; set; }
        public string LoadVector { get; set; }
        public string Member { get; set; }
        public string ID { get; set; }

    }
}
