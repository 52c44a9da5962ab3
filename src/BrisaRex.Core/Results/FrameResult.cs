/*
 * Groups result values for one named frame under a load case.
 */
using System.Collections.Generic;

namespace BrisaRex.CSI
{
    public class FrameResult
    {
        public string Name { get; set; }
        public string LoadCase { get; set; }
        /// <summary>
        /// Not initialised, so it is null until assigned.
        /// </summary>
        public List<FrameResultValues> Values { get; set; }
    }
}
