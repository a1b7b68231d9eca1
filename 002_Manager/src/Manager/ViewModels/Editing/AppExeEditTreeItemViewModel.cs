/*
 * Wraps one AppExe entity for editing as a tree node. Its scalar properties mirror the entity,
 * with change notification and data-annotation limits, and five child list nodes (personal files,
 * deployments, licenses, CD images, tasks) sit beneath it. The constructor adds those children
 * before FromSource copies the entity in, so the CD image list already exists when FromSource
 * fills it. ToSource builds a fresh AppExe that carries CD images and per-mode max-user entries.
 * Four image commands load, clear, copy and paste the Image bytes through a file dialog or the
 * clipboard, and Clone duplicates the item and its child lists into a new instance.
 */
using CoreLib;
using CoreLib.Diagnostics;
using CoreLib.Imaging;
using Welvinex.DAL.Entities;
using Welvinex.Server.Shared.Models;
using Manager.Services;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.IconLib;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Win32API.Modules;
using DrawingImaging = System.Drawing.Imaging;
using IconImage = System.Drawing.IconLib.IconImage;
using Imaging = CoreLib.Imaging.Imaging;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Manager.ViewModels
{
    /// <summary>
    /// App exe edit item view model 
    /// </summary>
    public class AppExeEditTreeItemViewModel : TreeItemViewModelObservableItemList, ISourceConverter<AppExe>, IRemoveableItem, IDisplayOrder, ICloneable
    {
        public LocalizationService LocalizationService { get; set; }

        /// <summary>
        /// Backing fields for the child nodes. Each one is created on the first read of its
        /// property, so the constructor's Add calls are what create them.
        /// </summary>
        private AppExePersonalFileEditListTreeViewItem personalFiles;
        private AppExeLicenseEditListTreeViewItem licenses;
        private AppExeDeploymentEditListTreeViewItem deployments;
        private AppExeCdImageEditListTreeItemViewModel cdImages;
        private AppExeTaskEditViewModel tasks;
        private DeploymentProxy defaultDeployment;
        /// <summary>
        /// Cache for MaxUsers. It is built on the first read and never rebuilt afterwards.
        /// </summary>
        private ReadOnlyCollection<AppExeMaxUserProxy> maxUsers;

        private SimpleCommand<object, object> addImageCommand;
        private SimpleCommand<object, object> removeImageCommand;
        private SimpleCommand<object, object> copyImageCommand;
        private SimpleCommand<object, object> pasteImageCommand;

        /// <summary>
        /// The base node caption comes from exe.Caption. The child nodes are added first, and
        /// FromSource then copies every scalar field and loads the CD images.
        /// </summary>
        public AppExeEditTreeItemViewModel(AppExe exe)
                        : base(exe.Caption, false)
        {
            CanRearrange = true;
            IsTrackingModifications = true;

            Add(PersonalFiles);
            Add(Deployments);
            Add(Licenses);
            Add(CdImages);
            Add(Tasks);

            FromSource(exe);
        }

        /// <summary>
        /// Backing fields for the properties below. Setting those properties raises change
        /// notifications through SetProperty or SetPropertyAndValidate.
        /// </summary>
        private byte[] image;
        private bool accessible;
        private string caption;
        private string description;
        private string executablePath;
        private string arguments;
        private string workingDirectory;
        private RunMode runMode;
        private ExecutableOptionType options;
        private LicenseReservationType reservationType;
        private ApplicationModes modes;

        /// <summary>
        /// The executable ID
        /// </summary>
        public int Id { get; set; }

        public bool Accessible { get { return accessible; } set { SetProperty(ref accessible, value); } }

        /// <summary>
        /// Must be non-empty and at most 255 characters. It is set through SetPropertyAndValidate,
        /// unlike the plain SetProperty fields.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(255)]
        public string Caption { get { return caption; } set { SetPropertyAndValidate(ref caption, value); } }

        [StringLength(255)]
        public string Description { get { return description; } set { SetPropertyAndValidate(ref description, value); } }

        /// <summary>
        /// A plain auto-property with no change notification. FromSource copies it, but Clone does
        /// not, so a clone keeps the Guid of the empty AppExe it was built from.
        /// </summary>
        [Required]
        public Guid Guid { get; set; }

        public ApplicationModes Modes { get { return modes; } set { SetProperty(ref modes, value); } }

        /// <summary>
        /// Required, non-empty, at most 255 characters, and also checked by FilePathValidation.
        /// WorkingDirectory has the same limits except that it may be empty.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(255)]
        [FilePathValidation]
        public string ExecutablePath { get { return executablePath; } set { SetPropertyAndValidate(ref executablePath, value); } }

        [StringLength(255)]
        [FilePathValidation]
        public string WorkingDirectory { get { return workingDirectory; } set { SetPropertyAndValidate(ref workingDirectory, value); } }

        [StringLength(255)]
        public string Arguments { get { return arguments; } set { SetPropertyAndValidate(ref arguments, value); } }

        private bool isDefault;

        /// <summary>
        /// Neither IsDefault nor DefaultDeployment is read or written by ToSource, FromSource or
        /// Clone. Only DefaultDeploymentId travels with the entity.
        /// </summary>
        public bool IsDefault { get { return isDefault; } set { SetProperty(ref isDefault, value); } }
        public RunMode RunMode { get { return runMode; } set { SetProperty(ref runMode, value); } }
        public LicenseReservationType ReservationType { get { return reservationType; } set { SetProperty(ref reservationType, value); } }
        public ExecutableOptionType Options { get { return options; } set { SetProperty(ref options, value); } }

        /// <summary>
        /// Plain auto-property that satisfies IDisplayOrder. It is copied by ToSource, FromSource
        /// and Clone.
        /// </summary>
        public int DisplayOrder { get; set; }

        [Required]
        public int AppId { get; set; }

        public int? DefaultDeploymentId { get; set; }

        public DeploymentProxy DefaultDeployment { get { return defaultDeployment; } set { SetProperty(ref defaultDeployment, value); } }

        public byte[] Image { get { return image; } set { SetPropertyAndValidate(ref image, value); } }

        /// <summary>
        /// One max-user proxy is created for each ApplicationModes value marked with
        /// IsGameModeAttibute. Each proxy's AppExeId is stamped with the Id current at the first
        /// read. The constructor never reads this property, so that Id is the one loaded by
        /// FromSource.
        /// </summary>
        public ReadOnlyCollection<AppExeMaxUserProxy> MaxUsers
        {
            get
            {
                if (maxUsers == null)
                {
                    maxUsers = Enum.GetValues(typeof(ApplicationModes))
                                   .Cast<ApplicationModes>()
                                   .Where(x => x.GetAttributeOfType<IsGameModeAttibute>() != null)
                                   .Select(y => new AppExeMaxUserProxy { Mode = y, AppExeId = Id })
                                   .ToList()
                                   .AsReadOnly();
                }

                return maxUsers;
            }
        }

        /// <summary>
        /// Add image Command
        /// </summary>
        public IExecutionChangedAwareCommand AddImageCommand => addImageCommand ?? (addImageCommand = new SimpleCommand<object, object>(OnCanAddImageCommand, OnAddImageCommand));

        /// <summary>
        /// Remove image Command
        /// </summary>
        public IExecutionChangedAwareCommand RemoveImageCommand => removeImageCommand ?? (removeImageCommand = new SimpleCommand<object, object>(OnCanRemoveImageCommand, OnRemoveImageCommand));

        /// <summary>
        /// Copy image Command
        /// </summary>
        public IExecutionChangedAwareCommand CopyImageCommand => copyImageCommand ?? (copyImageCommand = new SimpleCommand<object, object>(OnCanCopyImageCommand, OnCopyImageCommand));

        /// <summary>
        /// Paste image Command
        /// </summary>
        public IExecutionChangedAwareCommand PasteImageCommand => pasteImageCommand ?? (pasteImageCommand = new SimpleCommand<object, object>(OnCanPasteImageCommand, OnPasteImageCommand));

        /// <summary>
        /// Dependent items
        /// </summary>
        public AppExePersonalFileEditListTreeViewItem PersonalFiles => personalFiles ?? (personalFiles = new AppExePersonalFileEditListTreeViewItem());

        /// <summary>
        /// Dependent items
        /// </summary>
        public AppExeDeploymentEditListTreeViewItem Deployments => deployments ?? (deployments = new AppExeDeploymentEditListTreeViewItem());

        /// <summary>
        /// Dependent items
        /// </summary>
        public AppExeLicenseEditListTreeViewItem Licenses => licenses ?? (licenses = new AppExeLicenseEditListTreeViewItem());

        /// <summary>
        /// Dependent items
        /// </summary>
        public AppExeCdImageEditListTreeItemViewModel CdImages => cdImages ?? (cdImages = new AppExeCdImageEditListTreeItemViewModel());

        /// <summary>
        /// Dependent items
        /// </summary>
        public AppExeTaskEditViewModel Tasks => tasks ?? (tasks = new AppExeTaskEditViewModel());

        /// <summary>
        /// Add and paste are always enabled. Remove and copy are enabled only while Image is
        /// non-null.
        /// </summary>
        private bool OnCanAddImageCommand(object param) { return true; }

        /// <summary>
        /// .ico, .exe and .dll files go through the native icon picker, and the chosen icon is
        /// stored as PNG bytes. Any other file is read straight into Image as raw bytes. If the
        /// dialog is cancelled, Image is left unchanged. Exceptions are swallowed.
        /// </summary>
        private void OnAddImageCommand(object param)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog
            {
                CheckFileExists = true,
                RestoreDirectory = true,
                Multiselect = false,
                Filter = "Icon Files (*.jpg,*.png,*.bmp,*.ico,*.exe,*.dll)|*.jpg;*.png;*.bmp;*.ico;*.exe;*.dll" +
                         "|Image Files (*.jpg,*.png,*.bmp,*.ico)|*.jpg;*.png;*.bmp;*.ico" +
                         "|Binary Files (*.exe,*.dll)|*.exe;*.dll" +
                         "|All Files (*.*) |*.*"
            };

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string file = dlg.FileName;
                    string ext = Path.GetExtension(file);

                    ImageSource newIcon = null;

                    // The extension comparison ignores case, so ".ICO" and ".Dll" also take the
                    // icon path. The non-short-circuit | evaluates all three comparisons.
                    if (string.Compare(ext, ".ico", true) == 0 |
                        string.Compare(ext, ".exe", true) == 0 |
                        string.Compare(ext, ".dll", true) == 0)
                    {
                        // A file with no icons returns at once. Being inside the try, this return
                        // also skips the ResetCommands call at the end.
                        if (Imaging.GetIconsCount(file) == 0)
                            return;

                        // The main window handle becomes the owner of the picker dialog.
                        var hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                        var index = 0;
                        // index is passed by reference, so it starts at 0 and comes back holding
                        // the icon the user chose. A status of 0 leads to an early return, again
                        // before ResetCommands.
                        var status = Imaging.PickIcon(hwnd, 0, file, ref index);
                        // Invalidates the whole owner window so it repaints after the native
                        // dialog closes.
                        User32.InvalidateRect(hwnd, IntPtr.Zero, true);

                        if (status != 0)
                        {
                            var icons = new MultiIcon();
                            icons.Load(file);

                            // MultiIcon loads every icon group in the file. The picked index
                            // selects one group, and FindCompatibleIcon then picks a single image
                            // from it.
                            var iconImage = FindCompatibleIcon(icons[index]);

                            // Any image wider or taller than 64 pixels is scaled to 64×64. For
                            // example, 256×256 becomes 64×64, while 48×48 keeps its native size.
                            if (iconImage.Size.Width > 64 || iconImage.Size.Height > 64)
                                newIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(iconImage.Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(64, 64));
                            else
                                newIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(iconImage.Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                        else
                            return;
                    }
                    else
                    {
                        Image = Imaging.LoadImageData(file);
                    }

                    if (newIcon != null)
                    {
                        // The icon's bitmap is re-encoded as PNG before it is stored, so
                        // icon-derived images always end up as PNG bytes.
                        var data = Imaging.GetEncodedImageData(newIcon, ".png");
                        Image = data;
                    }
                }
                catch
                { }
            }

            ResetCommands();
        }

        private bool OnCanRemoveImageCommand(object param) { return Image != null; }

        /// <summary>
        /// Clearing Image and then refreshing the commands disables Remove and Copy.
        /// </summary>
        private void OnRemoveImageCommand(object param)
        {
            Image = null;
            ResetCommands();
        }

        private bool OnCanCopyImageCommand(object param) { return Image != null; }

        /// <summary>
        /// Decodes Image with GDI+, re-encodes it as PNG and puts both a custom "PNG" format and
        /// the standard Bitmap format on the clipboard. Only COMException is caught and traced.
        /// Other exceptions propagate after the finally block has refreshed the commands.
        /// </summary>
        private void OnCopyImageCommand(object param)
        {
            try
            {
                Clipboard.Clear();

                using (MemoryStream memoryStream = new MemoryStream(Image))
                using (MemoryStream ms = new MemoryStream())
                {
                    Bitmap bitmap = new Bitmap(memoryStream);
                    bitmap.Save(ms, DrawingImaging.ImageFormat.Png);

                    var data = new DataObject();
                    // autoConvert is false, so each format is offered only under the name given.
                    data.SetData("PNG", ms, false);
                    data.SetData(DataFormats.Bitmap, Imaging.BitmapImageFromByte(Image), false);

                    // Passing true keeps the data on the clipboard after the application exits.
                    Clipboard.SetDataObject(data, true);
                }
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

        private bool OnCanPasteImageCommand(object param) { return true; }

        /// <summary>
        /// The custom "PNG" format is preferred and its bytes are stored unchanged. Otherwise any
        /// clipboard image is re-encoded as JPEG. If neither is present, Image stays as it was. All
        /// exceptions are traced rather than thrown.
        /// </summary>
        private void OnPasteImageCommand(object param)
        {
            try
            {
                if (Clipboard.ContainsData("PNG"))
                {
                    var imageStream = Clipboard.GetData("PNG") as MemoryStream;
                    // Building a Bitmap throws when the stream is not a decodable image, so Image
                    // is only replaced by data GDI+ can read.
                    var bitmap = new Bitmap(imageStream);
                    Image = imageStream.ToArray();
                }
                else if (Clipboard.ContainsImage())
                {
                    var source = Clipboard.GetImage();
                    Image = Imaging.GetEncodedImageData(source, ".jpg");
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

        /// <summary>
        /// On reset commands
        /// </summary>
        protected override void OnResetCommands()
        {
            // Each command re-raises CanExecuteChanged so bound controls re-query their enabled
            // state after Image changes.
            AddImageCommand.RaiseCanExecuteChanged();
            RemoveImageCommand.RaiseCanExecuteChanged();
            CopyImageCommand.RaiseCanExecuteChanged();
            PasteImageCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Scores each image in the group by pixel format and size and returns the one with the
        /// highest total. The format scores are 32bpp ARGB 10, 24bpp 9, the 16bpp variants 8, 8bpp
        /// indexed 7 and 4bpp indexed 6. The square size scores are 64 → 10, 128 → 9, 256 → 8, 48 →
        /// 7, 32 → 6, 16 → 5 and 8 → 4. Anything else adds 0. For example, a 32bpp 64×64 image
        /// scores 20 and beats a 32bpp 256×256 one at 18.
        /// </summary>
        private IconImage FindCompatibleIcon(SingleIcon singleIcon)
        {
            var result = new Dictionary<IconImage, int>();

            foreach (var icon in singleIcon)
            {
                result.Add(icon, 0);

                if (icon.PixelFormat == PixelFormat.Format32bppArgb)
                    result[icon] += 10;

                if (icon.PixelFormat == PixelFormat.Format24bppRgb)
                    result[icon] += 9;

                if (icon.PixelFormat == PixelFormat.Format16bppRgb565 || icon.PixelFormat == PixelFormat.Format16bppRgb555 || icon.PixelFormat == PixelFormat.Format16bppArgb1555)
                    result[icon] += 8;

                if (icon.PixelFormat == PixelFormat.Format8bppIndexed)
                    result[icon] += 7;

                if (icon.PixelFormat == PixelFormat.Format4bppIndexed)
                    result[icon] += 6;

                if (icon.Size.Width == 256)
                    if (icon.Size.Height == 256)
                        result[icon] += 8;

                if (icon.Size.Width == 128)
                    if (icon.Size.Height == 128)
                        result[icon] += 9;

                if (icon.Size.Width == 64)
                    if (icon.Size.Height == 64)
                        result[icon] += 10;

                if (icon.Size.Width == 48)
                    if (icon.Size.Height == 48)
                        result[icon] += 7;

                if (icon.Size.Width == 32)
                    if (icon.Size.Height == 32)
                        result[icon] += 6;

                if (icon.Size.Width == 16)
                    if (icon.Size.Height == 16)
                        result[icon] += 5;

                if (icon.Size.Width == 8)
                    if (icon.Size.Height == 8)
                        result[icon] += 4;
            }

            // OrderBy is stable, so among equal top scores Last returns the image enumerated last.
            // An empty group yields null.
            var orderBy = result.OrderBy(entry => entry.Value);
            if (result.Count != 0)
                return orderBy.Last().Key;

            return null;
        }

        /// <summary>
        /// Builds a new AppExe from the scalar fields. The image bytes are wrapped in an
        /// AppExeImage with the same Id, or left null when there is no image. Only CD images and
        /// max-user entries are attached as children. Personal files, deployments, licenses and
        /// tasks are not written to the entity.
        /// </summary>
        public AppExe ToSource()
        {
            var source = new AppExe
            {
                Accessible = Accessible,
                AppId = AppId,
                Arguments = Arguments,
                DefaultDeploymentId = DefaultDeploymentId,
                Description = Description,
                Caption = Caption,
                DisplayOrder = DisplayOrder,
                ExecutablePath = ExecutablePath,
                Guid = Guid,
                Modes = Modes,
                Options = Options,
                ReservationType = ReservationType,
                RunMode = RunMode,
                WorkingDirectory = WorkingDirectory,
                Id = Id,
                Image = Image == null ? null : new AppExeImage { Id = Id, Image = Image },
            };

            // update CD images
            CdImages.ItemsOfType<AppExeCdImageProxy>()
                .Select(x => x.ToSource())
                .ToList()
                .ForEach(cdImageEntity =>
                {
                    cdImageEntity.AppExeId = source.Id;
                    cdImageEntity.AppExe = source;
                    source.AppExeCdImages.Add(cdImageEntity);
                });

            // Every game mode contributes one max-user entity, even when it was never edited.
            MaxUsers
                .ToList()
                .ForEach(proxy =>
                {
                    var entity = proxy.ToSource();
                    source.MaxUsers.Add(entity);
                });

            return source;
        }

        /// <summary>
        /// Assigns through the property setters, so notifications fire and the validated properties
        /// are checked. The image bytes are taken out of the AppExeImage wrapper, or become null
        /// when there is none.
        /// </summary>
        public void FromSource(AppExe source)
        {
            Id = source.Id;
            Accessible = source.Accessible;
            AppId = source.AppId;
            Arguments = source.Arguments;
            DefaultDeploymentId = source.DefaultDeploymentId;
            Description = source.Description;
            Caption = source.Caption;
            DisplayOrder = source.DisplayOrder;
            ExecutablePath = source.ExecutablePath;
            Guid = source.Guid;
            Modes = source.Modes;
            Options = source.Options;
            ReservationType = source.ReservationType;
            RunMode = source.RunMode;
            WorkingDirectory = source.WorkingDirectory;
            Image = source.Image == null ? null : source.Image.Image;

            // One proxy is created per CD image entity. The list is passed to CdImages.InitFrom
            // and each proxy is also appended to its Children.
            var cdImageViewModels = source.AppExeCdImages.Select(x => new AppExeCdImageProxy(x)).ToList();
            CdImages.InitFrom(cdImageViewModels);
            cdImageViewModels.ForEach(x => CdImages.Children.Add(x));
        }

        /// <summary>
        /// Builds from an empty AppExe, so the clone has Id 0 and that entity's Guid, and it does
        /// not copy IsDefault or DefaultDeployment.
        /// </summary>
        public object Clone()
        {
            var clone = new AppExeEditTreeItemViewModel(new AppExe());

            clone.Caption = Caption;
            clone.Accessible = Accessible;
            clone.AppId = AppId;
            clone.Arguments = Arguments;
            clone.DefaultDeploymentId = DefaultDeploymentId;
            clone.Description = Description;
            clone.DisplayOrder = DisplayOrder;
            clone.ExecutablePath = ExecutablePath;
            clone.Modes = Modes;
            clone.Options = Options;
            clone.ReservationType = ReservationType;
            clone.RunMode = RunMode;
            clone.WorkingDirectory = WorkingDirectory;
            clone.Image = Image;

            // Personal files, deployments and licenses get new adapters over this item's proxy
            // objects, carrying the same Binders value.
            foreach (PersonalFileAdapter item in PersonalFiles.Items)
            {
                var adapter = new PersonalFileAdapter((PersonalFileProxy)item.Item)
                {
                    Binders = item.Binders,
                };

                clone.PersonalFiles.Add(adapter);
            }

            foreach (DeploymentAdapter item in Deployments.Items)
            {
                var adapter = new DeploymentAdapter((DeploymentProxy)item.Item)
                {
                    Binders = item.Binders,
                };

                clone.Deployments.Add(adapter);
            }

            foreach (LicenseAdapter item in Licenses.Items)
            {
                var adapter = new LicenseAdapter((LicenseProxy)item.Item)
                {
                    Binders = item.Binders,
                };

                clone.Licenses.Add(adapter);
            }

            // CD images and the four task lists are cloned proxy by proxy, with AppExeId reset to
            // 0 so they are not tied to the original executable.
            foreach (var item in CdImages.Items)
            {
                var proxy = (AppExeCdImageProxy)((AppExeCdImageProxy)item).Clone();
                proxy.AppExeId = 0;
                clone.CdImages.Add(proxy);
            }

            foreach (var item in Tasks.PostTermination.Items)
            {
                var proxy = (AppExeTaskProxy)((AppExeTaskProxy)item).Clone();
                proxy.AppExeId = 0;
                clone.Tasks.PostTermination.Add(proxy);
            }
            foreach (var item in Tasks.PreDeploy.Items)
            {
                var proxy = (AppExeTaskProxy)((AppExeTaskProxy)item).Clone();
                proxy.AppExeId = 0;
                clone.Tasks.PreDeploy.Add(proxy);
            }
            foreach (var item in Tasks.PreLaunch.Items)
            {
                var proxy = (AppExeTaskProxy)((AppExeTaskProxy)item).Clone();
                proxy.AppExeId = 0;
                clone.Tasks.PreLaunch.Add(proxy);
            }
            foreach (var item in Tasks.PreLicenseManagment.Items)
            {
                var proxy = (AppExeTaskProxy)((AppExeTaskProxy)item).Clone();
                proxy.AppExeId = 0;
                clone.Tasks.PreLicenseManagment.Add(proxy);
            }

            return clone;
        }
    }
}
