using System.Collections.Generic;
namespace Quatevia.ControlFiness
{
  //Comparateur de structure CtrlFiness
  public class CtrlFinessComparerSSR : IEqualityComparer<CtrlFiness>
  {
    // Determines whether two objects are equal.
    public bool Equals(CtrlFiness x, CtrlFiness y)
    {
      // The same reference, including both null, is equal without building the key.
      if (object.ReferenceEquals(x, y))
      {
        return true;
      }
      // Only one side can be null here; getChaine would throw on a null record.
      if ((x == null) || (y == null))
      {
          return false;
      }

      // Fields are concatenated with no separator, so "12"+"3" and "1"+"23" give the same key and
      // compare equal.
      return getChaine(x) == getChaine(y);
    }

    // Return a hash that reflects the comparison criteria.
    public int GetHashCode(CtrlFiness ctlfiness)
    {
      if (ctlfiness == null)
      {
        return 0;
      }
      //Calcul de la valeur de Hashcode a partir de la chaine de concatenation
      //qui servira de clé de montage du dictionnaire
      return getChaine(ctlfiness).GetHashCode();
    }

    // Fonction de concatenation des champs qui servira de clé d'unicité et donc de signature
    public static string getChaine(CtrlFiness ctlfiness)
    {
        // Null fields concatenate as empty strings. Only SSR activity and year join the
        // identifiers; MCO, HAD and psychiatry values never affect equality.
        return ctlfiness.Finesspmsi + ctlfiness.NoFinessJur + ctlfiness.NoFinessEta + ctlfiness.RaiSocEt + ctlfiness.RehabilitationCare + ctlfiness.Annee; 
    }
  }
}
