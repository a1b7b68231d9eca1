using System.Threading.Tasks;
using SharedLib.Views;

namespace Manager.Modules
{
    /// <summary>
    /// A report of the reports module.
    /// </summary>
    public interface IReportModule
    {
        /// <summary>
        /// Gets or sets a value indicating whether the report is the one shown.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets the view of the report.
        /// </summary>
        IView View { get; }

        /// <summary>
        /// Generates the report for the range chosen.
        /// </summary>
        Task GenerateAsync();

        /// <summary>
        /// Cancels the generation that runs.
        /// </summary>
        void EnsureCanceled();
    }
}
