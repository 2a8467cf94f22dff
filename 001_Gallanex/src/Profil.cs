using System.Collections.Generic;
using Quatevia.ePMSI.ePmsiInfo;

namespace Gallanex
{
    /// <summary>
    /// A facility profile the user may act for: its active FINESS, name, statuses and care fields.
    /// </summary>
    public class Profil
    {
        public string RaisonSociale { get; set; }
        public string Finess { get; set; }
        public List<Statuts> LstStatuts { get; } = new List<Statuts>();
        public List<EnumParamEpmsi.ChampPMSI> LstChamps { get; } = new List<EnumParamEpmsi.ChampPMSI>();
    }

    /// <summary>
    /// The profiles of the signed-in user, filled by ConnexionSrv.GetProfils.
    /// </summary>
    public static class Profils
    {
        public static List<Profil> LstProfils { get; set; } = new List<Profil>();
    }
}
