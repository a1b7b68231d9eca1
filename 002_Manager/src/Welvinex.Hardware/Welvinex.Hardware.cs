namespace Welvinex.Hardware.Device
{
    // The hardware device namespace, imported by the Manager's service client.
}
