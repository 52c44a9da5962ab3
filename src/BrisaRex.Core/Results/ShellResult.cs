/*
 * Holds one shell or pier result row for a load combination. Axial and torsion values are given at
 * top and bottom. Shear and moment each have major and minor sets, and each set has max, min,
 * start, middle and end floats.
 */
namespace BrisaRex.CSI
{
    public class ShellResult
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string Member { get; set; }
        /// <summary>
        /// PierLabel and Member are independent strings; nothing here links them to a WallSection's
        /// Pier.
        /// </summary>
        public string PierLabel { get; set; }
        public string LoadCombination { get; set; }
        public float AxialTop { get; set; }
        public float AxialBottom { get; set; }
        public float TorsionTop { get; set; }
        public float TorsionBottom { get; set; }
        public float ShearMajorMax { get; set; }
        public float ShearMajorMin { get; set; }
        public float ShearMajorStart { get; set; }
        public float ShearMajorMiddle { get; set; }
        public float ShearMajorEnd { get; set; }
        public float ShearMinorMax { get; set; }
        public float ShearMinorMin { get; set; }
        public float ShearMinorStart { get; set; }
        public float ShearMinorMiddle { get; set; }
        public float ShearMinorEnd { get; set; }
        public float MomentMajorMax { get; set; }
        public float MomentMajorMin { get; set; }
        public float MomentMajorStart { get; set; }
        public float MomentMajorMiddle { get; set; }
        public float MomentMajorEnd { get; set; }
        public float MomentMinorMax { get; set; }
        public float MomentMinorMin { get; set; }
        public float MomentMinorStart { get; set; }
        public float MomentMinorMiddle { get; set; }
        public float MomentMinorEnd { get; set; }
        /// <summary>
        /// ShearX has only max and min, and lacks the start, middle and end fields that the other
        /// shear sets have.
        /// </summary>
        public float ShearXMax { get; set; }
        public float ShearXMin { get; set; }



    }
}
