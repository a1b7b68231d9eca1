namespace CyClone.Core
{
    /// <summary>
    /// A snapshot of a directory tree.
    /// </summary>
    public interface IcyStructure
    {
    }
}
