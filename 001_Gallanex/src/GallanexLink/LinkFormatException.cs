/*
 * The one error a reader raises for data that breaks the wire rules: a read past the end, a string
 * or list over its cap, a wrong marker byte or an over-long packet. Callers catch it to drop the
 * message without trusting any of it.
 */
using System;

namespace GallanexLink
{
    public sealed class LinkFormatException : Exception
    {
        public LinkFormatException(string message) : base(message)
        {
        }
    }
}
