namespace Welvinex.Device.Devices
{
    // The devices namespace, imported by the Manager's service client.
}
