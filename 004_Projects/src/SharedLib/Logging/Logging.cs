namespace SharedLib.Logging
{
    // The shared logging namespace, imported by the Manager's service client.
}
