using System;

namespace Gallanex.COMMON
{
    /// <summary>
    /// An information for the user (not a fault), with the title of the window that shows it.
    /// </summary>
    public class GallanexInfoException : Exception
    {
        public string TitreFenetre { get; set; }

        public GallanexInfoException(string message)
            : base(message)
        {
        }
    }
}
