// Stand-in for namespaces of the maker's libraries that the program only imports (no member is used):
// one empty marker type each, so that the using directives resolve.
namespace Quatevia.ControlFinessv40 { internal static class Imported { } }

namespace Quatevia.Outils.ZipLib { internal static class Imported { } }

namespace Quatevia.ePMSI.RestClient.Infos { internal static class Imported { } }

namespace Quatevia.Outils.ParamRep.Common.COMMON { internal static class Imported { } }

namespace Quatevia.Outils.ParamRep.Client.Common { internal static class Imported { } }
