/*
 * Backs the About dialog. The constructor puts an AboutView from the composition container into
 * the supplied BaseDialog and fixes the window size, and the read-only properties expose the
 * assembly version and build time taken from ApplicationInformation.
 */
using System;
using System.ComponentModel.Composition;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System.Windows;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AboutViewModel : DialogViewModelBase<Views.BaseDialog>
    {

        [ImportingConstructor]
        public AboutViewModel(BaseDialog view)
            : base(view)
        {
            view.Content = ImportComposer.Container.GetExportedValue<AboutView>();
            
            base.ViewCore.Width = 450;
            // Minimum, current and maximum height are all 300 and resizing is off, so the dialog
            // stays at 450 by 300; SizeToContent.Manual stops the content from resizing the
            // window.
            base.ViewCore.MinHeight = 300;
            base.ViewCore.Height = 300;
            base.ViewCore.MaxHeight = 300;
            base.ViewCore.ResizeMode = ResizeMode.NoResize;
            base.ViewCore.SizeToContent = SizeToContent.Manual;
        }

        #region Properties


        public Version Version
        {
            get
            {
                return ApplicationInformation.ExecutingAssemblyVersion;
            }
        }

        string buildType = "RELEASE";
        public string BuildType
        {
            get
            {
                return this.buildType;
            }
        }

        public DateTime BuildTime
        {
            get
            {
                return ApplicationInformation.CompileDate;
            }
        }
        public string BuildYear
        {
            // If CompileDate could not be read, it returns default(DateTime), so this yields "1".
            get { return BuildTime.Year.ToString(); }
        }

        public String ServerVersion { get; set; }

        public string ClientVersion { get; set; }

        #endregion

    }
}
