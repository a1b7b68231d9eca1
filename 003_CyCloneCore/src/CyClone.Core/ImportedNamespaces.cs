// Namespaces of the product's libraries that CyClone's sources import without using any of their types here.

namespace CyClone.Cloud
{
}

namespace CyClone.Constants
{
}

namespace CyClone.Core.Network
{
}

namespace CyClone.Files
{
}

namespace CyClone.IO.Native
{
}

namespace CyClone.Security.AccessControl.Core
{
}

namespace CyClone.Security.Principal
{
}

namespace CoreLib.Logging
{
}

namespace SharedLib.Dispatcher.Core
{
}

namespace Transform
{
}

namespace Win32API.Constants.DriveType
{
}
