// Namespaces that files import but take nothing from; each needs one type to exist.
namespace Database
{
	internal static class DatabaseNamespace { }
}

namespace Quests
{
	internal static class QuestsNamespace { }
}

namespace UI.Views
{
	internal static class ViewsNamespace { }
}

namespace UI.Models
{
	internal static class ModelsNamespace { }
}

namespace UI.IntVar
{
	internal static class IntVarNamespace { }
}

namespace UI.Controllers
{
	internal static class ControllersNamespace { }
}
