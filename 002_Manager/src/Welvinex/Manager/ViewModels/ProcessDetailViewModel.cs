/*
 * Dialog for showing one process. The content is the ProcessDetailView taken from the shared MEF
 * container, the size is capped at 400 by 600, and Process is assigned from outside.
 */
using SharedLib.ViewModels;
using SharedLib.Plugins;
using Manager.Views;
using System.ComponentModel.Composition;
using CoreLib.Diagnostics;
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProcessDetailViewModel : DialogViewModelBase<SharedLib.Views.IClosableView>
    {
        [ImportingConstructor]
        public ProcessDetailViewModel(BaseDialog dialog)
            : base(dialog)
        {
            ViewCore.Content = ImportComposer.Container.GetExportedValue<ProcessDetailView>();
            ViewCore.MaxWidth = 400;
            ViewCore.MaxHeight = 600;
        }

        public ProcessViewModel Process { get; set; }
    }
}
