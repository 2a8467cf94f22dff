// Stand-in for Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi (the maker's e-PMSI client library is not available):
// the two enumerations the program names. No member is 0, so default(ChampPMSI) stays "no care field".
namespace Quatevia.ePMSI.ePmsiInfo
{
    public static class EnumParamEpmsi
    {
        public enum ChampPMSI { MCO = 1, SSR, HAD, PSY, AMC, ACE }

        public enum StatutEtab { General = 1, EnumPrive, EnumSSR }
    }
}
