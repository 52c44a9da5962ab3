using BrisaRex.ETABS;

namespace BrisaRex.SAP2000
{
    /// <summary>
    /// SAP2000 is driven through the same CSI API as ETABS; only the exchange file differs (.s2json).
    /// </summary>
    public class SAP2000Handler : ETABSHandler
    {
        public SAP2000Handler(string sap2000Path) : base(sap2000Path)
        {
            // Any name other than "ETABS" makes WriteOutput use the .s2json extension.
            AppName = "SAP2000";
        }
    }
}
