namespace Cubic.Processing
{
    // The processing namespace, imported by the Manager's service client.
}
