using System;

namespace Gallanex.COMMON
{
    /// <summary>
    /// An error of the program, with the title of the window that reports it.
    /// </summary>
    public class GallanexException : Exception
    {
        public string TitreFenetre { get; set; }

        public GallanexException(Exception inner, string titreFenetre)
            : base(inner.Message, inner)
        {
            TitreFenetre = titreFenetre;
        }

        public GallanexException(string message, string titreFenetre)
            : base(message)
        {
            TitreFenetre = titreFenetre;
        }
    }
}
