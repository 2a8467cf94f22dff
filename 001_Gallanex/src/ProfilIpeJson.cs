using System.Collections.Generic;

namespace Gallanex
{
    /// <summary>
    /// One profile as the service's profile list gives it (JSON).
    /// </summary>
    public class ProfilIpeJson
    {
        public string raisonSociale { get; set; }
        public List<ProfilIpeItemJson> finessPmsiList { get; set; }
        public List<ProfilIpeItemJson> statutList { get; set; }
        public List<ProfilIpeItemJson> champList { get; set; }
    }

    /// <summary>
    /// A dated entry of a profile: its label and its end date.
    /// </summary>
    public class ProfilIpeItemJson
    {
        public string label { get; set; }
        public string endDate { get; set; }
    }
}
