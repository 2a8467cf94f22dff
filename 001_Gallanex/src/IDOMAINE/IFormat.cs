/*
 * Contract pairing one IChampPMSI with a settable list of IChampFormat items.
 */
using System.Collections.Generic;

namespace Gallanex.IDOMAINE
{
    public interface IFormat
    {
        IChampPMSI ChampPMSI { get; set; }

        List<IChampFormat> ChampFormat { get; set; } 
    }


}
