/*
 * Maps the status of a failed request to a delay, in seconds, before the same request is tried
 * again.
 */
using Gallanex.Link;
using GallanexLink;

namespace Gallanex.Crafting
{
    /// <summary>How long to wait before asking again after a request failed.</summary>
    internal static class RetryPolicy
    {
        public const float Quick = 1.5f;
        public const float Short = 3f;
        public const float Long = 15f;

        public static float AfterFailure(Status status)
        {
            // Denied, OutOfRange, Disabled, BadRequest and NotFound wait 15 seconds, and
            // Insufficient waits 3. Every other status, including any not named here, waits 1.5.
            switch (status)
            {
                case Status.Denied:
                case Status.OutOfRange:
                case Status.Disabled:
                case Status.BadRequest:
                case Status.NotFound:
                    return Long;

                case Status.Insufficient:
                    return Short;

                default:
                    return Quick;
            }
        }
    }
}
