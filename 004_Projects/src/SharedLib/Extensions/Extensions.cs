namespace SharedLib.Extensions
{
    // The shared extensions namespace, imported by the Manager's service client and views.
}
