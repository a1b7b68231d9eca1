namespace Welvinex.IPC.Client.Managers
{
    // The inter-process client namespaces, imported by the Manager's service client.
}

namespace Welvinex.IPC.Client.Proxies
{
}
