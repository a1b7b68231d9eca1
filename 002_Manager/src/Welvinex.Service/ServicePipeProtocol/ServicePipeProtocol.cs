namespace Welvinex.Service.ServicePipeProtocol
{
    // The service pipe protocol namespace, imported by the Manager's service client.
}
