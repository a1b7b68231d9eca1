namespace Welvinex.Server.Shared
{
    // The server's shared library namespaces, imported by the Manager's service client.
}

namespace Welvinex.Server.Shared.Interop
{
}

namespace Welvinex.Server.Shared.Models.Hardware
{
}

namespace Welvinex.Server.Shared.Models.Quote
{
}

namespace Welvinex.Server.Shared.Models.Reservation
{
}

namespace Welvinex.Server.Shared.Models.Session
{
}

namespace Welvinex.Server.Shared.Strings
{
}
