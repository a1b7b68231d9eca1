namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// State of a deployment on one host.
    /// </summary>
    public enum HostDeployState
    {
        Inactive,
        Active,
        Failed,
        Ommited,
    }

    /// <summary>
    /// Why a host failed a deployment.
    /// </summary>
    public enum HostDeployFailState
    {
        None,
        FailedNoDestination,
        FailedNoSpace,
    }

    /// <summary>
    /// The step a deployment is at.
    /// </summary>
    public enum DeploymentState
    {
        None,
        CollectingSource,
        Comparing,
        ImportingRegistry,
        CreatingStructure,
        Deploying,
    }

    /// <summary>
    /// How deployments reach the hosts.
    /// </summary>
    public enum TransportMode
    {
        Unicast,
        Multicast,
    }

    /// <summary>
    /// How a property live shape binder changes the checked items.
    /// </summary>
    public enum PropertyLiveShapeBinderOption
    {
        CheckOnly,
        CheckAll,
        UncheckAll,
        InvertCheckAll,
    }
}
