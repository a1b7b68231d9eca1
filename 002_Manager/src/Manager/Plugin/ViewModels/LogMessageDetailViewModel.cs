/*
 * Shows one log entry in a fixed-width dialog. The constructor puts a new LogMessageView in the
 * dialog, and SetMessage binds the given Log to that view's message grid.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.Windows;
using System.Windows.Controls;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class LogMessageDetailViewModel : DialogViewModelBase<IClosableView>
    {

        [ImportingConstructor]
        public LogMessageDetailViewModel(BaseDialog dialog)
            : base(dialog)
        {
            dialog.Content = new LogMessageView();
            // Minimum, maximum and current width are all 500, so the width cannot change.
            dialog.MinWidth = 500;
            dialog.MaxWidth = 500;
            dialog.Width = 500;
            dialog.ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Relies on the dialog content still being the LogMessageView set in the constructor;
        /// otherwise the cast gives null and this throws.
        /// </summary>
        public void SetMessage(Log log)
        {
            (base.ViewCore.Content as LogMessageView)._message_grid.DataContext = log;
        }
    }
}
