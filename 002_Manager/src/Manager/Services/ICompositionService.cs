namespace Manager.Services
{
    /// <summary>
    /// Resolves parts from the program's composition container.
    /// </summary>
    public interface ICompositionService
    {
        /// <summary>
        /// Gets the exported value of the contract.
        /// </summary>
        T GetExportedValue<T>();
    }
}
