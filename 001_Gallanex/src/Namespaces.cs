// Namespaces that SERVICE/ImporterSrv.cs imports and uses nothing of.
namespace Gallanex.DAO { }

namespace Gallanex.IDAO { }

namespace Gallanex.DOMAINE { }
