// Namespaces that the add-ons import and that hold nothing of this part.
namespace Daldevel.RemoteDesktopManager.Sessions
{
}

namespace Daldevel.RemoteDesktopManager.Configuration
{
}

namespace Daldevel.RemoteDesktopManager.DataSources
{
}

namespace Daldevel.RemoteDesktopManager.Business.Results
{
}
