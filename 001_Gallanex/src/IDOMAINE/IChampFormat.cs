/*
 * Contract for an item with a name, position, length, DbType, control string and untyped value,
 * all read-write.
 */
using System.Data;

namespace Gallanex.IDOMAINE
{
    public interface IChampFormat
    {
        string Nom { get; set; }
        int Position { get; set; }
        int Longueur { get; set; }
        DbType TypeDonnees { get; set; }
        string Controle { get; set; }
        object Valeur { get; set; }
    }
}
