/*
 * Forty-two file-type constants numbered from zero; NONE is zero and the default, DXPPOCHESNUTRI
 * is forty-one.
 */
namespace Gallanex
{
    public enum TypeFichier
    {
        NONE,
        RSS,
        RPSS,
        RHS,
        RPS,
        RAA,
        UM,
        ANOHOSP,
        VIDCHAINAGE,
        HOSPPMSI,
        HOSPFACT,
        MED,
        MEDAPAC,
        MCHL,
        DMI,
        PO,
        PIE,
        DIP,
        IVG,
        MAISONNAISS,
        MEDACAN,
        MEDSPE,
        FCTRANSP,
        ISOCONT,
        TPSPARTIEL,
        RSFACE,
        LACTARIUM,
        PPCO,
        SMUR,
        USMP,
        RIHNPROD,
        RIHNDEMAND,
        PCR_TAG,
        VACCIN,
        MONKEYPOX,
        RSF,
        /// <summary>
        /// These six DXP members match Datexp's five by name plus POCHESNUTRI, but their values
        /// start at thirty-six, not zero.
        /// </summary>
        DXPCARTCELLSPATIENT,
        DXPCARTCELLSSUIVI,
        DXPMEDCANCER,
        DXPIMMUNO,
        DXPDMINTRAGHS,
        DXPPOCHESNUTRI
    }
}
