namespace CyClone.Core
{
    // The CyClone core namespace, imported by the shared settings classes.
}
