/*
 * Six constants, HTML zero through CSV five, in declaration order.
 */
namespace Gallanex
{
    public enum ExtensionFichier
    {
        HTML,
        HTML_MULTI,
        XML,
        JSON,
        XLS,
        CSV
    }
}
