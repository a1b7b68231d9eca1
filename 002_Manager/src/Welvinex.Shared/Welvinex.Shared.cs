namespace Welvinex.Shared
{
    // The shared client library namespaces, imported by the Manager's service client.
}

namespace Welvinex.Shared.Configurable
{
}

namespace Welvinex.Shared.Configurable.Common
{
}

namespace Welvinex.Shared.Processing.SecurityCheckServices
{
}

namespace Welvinex.Shared.Processing.SoftwareDownload
{
}

namespace Welvinex.Shared.Windows.Dialogs
{
}
