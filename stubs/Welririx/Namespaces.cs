// Stand-in for the framework: namespaces the module's files import that hold nothing it calls.
namespace Welririx.Common { internal static class NamespaceAnchor { } }
namespace Welririx.Common.Utilities { internal static class NamespaceAnchor { } }
namespace Welririx.Common.UI.Data.BOMaintenance { internal static class NamespaceAnchor { } }
namespace Welririx.Search { internal static class NamespaceAnchor { } }
namespace Welririx.UI.Data { internal static class NamespaceAnchor { } }
namespace Welririx.UI.Data.Web { internal static class NamespaceAnchor { } }
namespace Welririx.UI.Web.Utilities { internal static class NamespaceAnchor { } }
namespace Welririx.UI.Util { internal static class NamespaceAnchor { } }
namespace Welririx.Core.IO { internal static class NamespaceAnchor { } }
namespace Welririx.CDR.ApplicationFramework { internal static class NamespaceAnchor { } }
namespace Welririx.Database.ApplicationFramework { internal static class NamespaceAnchor { } }
