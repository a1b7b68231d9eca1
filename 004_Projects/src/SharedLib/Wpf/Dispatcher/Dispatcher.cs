namespace SharedLib.Wpf.Dispatcher
{
    // The shared WPF dispatcher namespace, imported by the Manager's service client.
}
