using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SkinInterfaces;
using System.Windows.Media;
using SharedLib.ViewModels;
using CoreLib;
using CoreLib.Imaging;
using System.IO;
using CoreLib.Diagnostics;
using System.Drawing;
using SharedLib.Plugins;
using SharedLib.Views;
using Microsoft.Win32;


namespace Manager.ViewModels
{
    using App = Welvinex.DAL.Entities.App;

    /// <summary>
    /// Represents a <see cref="App"/> edit tree item
    /// </summary>
    [Export]
    public class AppEditTreeItemViewModel : AppTreeItemViewModelBase, ISourceConverter<App>
    {
        #region Fields
        private readonly int DEFAULT_APP_IMAGE_WIDTH = 300;
        private readonly int DEFAULT_APP_IMAGE_HEIGHT = 450;
        private AgeRatingType ageRatingType;
        private int manualAgeRating;
        private SimpleCommand<object, object> addImageCommand;
        private SimpleCommand<object, object> removeImageCommand;
        private SimpleCommand<object, object> copyImageCommand;
        private SimpleCommand<object, object> pasteImageCommand;
        private AppEnterpriseEditViewModel enterprises;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AppEditTreeItemViewModel(App source)
            : base(source)
        {
            AppLinks = new AppLinksEditTreeItemViewModel();
            Add(AppLinks);

            AppExes = new AppExeEditListTreeItemViewModel();
            Add(AppExes);

            Enterprises = new AppEnterpriseEditViewModel();
            Add(Enterprises);
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets the applications that can be started. That is, the executable list
        /// </summary>
        [Import]
        public AppExeEditListTreeItemViewModel AppExes { get; private set; }


        /// <summary>
        /// Gets the application's links
        /// </summary>
        [Import]
        public AppLinksEditTreeItemViewModel AppLinks { get; private set; }


        /// <summary>
        /// Gets the application's publisher and developer
        /// </summary>
        [Import]
        public AppEnterpriseEditViewModel Enterprises
        {
            get { return enterprises; }
            private set { SetProperty(ref enterprises, value); }
        }


        /// <summary>
        /// Gets the command to add an image
        /// </summary>
        public IExecutionChangedAwareCommand AddImageCommand
        {
            get { return addImageCommand == null ? addImageCommand = new SimpleCommand<object, object>(OnCanAddImageCommand, OnAddImageCommand) : addImageCommand; }
        }


        /// <summary>
        /// Gets the command to remove current image
        /// </summary>
        public IExecutionChangedAwareCommand RemoveImageCommand
        {
            get { return removeImageCommand == null ? removeImageCommand = new SimpleCommand<object, object>(OnCanRemoveImageCommand, OnRemoveImageCommand) : removeImageCommand; }
        }


        /// <summary>
        /// Gets the command to copy current image
        /// </summary>
        public IExecutionChangedAwareCommand CopyImageCommand
        {
            get { return copyImageCommand == null ? copyImageCommand = new SimpleCommand<object, object>(OnCanCopyImageCommand, OnCopyImageCommand) : copyImageCommand; }
        }


        /// <summary>
        /// Gets the command to paste an image
        /// </summary>
        public IExecutionChangedAwareCommand PasteImageCommand
        {
            get { return pasteImageCommand == null ? pasteImageCommand = new SimpleCommand<object, object>(OnCanPasteImageCommand, OnPasteImageCommand) : pasteImageCommand; }
        }


        /// <summary>
        /// Gets or sets current age rating type
        /// </summary>
        public AgeRatingType AgeRatingType
        {
            get { return ageRatingType; }
            set
            {
                SetProperty(ref ageRatingType, value);
                RaisePropertyChanged("IsManualAgeRating");
                RaisePropertyChanged("IsNoneAgeRating");
                RaisePropertyChanged("IsFixedAgeRating");
                RaisePropertyChanged("AgeRatingValues");

                switch (value)
                {
                    case AgeRatingType.ESRB:
                        if (!Enum.IsDefined(typeof(ESRB), AgeRating))
                        {
                            AgeRating = (int)ESRB.E;
                        }
                        break;
                    case AgeRatingType.PEGI:
                        if (!Enum.IsDefined(typeof(PEGI), AgeRating))
                        {
                            AgeRating = (int)PEGI.PEGI3;
                        }
                        break;
                    case AgeRatingType.Manual:
                        if (ManualAgeRating <= 0 || ManualAgeRating > 100)
                        {
                            ManualAgeRating = 1;
                        }
                        break;
                    case AgeRatingType.None:
                        AgeRating = 0;
                        ManualAgeRating = 0;
                        break;
                }
            }
        }


        /// <summary>
        /// Gets the collectioin of AgeRatingType dictionary
        /// </summary>
        public Dictionary<AgeRatingType, string> AgeRatingTypes
        {
            get 
            {
                return Enum.GetValues(typeof(AgeRatingType)).Cast<AgeRatingType>().ToDictionary(
                    x => x, 
                    y => y.GetEnumDescription()); 
            }
        }


        /// <summary>
        /// Gets the collection of current age rating values dictionary
        /// </summary>
        public Dictionary<int, string> AgeRatingValues
        {
            get 
            {
                switch (AgeRatingType)
                {
                    case AgeRatingType.ESRB:
                        return Enum.GetValues(typeof(ESRB)).Cast<ESRB>().ToDictionary(
                            x => Convert.ToInt32(x),
                            y => y.GetEnumDescription());
                    case AgeRatingType.PEGI:
                        return Enum.GetValues(typeof(PEGI)).Cast<PEGI>().ToDictionary(
                            x => Convert.ToInt32(x),
                            y => y.GetEnumDescription());
                    default:
                        return null;
                }
            }
        }


        /// <summary>
        /// Gets or set current manual age rating value (1 to 100)
        /// </summary>
        public int ManualAgeRating
        {
            get { return manualAgeRating; }
            set { SetProperty(ref manualAgeRating, value); }
        }


        /// <summary>
        /// Gets a value that indicates whether or not the <see cref="AgeRatingType"/> is <see cref="SharedLib.AgeRatingType.Manual"/> 
        /// </summary>
        public bool IsManualAgeRating
        {
            get { return AgeRatingType == AgeRatingType.Manual; }
        }


        /// <summary>
        /// Gets a value that indicates whether or not the <see cref="AgeRatingType"/> is <see cref="SharedLib.AgeRatingType.None"/> 
        /// </summary>
        public bool IsNoneAgeRating
        {
            get { return AgeRatingType == SharedLib.AgeRatingType.None; }
        }


        /// <summary>
        /// Gets a value that indicates whether or not the <see cref="AgeRatingType"/> is not <see cref="SharedLib.AgeRatingType.None"/> or <see cref="SharedLib.AgeRatingType.Manual"/> 
        /// </summary>
        public bool IsFixedAgeRating
        {
            get { return AgeRatingType != SharedLib.AgeRatingType.None && AgeRatingType != AgeRatingType.Manual; }
        }
        #endregion


        #region Commands


        /// <summary>
        /// Returns a value that indicates whether or not the command AddImageCommand can be executed
        /// </summary>
        /// <param name="param">Parameter sent</param>
        /// <returns>True if AddImageCommand can be executed; otherwise, false</returns>
        private bool OnCanAddImageCommand(object param)
        {
            return true;
        }


        /// <summary>
        /// Occurs when AddImageCommand is called
        /// </summary>
        /// <param name="param">Parameter sent</param>
        private void OnAddImageCommand(object param)
        {
            OpenFileDialog dialog = new OpenFileDialog() { CheckFileExists = true, DefaultExt = ".jpg", Filter = "JPEG|*.jpg|PNG|*.png|BMP|*.bmp|(*.*)|*.*" };

            if (dialog.ShowDialog() == true)
            {
                byte[] bytes = Imaging.GetEncodedImageData(Imaging.CreateImage(File.ReadAllBytes(dialog.FileName), DEFAULT_APP_IMAGE_WIDTH, DEFAULT_APP_IMAGE_HEIGHT, false), ".jpg");

                Image = bytes;
            }

            ResetCommands();
        }


        /// <summary>
        /// Returns a value that indicates whether or not the command RemoveImageCommand can be executed
        /// </summary>
        /// <param name="param">Parameter sent</param>
        /// <returns>True if RemoveImageCommand can be executed; otherwise, false</returns>
        private bool OnCanRemoveImageCommand(object param)
        {
            return Image != null;
        }


        /// <summary>
        /// Occurs when RemoveImageCommand is called
        /// </summary>
        /// <param name="param">Parameter sent</param>
        private void OnRemoveImageCommand(object param)
        {
            Image = null;
            ResetCommands();
        }


        /// <summary>
        /// Returns a value that indicates whether or not the command CopyImageCommand can be executed
        /// </summary>
        /// <param name="param">Parameter sent</param>
        /// <returns>True if CopyImageCommand can be executed; otherwise, false</returns>
        private bool OnCanCopyImageCommand(object param)
        {
            return Image != null;
        }


        /// <summary>
        /// Occurs when CopyImageCommand is called
        /// </summary>
        /// <param name="param">Parameter sent</param>
        private void OnCopyImageCommand(object param)
        {
            try
            {
                Clipboard.SetImage(Imaging.BitmapImageFromByte(Image));
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                TraceWriter.TraceException(ex);
            }
            finally
            {
                ResetCommands();
            }
        }


        /// <summary>
        /// Returns a value that indicates whether or not the command PasteImageCommand can be executed
        /// </summary>
        /// <param name="param">Parameter sent</param>
        /// <returns>True if PasteImageCommand can be executed; otherwise, false</returns>
        private bool OnCanPasteImageCommand(object param)
        {
            return true;
        }


        /// <summary>
        /// Occurs when PasteImageCommand is called
        /// </summary>
        /// <param name="param">Parameter sent</param>
        private void OnPasteImageCommand(object param)
        {
            try
            {
                if (Clipboard.ContainsData("PNG") || Clipboard.ContainsImage())
                {
                    byte[] bytes = null;

                    if (Clipboard.ContainsImage())
                    {
                        bytes = Imaging.GetEncodedImageData(Clipboard.GetImage(), ".jpg");
                    }
                    else if (Clipboard.ContainsData("PNG"))
                    {
                        var pngStream = Clipboard.GetData("PNG") as System.IO.MemoryStream;

                        new Bitmap(pngStream);

                        bytes = pngStream.ToArray();
                    }

                    if (bytes != null)
                    {
                        ImageSource imageSource = Imaging.CreateImage(bytes, DEFAULT_APP_IMAGE_WIDTH, DEFAULT_APP_IMAGE_HEIGHT, false);
                        Image = Imaging.GetEncodedImageData(imageSource, ".jpg");
                    }
                }
            }
            catch (Exception ex)
            {
                TraceWriter.TraceException(ex);
            }
            finally
            {
                ResetCommands();
            }
        }


        #endregion


        #region TreeItemViewModelBase<BranchInfo> overrides
        /// <summary>
        /// Resets all commands
        /// </summary>
        protected override void OnResetCommands()
        {
            AddImageCommand.RaiseCanExecuteChanged();
            RemoveImageCommand.RaiseCanExecuteChanged();
            CopyImageCommand.RaiseCanExecuteChanged();
            PasteImageCommand.RaiseCanExecuteChanged();
        }
        #endregion


        #region ISourceConverter<App> Members

        /// <summary>
        /// Converts <see cref="App"/> to an application view model 
        /// </summary>
        /// <param name="source"><see cref="App"/> source</param>
        public override void FromSource(App source)
        {
            base.FromSource(source);

            if (source.AgeRating > 0)
            {
                AgeRatingType = AgeRatingType.Manual;
                ManualAgeRating = source.AgeRating;
            }
            else if (source.AgeRating == 0)
            {
                AgeRatingType = AgeRatingType.None;
            }
            else if (source.AgeRating < 0 & AgeRating >= -20)
            {
                AgeRatingType = AgeRatingType.PEGI;
            }
            else if (source.AgeRating < -20 & AgeRating >= -40)
            {
                AgeRatingType = AgeRatingType.ESRB;
            }

            IsTrackingModifications = true;
        }       


        /// <summary>
        /// Converts the current instance of an application view model to a source
        /// </summary>
        public override App ToSource()
        {
            App model = base.ToSource();

            model.AgeRating = AgeRatingType == AgeRatingType.Manual ? ManualAgeRating : AgeRating;

            return model;
        }
        #endregion



    }
}
