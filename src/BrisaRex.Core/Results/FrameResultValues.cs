/*
 * Holds one station's force and moment values, all as strings, so they must be parsed before use
 * as numbers.
 */
namespace BrisaRex.CSI
{
    public class FrameResultValues
    {
        public string Station { get; set; }
        public string P { get; set; }
        public string V2 { get; set; }
        public string V3 { get; set; }
        public string T { get; set; }
        public string M2 { get; set; }
        public string M3 { get; set; }

        /// <summary>
        /// Each row also has its own LoadCase, separate from the one in FrameResult.
        /// </summary>
        public string LoadCase { get; set; }
    }
}
