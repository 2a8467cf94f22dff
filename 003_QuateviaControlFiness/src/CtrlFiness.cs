/*
 * Holds one establishment's identifiers, name, activity fields, IdRes, level, year and type, all
 * as plain strings. Its three constructors fill shrinking subsets of these fields and leave the
 * rest null. CtrlFinessComparerSSR joins Finesspmsi, NoFinessJur, NoFinessEta, RaiSocEt,
 * RehabilitationCare and Annee into one key, and uses that key for both equality and hashing.
 */
namespace Quatevia.ControlFiness
{
  public class CtrlFiness
  {
    #region Constructor

    /// <summary>
    /// constructeur 1 de la classe des controles FINESS
    /// </summary>
    public CtrlFiness(string finessPmsi, string noFinessJur, string noFinessEta, string raiSocEt, string mco, string ssr, string had, string psy, string idRes, string niveau, string annee, string typeEtab)
    {
      // McoAce, Mco_Smur and McoUrgency are set by no constructor, so they stay null until
      // assigned through their setters.
      this.Finesspmsi = finessPmsi;
      this.NoFinessJur = noFinessJur;
      this.NoFinessEta = noFinessEta;
      this.RaiSocEt = raiSocEt;
      this.McoActivity = mco;
      this.RehabilitationCare = ssr;
      this.HadCare = had;
      this.PsychiatryCare = psy;
      this.IdRes = idRes;
      this.Niveau = niveau;
      this.Annee = annee;
      this.TypeEtab = typeEtab;
    }

    /// <summary>
    /// constructeur 2 de la classe des controles FINESS
    /// </summary>
    public CtrlFiness(string finessPmsi, string noFinessJur, string noFinessEta, string raiSocEt, string mco, string ssr,
      string had, string psy, string idRes, string niveau, string annee)
    {
        // Same as the first constructor, except that TypeEtab stays null.
        this.Finesspmsi = finessPmsi;
        this.NoFinessJur = noFinessJur;
        this.NoFinessEta = noFinessEta;
        this.RaiSocEt = raiSocEt;
        this.McoActivity = mco;
        this.RehabilitationCare = ssr;
        this.HadCare = had;
        this.PsychiatryCare = psy;
        this.IdRes = idRes;
        this.Niveau = niveau;
        this.Annee = annee;
    }

    /// <summary>
    /// constructeur 3 de la classe des controles FINESS
    /// </summary>
    public CtrlFiness(string finessPmsi, string noFinessJur, string noFinessEta, string raiSocEt, string idRes, string niveau, string annee)
    {
        // No activity field is set here, so RehabilitationCare stays null. C# concatenation treats
        // null as "", so in the SSR comparer key such a record equals an otherwise identical one
        // whose RehabilitationCare is "".
        this.Finesspmsi = finessPmsi;
        this.NoFinessJur = noFinessJur;
        this.NoFinessEta = noFinessEta;
        this.RaiSocEt = raiSocEt;
        this.IdRes = idRes;
        this.Niveau = niveau;
        this.Annee = annee;
    }
    #endregion

    #region Public_Properties
    public string Finesspmsi { get; set; }

    public string NoFinessJur { get; set; }

    public string NoFinessEta { get; set; }

    public string RaiSocEt { get; set; }

    public string McoActivity { get; set; }

    /// <summary>
    /// Changing this or another key field after the object is placed in a hashed collection built
    /// with CtrlFinessComparerSSR changes its hash, and later lookups may then miss it.
    /// </summary>
    public string RehabilitationCare { get; set; }

    public string HadCare { get; set; }

    public string PsychiatryCare { get; set; }

    public string McoAce { get; set; }

    public string Mco_Smur { get; set; }
    public string McoUrgency { get; set; }

    public string IdRes { get; set; }

    public string Niveau { get; set; }

    public string Annee { get; set; }

    public string TypeEtab { get; set; }
    #endregion
  }
}
