namespace Welvinex.Kiosk.Shared.Node
{
    // The kiosk node namespace, imported by the Manager's service client.
}
