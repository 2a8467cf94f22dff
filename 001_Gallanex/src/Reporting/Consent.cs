using Gallanex.Link;
using GallanexLink;

namespace Gallanex.Reporting
{
    /// <summary>How reporting is shared.</summary>
    internal enum ShareMode { Ask = 0, Always = 1, Never = 2 }

    /// <summary>The player's answer to the share question.</summary>
    internal enum ConsentAnswer { Unknown = 0, Yes = 1, No = 2 }
}
