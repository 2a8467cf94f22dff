/*
 * Contract exposing only a settable list of IChampFormat items.
 */
using System.Collections.Generic;

namespace Gallanex.IDOMAINE
{
    public interface IFormatFichier
    {
        List<IChampFormat> ChampsFormat { get; set; }
    }
}
