// Stand-in for Quatevia.ePMSI.ePmsiInfo.ParamInfoPMSI (the maker's e-PMSI client library is not available):
// what GetInfoPMSI asks the e-PMSI information for.
namespace Quatevia.ePMSI.ePmsiInfo
{
    public class ParamInfoPMSI
    {
        public int Annee { get; set; }
        public string Finess { get; set; }
        public int Periode { get; set; }
        public EnumParamEpmsi.ChampPMSI ChampDuPMSI { get; set; }
        public EnumParamEpmsi.StatutEtab StatutEtablissement { get; set; }
    }
}
