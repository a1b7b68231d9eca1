/*
 * Edits a single product in the configuration screens and converts between that editable state and
 * the product entities. FromSource fills the properties from a plain, time or bundle entity. It
 * builds one row per user group and per host group from EntityLocator, and loads taxes and bundled
 * items into the imported child view models. ToSource goes the other way and builds a new entity
 * of the matching subtype. Setters drive validation and raise the derived flag properties, while
 * the image commands load, paste and copy a PNG resized to a fixed size. The MEF imports, above
 * all Parent, EntityLocator and the child view models, must be in place before FromSource runs.
 */
using CoreLib.Diagnostics;
using CoreLib.Imaging;
using Welvinex.DAL.Entities;
using Manager.Controls;
using Manager.Services;
using Manager.Views;
using Microsoft.Win32;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so every product being edited has its own view
    /// model with separate fields, images and child lists.
    /// </summary>
    [Export][PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductViewModel : ValidateViewModelBase<NullView>, ISourceConverter<ProductBase>, IPartImportsSatisfiedNotification, IDisplayOrder
    {
        /// <summary>
        /// Width and height handed to Imaging.CreateImage for both loaded and pasted images, so a
        /// stored image is resized to 400 by 444 before it is PNG-encoded.
        /// </summary>
        private readonly int DEFAULT_PRODUCT_IMAGE_WIDTH = 400;
        private readonly int DEFAULT_PRODUCT_IMAGE_HEIGHT = 444;

        #region General Properties
        [ImportingConstructor]
        public ProductViewModel()
        {
            // Starts as an empty list so that ToSource can enumerate UserGroupPrices even when
            // FromSource was never called; Select over a null sequence would throw.
            UserGroupPrices = new List<ProductUserPriceViewModel>();
        }

        [Import]
        public ConfigurationViewModel Configuration { get; set; }
        [Import]
        public ProductsViewModel Parent { get; set; }
        /// <summary>
        /// RequiredCreationPolicy NonShared gives this product its own tax list, so taxes added in
        /// FromSource never end up on another product's editor.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ProductTaxesViewModel TaxesViewModel { get; protected set; }
        /// <summary>
        /// Also NonShared; OnImportsSatisfied links it back to this view model, and FromSource
        /// fills its ProductBundleId and Items for bundle products.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ProductBundledViewModel BundleViewModel { get; protected set; }
        [Import] public LocalizationService LocalizationService { get; protected set; }
        [Import] public IEntityDependencyLocator EntityLocator { get; protected set; }
        /// <summary>
        /// Used only in FromSource to create a fresh BundledProductViewModel for each bundled
        /// product of a bundle entity.
        /// </summary>
        [Import] private CompositionService CompositionService { get; set; }
        #endregion General Properties        


        #region Commands
        /// <summary>
        /// The command is created on the first read and cached in addImageCommand. OnResetCommands
        /// re-raises its can-execute state after each image change.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AddImageCommand
        {
            get
            {
                if (addImageCommand == null)
                {
                    // SimpleCommand takes the can-execute callback first and the execute callback
                    // second.
                    addImageCommand = new SimpleCommand<object, object>(
                            OnCanAddImageCommand,
                            OnAddImageCommand);
                }

                return addImageCommand;
            }
        }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand RemoveImageCommand
        {
            get
            {
                if (removeImageCommand == null)
                {
                    removeImageCommand = new SimpleCommand<object, object>(
                            OnCanRemoveImageCommand,
                            OnRemoveImageCommand);
                }

                return removeImageCommand;
            }
        }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand PasteImageCommand
        {
            get
            {
                if (pasteImageCommand == null)
                {
                    pasteImageCommand = new SimpleCommand<object, object>(
                            OnCanPasteImageCommand,
                            OnPasteImageCommand);
                }

                return pasteImageCommand;
            }
        }


        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand CopyImageCommand
        {
            get
            {
                if (copyImageCommand == null)
                {
                    copyImageCommand = new SimpleCommand<object, object>(
                            OnCanCopyImageCommand,
                            OnCopyImageCommand);
                }

                return copyImageCommand;
            }
        }
        #endregion Commands

        #region View Model Properties
        /// <summary>
        /// Reads and writes of Id feed two other members. IsStockTargetingEnabled and the stock
        /// target filter both compare against Id, so both are refreshed here. Refresh goes through
        /// the StockTargetProducts getter, which builds its view from Parent.Items, so Parent must
        /// already be imported when Id is first set.
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                SetProperty(ref id, value, "Id");
                RaisePropertyChanged("IsStockTargetingEnabled");
                StockTargetProducts.Refresh();
            }
        }
        public int? SelectedTax 
        { 
            get => selectedTax; 
            set => SetProperty(ref selectedTax, value, nameof(SelectedTax)); 
        }
        /// <summary>
        /// Only FromSource sets this, from the runtime subtype of the entity. ToSource then uses it
        /// to choose which entity subtype to build.
        /// </summary>
        public ProductType Type
        {
            get => type;
            protected set
            {
                SetProperty(ref type, value, "Type");
                RaisePropertyChanged("IsTimeProduct");
                RaisePropertyChanged("IsBundleProduct");
            }
        }
        
        /// <summary>
        /// Required, with at most 45 characters. AfterValidatePropery also rejects a name that is
        /// already used by another product in Parent.Items.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(45)]
        public string Name
        {
            get => name;
            set => SetPropertyAndValidate(ref name, value, "Name");
        }

        [StringLength(65535)]
        public string Description
        {
            get => description;
            set => SetPropertyAndValidate(ref description, value, "Description");
        }

        public decimal Price
        {
            get => price;
            set => SetPropertyAndValidate(ref price, value, "Price");
        }

        public decimal? Cost
        {
            get => cost;
            set => SetPropertyAndValidate(ref cost, value, "Cost");
        }

        /// <summary>
        /// Copied through unchanged in both directions. Nothing in this view model sets it from the
        /// clock.
        /// </summary>
        public DateTime CreatedTime
        {
            get => createdTime ;
            set => SetProperty(ref createdTime, value, "CreatedTime");
        }

        /// <summary>
        /// Carries the entity's ModifiedTime and is raised under this exact name. FromSource and
        /// ToSource both map it by this spelling.
        /// </summary>
        public DateTime? MofiedTime
        {
            get => modifiedTime; 
            set => SetProperty(ref modifiedTime, value, "MofiedTime");
        }
       
        /// <summary>
        /// Raises IsSaleable. OnPropertyChanged then revalidates Barcode, because the ScanBarcode
        /// flag switches the barcode-required rule on or off.
        /// </summary>
        public OrderOptionType OrderOptions
        {
            get => orderOptions;
            set
            {
                SetProperty(ref orderOptions, value, "OrderOptions");
                RaisePropertyChanged("IsSaleable");
            }
        }

        public PurchaseOptionType PurchaseOptions
        {
            get => purchaseOptions;
            set => SetProperty(ref purchaseOptions, value, "PurchaseOptions");
        }

        public int? Points
        {
            get => points;
            set => SetPropertyAndValidate(ref points, value, "Points");
        }

        public int? PointsPrice
        {
            get => pointsPrice;
            set => SetPropertyAndValidate(ref pointsPrice, value, "PointsPrice");
        }

        [StringLength(255)]
        public string Barcode
        {
            get => barcode;
            set => SetPropertyAndValidate(ref barcode, value, "Barcode");
        }

        /// <summary>
        /// The stock alert level cannot be negative; any value from 0 up is accepted.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal StockAlert
        {
            get => stockAlert;
            set => SetPropertyAndValidate(ref stockAlert, value, "StockAlert");
        }

        /// <summary>
        /// Its Required error only stands while StockOptions has both Stock and DifferentTarget.
        /// Otherwise OnPropertyChanged and AfterValidatePropery clear it.
        /// </summary>
        [Required]
        public int? StockProductId
        {
            get => stockProductId;
            set => SetPropertyAndValidate(ref stockProductId, value, "StockProductId");
        }

        /// <summary>
        /// The amount must be at least 0.01 whenever it is validated. Like StockProductId, its
        /// errors are cleared unless the stock targets a different product.
        /// </summary>
        [Range(0.01, int.MaxValue)]
        public decimal StockProductAmmount
        {
            get => stockProductAmmount;
            set => SetPropertyAndValidate(ref stockProductAmmount, value, "StockProductAmmount");
        }

        /// <summary>
        /// Raises each derived stock flag. OnPropertyChanged then either revalidates or clears the
        /// stock target fields, depending on the new flags.
        /// </summary>
        public StockOptionType StockOptions
        {
            get => stockOptions;
            set
            {
                SetProperty(ref stockOptions, value, "StockOptions");
                RaisePropertyChanged("IsStockEnabled");
                RaisePropertyChanged("IsStockAlertEnabled");
                RaisePropertyChanged("IsTargetDifferent");
                RaisePropertyChanged("IsSelfStock");
            }
        }

        /// <summary>
        /// Only bundles use it. The MainStock flag feeds both IsSelfStock and
        /// IsStockTargetingEnabled.
        /// </summary>
        public BundleStockOptionType BundleStockOptions
        {
            get => bundleStockOptions; 
            set
            {
                SetProperty(ref bundleStockOptions, value, "BundleStockOptions");
                RaisePropertyChanged("IsStockTargetingEnabled");
                RaisePropertyChanged("IsSelfStock");
            }
        }

        public bool IsDeleted
        {
            get => isDeleted;
            set => SetProperty(ref isDeleted, value, "IsDeleted");
        }

        /// <summary>
        /// Range starts at 1, so the default 0 of a product with no group fails validation.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int ProductGroupId
        {
            get => productGroupId;
            set => SetPropertyAndValidate(ref productGroupId, value, "ProductGroupId");
        }

        public PeriodOptionType PurchasePeriodOptions
        {
            get { return purchasePeriodOptions; }
            set { SetProperty(ref purchasePeriodOptions, value, "PurchasePeriodOptions"); }
        }

        public PeriodOptionType UsePeriodOptions
        {
            get { return usePeriodOptions; }
            set { SetProperty(ref usePeriodOptions, value, "UsePeriodOptions"); }
        }

        public DateTime? PurchaseStart
        {
            get { return purchaseStart; }
            set { SetPropertyAndValidate(ref purchaseStart, value, "PurchaseStart"); }
        }

        public DateTime? PurchaseEnd
        {
            get { return purchaseEnd; }
            set { SetPropertyAndValidate(ref purchaseEnd, value, "PurchaseEnd"); }
        }

        public DateTime? UseStart
        {
            get { return useStart; }
            set { SetPropertyAndValidate(ref useStart, value, "UseStart"); }
        }

        public DateTime? UseEnd
        {
            get { return useEnd; }
            set { SetPropertyAndValidate(ref useEnd, value, "UseEnd"); }
        }

        /// <summary>
        /// Holds PNG bytes after any image command, or the first entity image exactly as loaded.
        /// Null means no image, and that disables the remove and copy commands.
        /// </summary>
        public byte[] Image
        {
            get => image;
            set => SetProperty(ref image, value, "Image");
        }

        /// <summary>
        /// Changing these flags changes which expiration inputs apply, so the three derived Has*
        /// properties are raised.
        /// </summary>
        public ProductTimeExpirationOptionType ExpirationOptions
        {
            get => expirationOptions;
            set
            {
                SetProperty(ref expirationOptions, value, "ExpirationOptions");
                RaisePropertyChanged("HasAfterExpiration");                
                RaisePropertyChanged("HasDayTimeExpiration");
                RaisePropertyChanged("HasExpiration");
            }
        }

        public ExpireFromOptionType ExpireFromOptions
        {
            get => expireFrom;
            set => SetProperty(ref expireFrom, value, "ExpireFromOptions");
        }

        public ExpireAfterType ExpireAfterType
        {
            get => expireAfterType;
            set => SetProperty(ref expireAfterType, value, "ExpireAfterType");
        }

        /// <summary>
        /// Must be at least 1. The backing field starts at 1 and FromSource turns non-positive
        /// entity values into 1, so a loaded time product passes this range.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int ExpireAfter
        {
            get => expireAfter;
            set => SetPropertyAndValidate(ref expireAfter, value, "ExpireAfter");
        }

        /// <summary>
        /// Range 1 applies to time products only. AfterValidatePropery removes the error for other
        /// types, whose Minutes stays at 0.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int Minutes
        {
            get => minutes;
            set => SetPropertyAndValidate(ref minutes, value, "Minutes");
        }

        /// <summary>
        /// A time of day that is stored in the entity as whole minutes. For example, 450 from the
        /// entity becomes 07:30, and 07:30 becomes 450 again in ToSource.
        /// </summary>
        public TimeSpan ExpireAtDayTime
        {
            get { return expireAtDayTime; }
            set { SetProperty(ref expireAtDayTime, value, "ExpireAtDayTime"); }
        }
        public int? AppGroupId
        { 
            get { return appGroupId; }
            set { SetProperty(ref appGroupId, value, "AppGroupId"); }
        }
        /// <summary>
        /// Plain auto-properties with no change notification. FromSource and ToSource do not touch
        /// them.
        /// </summary>
        public int WeekDayMaxMinutes { get; set; }
        public int WeekEndMaxMinutes { get; set; }        
        public IEnumerable<DayRange> UseRanges
        {
            get { return useRanges; }
            set { SetProperty(ref useRanges, value, "UseRanges"); }
        }        
        public int UseOrder
        {
            get => useOrder; 
            set => SetProperty(ref useOrder , value , "UseOrder");
        }        
        /// <summary>
        /// Created empty on first read. FromSource appends one row per user group instead of
        /// replacing the list.
        /// </summary>
        public List<ProductUserDisallowedViewModel> DisallowedUserGroups 
        {
            get 
            {
                if (disallowedUserGroups == null)
                    disallowedUserGroups = new List<ProductUserDisallowedViewModel>();
                return disallowedUserGroups;
            }
            set => SetProperty(ref disallowedUserGroups, value, "DisallowedUserGroups");
        }
        /// <summary>
        /// Read-only and created on first read. It is filled only for time products in FromSource,
        /// and ToSource reads it only for time products.
        /// </summary>
        public List<ProductTimeHostDisallowedViewModel> DisallowedHostGroups
        {
            get
            {
                if (disallowedHostGroups == null)
                    disallowedHostGroups = new List<ProductTimeHostDisallowedViewModel>();
                return disallowedHostGroups;
            }
        }        
        /// <summary>
        /// FromSource fills it with one row per host group for every product type. ToSource writes
        /// every row back.
        /// </summary>
        public List<ProductHostHiddenViewModel> HiddenHostGroups
        {
            get
            {
                if (hiddenHostGroups == null)
                    hiddenHostGroups = new List<ProductHostHiddenViewModel>();
                return hiddenHostGroups;
            }
        }
        /// <summary>
        /// After FromSource it holds exactly one row per user group from EntityLocator, whether or
        /// not the entity had a price for that group.
        /// </summary>
        public IEnumerable<ProductUserPriceViewModel> UserGroupPrices
        {
            get => userGroupPrices; 
            set => SetProperty(ref userGroupPrices, value, "UserGroupPrices");
        }
        /// <summary>
        /// Used only for bundles. It holds one entry per user group, and each entry has one price
        /// row per bundled product.
        /// </summary>
        public IEnumerable<BundleProductUserGroupPriceViewModel> BundledPrices
        {
            get => bundledPrices; 
            set => SetProperty(ref bundledPrices, value, "BundledPrices");
        }
        /// <summary>
        /// Stays null unless the entity has a purchase Period. In that case ToSource writes a
        /// period that has no days.
        /// </summary>
        public IEnumerable<DayRange> PurchaseRanges
        {
            get => purchaseRanges;
            set => SetProperty(ref purchaseRanges, value, "PurchaseRanges");
        }
        /// <summary>
        /// HasAfterExpiration, HasDayTimeExpiration and HasExpiration are computed from
        /// ExpirationOptions and are raised by its setter.
        /// </summary>
        [IgnorePropertyModification]
        public bool HasAfterExpiration
        {
            get { return ExpirationOptions.HasFlag(ProductTimeExpirationOptionType.TimeLeft); }
        }
        [IgnorePropertyModification]
        public bool HasDayTimeExpiration
        {
            get { return ExpirationOptions.HasFlag(ProductTimeExpirationOptionType.DayTime); }
        }
        [IgnorePropertyModification]
        public bool HasExpiration
        {
            // True when either expiration flag is set. For example, options with only DayTime give
            // true.
            get { return HasDayTimeExpiration || HasAfterExpiration; }
        }
        [IgnorePropertyModification]
        public bool IsTimeProduct
        {
            get { return Type == ProductType.Time; }
        }
        [IgnorePropertyModification]
        public bool IsBundleProduct
        {
            get { return Type == ProductType.Bundle; }
        }
        /// <summary>
        /// A product counts as saleable unless the CannotBePurchased flag is set in OrderOptions.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSaleable
        {
            get { return !OrderOptions.HasFlag(OrderOptionType.CannotBePurchased); }
        }
        [IgnorePropertyModification]
        public bool IsStockEnabled
        {
            get { return StockOptions.HasFlag(StockOptionType.Stock); }
        }
        [IgnorePropertyModification]
        public bool IsStockAlertEnabled
        {
            get { return StockOptions.HasFlag(StockOptionType.Alert); }
        }
        [IgnorePropertyModification]
        public bool IsTargetDifferent
        {
            get { return StockOptions.HasFlag(StockOptionType.DifferentTarget); }
        }
        /// <summary>
        /// True when the product keeps its own stock, which means DifferentTarget is not set. A
        /// bundle also needs MainStock. For example, StockOptions Stock with no MainStock gives
        /// false for a bundle but true for a plain product.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSelfStock
        {
            get 
            {
                return Type == ProductType.Bundle ? 
                    !StockOptions.HasFlag(StockOptionType.DifferentTarget) && BundleStockOptions.HasFlag(BundleStockOptionType.MainStock)
                    : !StockOptions.HasFlag(StockOptionType.DifferentTarget);
            }
        }
        /// <summary>
        /// Returns false when this product already serves as another product's stock target. It
        /// also returns false when it is a bundle using MainStock. For example, if this Id is 5 and
        /// another product has Stock and DifferentTarget with StockProductId 5, the result is
        /// false.
        /// </summary>
        public bool IsStockTargetingEnabled
        {
            get
            {
                // The other products are found by Id, and each one's target is read from its
                // Entity.StockProductId and Entity.StockOptions, not from its edited values.
                if (Parent.Items.Where(x => x.Id != Id && x.IsStockEnabled && !x.IsSelfStock).Any(x => x.Entity.StockProductId == Id && x.Entity.StockOptions.HasFlag(StockOptionType.DifferentTarget)))
                    return false;

                if (Type == ProductType.Bundle && BundleStockOptions.HasFlag(BundleStockOptionType.MainStock))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Built once on first read: a ListCollectionView over Parent.Items, sorted by Name and
        /// filtered by StockableProductFilter. The cast throws InvalidCastException if Parent.Items
        /// does not implement the non-generic IList.
        /// </summary>
        public ICollectionView StockTargetProducts
        {
            get
            {
                if (stockableProductsView == null)
                {
                    stockableProductsView = new ListCollectionView((IList)Parent.Items);
                    stockableProductsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    stockableProductsView.Filter = StockableProductFilter;
                }
                return stockableProductsView;
            }
        }
        /// <summary>
        /// Set first in FromSource. The duplicate-name check compares against it by reference, so
        /// the product being edited does not clash with its own name.
        /// </summary>
        public ProductBase Entity { get; set; }


        /// <summary>
        /// Gets or sets the MinutesPerHour.
        /// </summary>
        /// <value>The MinutesPerHour.</value>
        public int MinutesPerHour { get; set; } = 30;
        /// <summary>
        /// Implements IDisplayOrder and is copied straight to and from the entity.
        /// </summary>
        public int DisplayOrder 
        {
            get => displayOrder;
            set => SetProperty(ref displayOrder, value, "DisplayOrder"); 
        }
        #endregion View Model Properties


        #region Private Data
        private int? selectedTax;
        private int displayOrder;
        private int id;
        private string name;
        private string description;
        private decimal price;
        private decimal? cost;
        private int? pointsPrice;
        private int? points;
        private OrderOptionType orderOptions;        
        private PurchaseOptionType purchaseOptions;
        private string barcode;
        private int productGroupId;        
        private decimal stockAlert;
        private int? stockProductId;
        private decimal stockProductAmmount;
        private StockOptionType stockOptions;
        private BundleStockOptionType bundleStockOptions;        
        private ProductType type;
        private DateTime? purchaseStart;
        private DateTime? purchaseEnd;
        private DateTime? useStart;
        private DateTime? useEnd;
        private DateTime createdTime;
        private DateTime? modifiedTime ;
        private PeriodOptionType purchasePeriodOptions;
        private PeriodOptionType usePeriodOptions;
        private int minutes;
        private int useOrder;
        private int? appGroupId;
        private byte[] image;
        private ProductTimeExpirationOptionType expirationOptions;
        private ExpireFromOptionType expireFrom;
        private ExpireAfterType expireAfterType;
        private TimeSpan expireAtDayTime;        
        private List<ProductUserDisallowedViewModel> disallowedUserGroups;
        private List<ProductTimeHostDisallowedViewModel> disallowedHostGroups;
        private List<ProductHostHiddenViewModel> hiddenHostGroups;
        private IEnumerable<ProductUserPriceViewModel> userGroupPrices;
        private IEnumerable<BundleProductUserGroupPriceViewModel> bundledPrices;
        private IEnumerable<DayRange> useRanges;
        private IEnumerable<DayRange> purchaseRanges;
        private int expireAfter = 1;        
        private ICollectionView stockableProductsView;
        private IExecutionChangedAwareCommand addImageCommand;
        private IExecutionChangedAwareCommand removeImageCommand;
        private IExecutionChangedAwareCommand pasteImageCommand;
        private IExecutionChangedAwareCommand copyImageCommand;
        private bool isDeleted;
        #endregion Private Data


        #region Command Handlers

        /// <summary>
        /// Adding an image is always allowed, even when one exists, because the new image replaces
        /// it.
        /// </summary>
        private bool OnCanAddImageCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Opens a file dialog, decodes the chosen file, resizes it to the default size, re-encodes
        /// it as PNG and assigns Image. If the dialog is cancelled, Image is left as it was. A file
        /// that cannot be read or decoded is traced rather than shown. The finally block refreshes
        /// can-execute so the remove and copy commands follow the new Image.
        /// </summary>
        private void OnAddImageCommand(object param)
        {
            try
            {
                var openFileDialog = new OpenFileDialog()
                {
                    CheckFileExists = true,
                    DefaultExt = ".jpg",
                    Filter = "PNG|*.png|JPEG|*.jpg|BMP|*.bmp|(*.*)|*.*"
                };

                // ShowDialog returns a nullable bool; GetValueOrDefault treats null as a cancel.
                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    var newImage = Imaging.CreateImage(File.ReadAllBytes(openFileDialog.FileName), DEFAULT_PRODUCT_IMAGE_WIDTH, DEFAULT_PRODUCT_IMAGE_HEIGHT, false);
                    var data = Imaging.GetEncodedImageData(newImage, ".png");

                    Image = data;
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
        /// Remove and copy are only allowed while an image is present.
        /// </summary>
        private bool OnCanRemoveImageCommand(object param)
        {
            return Image != null;
        }

        private void OnRemoveImageCommand(object param)
        {
            Image = null;
            ResetCommands();
        }

        private bool OnCanPasteImageCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Prefers the clipboard's PNG format over its generic image format. The PNG stream's bytes
        /// are used as they are, while a generic image is first encoded as JPEG bytes. Either way
        /// the bytes are then resized and re-encoded as PNG, so a successful paste leaves Image as
        /// a PNG. Any failure is traced and Image is left untouched.
        /// </summary>
        private void OnPasteImageCommand(object param)
        {
            try
            {
                if (Clipboard.ContainsData("PNG") || Clipboard.ContainsImage())
                {
                    byte[] data = null;
                    if (Clipboard.ContainsData("PNG"))
                    {
                        // If the PNG entry is not a MemoryStream, pngStream is null and the Bitmap
                        // constructor throws, which sends the paste to the catch block. Data that
                        // does not decode as an image also makes the constructor throw.
                        var pngStream = Clipboard.GetData("PNG") as MemoryStream;

                        var bmp = new Bitmap(pngStream);
                        data = pngStream.ToArray();
                    }
                    else if (Clipboard.ContainsImage())
                        data = Imaging.GetEncodedImageData(Clipboard.GetImage(), ".jpg");

                    // The null check covers the case where neither branch produced bytes.
                    if (data != null)
                    {
                        var img = Imaging.CreateImage(data, DEFAULT_PRODUCT_IMAGE_WIDTH, DEFAULT_PRODUCT_IMAGE_HEIGHT, false);
                        Image = Imaging.GetEncodedImageData(img, ".png");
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

        private bool OnCanCopyImageCommand(object param)
        {
            return Image != null;
        }

        /// <summary>
        /// Clears the clipboard, decodes Image and re-saves it as PNG into a stream. It then puts
        /// that stream under the PNG format, and a bitmap built by Imaging.BitmapImageFromByte
        /// under DataFormats.Bitmap, into a single DataObject. Programs that read either format can
        /// then paste the image. Only COMException, which the clipboard calls can raise, is caught
        /// here.
        /// </summary>
        private void OnCopyImageCommand(object param)
        {
            try
            {
                Clipboard.Clear();
                using (var sourceStream = new MemoryStream(Image))
                {
                    using (var destStream = new MemoryStream())
                    {
                        var bmp = new Bitmap(sourceStream);

                        bmp.Save(destStream, ImageFormat.Png);

                        var dataObject = new DataObject();
                        dataObject.SetData("PNG", destStream, false);
                        dataObject.SetData(DataFormats.Bitmap, Imaging.BitmapImageFromByte(Image), false);

                        // The second argument true keeps the data on the clipboard after this
                        // application exits.
                        Clipboard.SetDataObject(dataObject, true);
                    }
                }
            }
            catch (COMException ex)
            {
                TraceWriter.TraceException(ex);
            }
            finally
            {
                ResetCommands();
            }
        }

        #endregion Command Handlers


        #region Private Methods
        /// <summary>
        /// Runs after the attribute-based validation of a property and adds the rules that span
        /// several fields. Each branch matches one property name, so only that property's extra
        /// rules are applied.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);

            if (propertyName == "Barcode")
            {
                // Barcode errors are cleared and then re-added only when ScanBarcode is set and
                // the barcode is empty. Otherwise an empty barcode is valid.
                RemoveError(propertyName);
                if (OrderOptions.HasFlag(OrderOptionType.ScanBarcode) && string.IsNullOrEmpty(Barcode))
                {
                    AddError(propertyName, LocalizationService.Loc("VE_BARCODE_IS_REQUIRED"));
                }
            }

            if (propertyName == "Minutes")
            {
                // Minutes only applies to time products. For any other type its Range error,
                // triggered by the default 0, is removed.
                if (Type != ProductType.Time)
                    RemoveError(propertyName);
            }

            if (propertyName == "Name")
            {
                // The name is compared case-insensitively against every product in Parent.Items
                // whose Entity is a different object. For example, "Coffee" clashes with an
                // existing "coffee".
                if (Parent.Items.Where(x => string.Compare(x.Name, Name, true) == 0 && x.Entity != Entity).Any())
                {
                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }
            }

            if (propertyName == "StockProductAmmount")
            {
                // When the stock is not redirected to another product, meaning either Stock or
                // DifferentTarget is missing, errors on both the amount and the target id are
                // cleared and announced. Fields that are not in use then do not block saving.
                if (!StockOptions.HasFlag(StockOptionType.DifferentTarget) || !StockOptions.HasFlag(StockOptionType.Stock))
                {
                    RemoveError("StockProductAmmount");
                    RaiseErrorsChanged("StockProductAmmount");

                    RemoveError("StockProductId");
                    RaiseErrorsChanged("StockProductId");
                }
            }
        }

        /// <summary>
        /// Reacts after the base change handling. A change to StockOptions decides whether the
        /// stock target fields are validated or cleared, and a change to OrderOptions revalidates
        /// Barcode.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            if (args.PropertyName == "StockOptions")
            {
                // With both flags set, both fields are validated again. This brings back the
                // Required error on StockProductId when no target is chosen.
                if (StockOptions.HasFlag(StockOptionType.DifferentTarget) && StockOptions.HasFlag(StockOptionType.Stock))
                {
                    ValidateProperty(StockProductAmmount, "StockProductAmmount");
                    ValidateProperty(StockProductId, "StockProductId");
                }
                else
                {
                    RemoveError("StockProductAmmount");
                    RaiseErrorsChanged("StockProductAmmount");

                    RemoveError("StockProductId");
                    RaiseErrorsChanged("StockProductId");
                }
            }

            if (args.PropertyName == "OrderOptions")
            {
                ValidateProperty(Barcode, "Barcode");
            }
        }

        /// <summary>
        /// Re-evaluates the can-execute state of all four image commands. Reading each property
        /// creates its command if it does not exist yet.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            AddImageCommand?.RaiseCanExecuteChanged();
            CopyImageCommand?.RaiseCanExecuteChanged();
            RemoveImageCommand?.RaiseCanExecuteChanged();
            PasteImageCommand?.RaiseCanExecuteChanged();
        }

        #endregion Private Methods

        #region Private Members
        /// <summary>
        /// Decides which products can be chosen as a stock target. It rejects deleted products,
        /// this product itself, products with no stock, products that draw stock from another
        /// product, and bundles. As a result a chosen target never redirects stock further.
        /// </summary>
        private bool StockableProductFilter(object item)
        {
            var product = item as ProductEditProxyViewModel;
            if (product.IsDeleted)
                return false;

            if (product.Id == Id)
                return false;

            if (!product.StockOptions.HasFlag(StockOptionType.Stock))
                return false;

            if (product.StockOptions.HasFlag(StockOptionType.DifferentTarget))
                return false;

            if (product.Type == ProductType.Bundle)
                return false;
                
            return true;
        }

        #endregion Private Members

        /// <summary>
        /// Copies an entity into the view model. It must run after the MEF imports, because it uses
        /// Parent, EntityLocator, the child view models and CompositionService. The order of
        /// assignments matters because setters trigger validation. OrderOptions is set after
        /// Barcode, so Barcode is checked against the loaded options.
        /// </summary>
        public void FromSource(ProductBase source)
        {
            // A null source throws ArgumentNullException before any state changes. Entity is
            // assigned first so that the Name check can exclude this product.
            Entity = source ?? throw new ArgumentNullException(nameof(source));
            Id = source.Id;
            Name = source.Name;
            Description = source.Description;
            Barcode = source.Barcode;
            Cost = source.Cost;
            IsDeleted = source.IsDeleted;
            OrderOptions = source.OrderOptions;
            ProductGroupId = source.ProductGroupId;
            PurchaseOptions = source.PurchaseOptions;
            StockOptions = source.StockOptions;
            StockAlert = source.StockAlert;
            StockProductId = source.StockProductId;
            StockProductAmmount = source.StockProductAmount;
            CreatedTime = source.CreatedTime;
            MofiedTime = source.ModifiedTime;
            DisplayOrder = source.DisplayOrder;

            // Purchase Period
            if (source.Period != null)
            {
                // Runs only when the entity has a Period. Without one, the purchase fields keep
                // their defaults and PurchaseRanges stays null.
                PurchasePeriodOptions = source.Period.Options;
                PurchaseStart = source.Period.StartDate;
                PurchaseEnd = source.Period.EndDate;

                // Each entity day becomes a DayRange whose TimeRanges keep the start and end
                // second of the day.
                var purchaseRanges = source.Period.Days.Select(x => new DayRange(x.Day, x.Times.Select(y => new TimeRange(y.StartSecond ,y.EndSecond))))
                    .ToList();

                PurchaseRanges = purchaseRanges;
            }

            // Assign User Prices
            var userGroupPrices = new List<ProductUserPriceViewModel>();
            // Builds one price row per user group listed by EntityLocator. Groups without an
            // entity price get a new row that carries the group and product ids. Entity prices for
            // groups that are not in the locator are dropped. SingleOrDefault throws if the entity
            // has two prices for the same group.
            foreach (var userGroup in EntityLocator.UserGroups)
            {
                // Check if there a product user price for this user
                var prodPrice = source.UserGroupPrices.Where(x => x.UserGroupId == userGroup.Value).SingleOrDefault();

                ProductUserPriceViewModel m;
                if (prodPrice != null)
                {
                    m = new ProductUserPriceViewModel(prodPrice);
                }
                else
                {
                    m = new ProductUserPriceViewModel();
                    m.UserGroupId = userGroup.Value;
                    m.ProductId = source.Id;
                }
                m.UserGroupName = userGroup.DisplayValue;

                userGroupPrices.Add(m);
            }
            UserGroupPrices = userGroupPrices;

            // Follows the same pattern for disallowed user groups: an entity row is wrapped when
            // one exists, otherwise a new row is created with the ids. Each row gets the group's
            // display name.
            foreach (var userGroup in EntityLocator.UserGroups)
            {
                var disallowedUserGroup = source.DisallowedUserGroups
                    .Where(x => x.UserGroupId == userGroup.Value)
                    .SingleOrDefault();

                ProductUserDisallowedViewModel n = null;
                if (disallowedUserGroup == null)
                {
                    n = new ProductUserDisallowedViewModel
                    {
                        ProductId = source.Id,
                        UserGroupId = userGroup.Value,
                    };
                }
                else
                {
                    n = new ProductUserDisallowedViewModel(disallowedUserGroup);
                }

                n.UserGroupName = userGroup.DisplayValue;

                DisallowedUserGroups.Add(n);
            }

            // Builds one hidden-host row per host group, covering every product type.
            // SingleOrDefault again throws on duplicate entity rows for the same group.
            foreach (var hostGroup in EntityLocator.HostGroups)
            {
                var hiddenHostGroup = source.HiddenHostGroups
                    .Where(x => x.HostGroupId == hostGroup.Value)
                    .SingleOrDefault();

                ProductHostHiddenViewModel hiddenHost = null;
                if (hiddenHostGroup == null)
                {
                    hiddenHost = new ProductHostHiddenViewModel
                    {
                        ProductId = source.Id,
                        HostGroupId = hostGroup.Value,
                    };
                }
                else
                {
                    hiddenHost = new ProductHostHiddenViewModel(hiddenHostGroup);
                }

                hiddenHost.HostGroupName = hostGroup.DisplayValue;

                HiddenHostGroups.Add(hiddenHost);
            }

            // Assing taxes
            SelectedTax = source.Taxes
                .Where(a => a.IsEnabled)
                .OrderBy(x => x.UseOrder)
                .Select(a => (int?)a.TaxId)
                .FirstOrDefault();

            // SelectedTax above is the first enabled tax in UseOrder, or null when none is
            // enabled. Every entity tax is then added to TaxesViewModel in UseOrder, with its name
            // and value taken from the locator. Taxes whose id is unknown to the locator are
            // skipped.
            foreach (var productTax in source.Taxes.OrderBy(x => x.UseOrder))
            {
                var propTax = new ProductTaxViewModel(productTax);

                var tax = EntityLocator.Taxes.Where(x => x.Value == productTax.TaxId)
                        .SingleOrDefault();
                if (tax != null)
                {
                    propTax.Name = tax.DisplayValue;
                    propTax.Value = tax.Entity.Value;
                    this.TaxesViewModel.Add(propTax);
                }
            }

            
            // Assign type specific properties and assignments
            if (source is ProductTime prodTime)
            {
                // Type is set before Minutes so that the Minutes validation already sees a time
                // product and keeps its Range error.
                Type = ProductType.Time;

                Minutes = prodTime.Minutes;
                AppGroupId = prodTime.AppGroupId;
                UseOrder = prodTime.UseOrder;
                ExpireAfterType = prodTime.ExpireAfterType;
                // Non-positive values are raised to 1. For example, 0 or -3 from the entity
                // becomes 1, which satisfies the Range on ExpireAfter.
                ExpireAfter = prodTime.ExpiresAfter <= 0 ? 1 : prodTime.ExpiresAfter;
                ExpirationOptions = prodTime.ExpirationOptions;
                ExpireFromOptions = prodTime.ExpireFromOptions;
                ExpireAtDayTime = TimeSpan.FromMinutes(prodTime.ExpireAtDayTimeMinute);

                // The entity's disallowed rows are keyed by HostGroupId, and ToDictionary throws
                // on duplicates. One row is then made per locator host group. A group with no
                // entity row gets Id 0 and IsDisallowed false.
                var disallowed = prodTime.DisallowedHostsGroup.ToDictionary(x => x.HostGroupId, y => y);
                EntityLocator.HostGroups.ToList()
                    .ForEach(hostGroup =>
                    {
                        var disallowHost = new ProductTimeHostDisallowedViewModel
                        {
                            ProductTimeId = source.Id,
                            HostGroupId = hostGroup.Value,
                            HostGroupName = hostGroup.DisplayValue,
                            Id = disallowed.ContainsKey(hostGroup.Value) ? disallowed[hostGroup.Value].Id : 0,
                            IsDisallowed = disallowed.ContainsKey(hostGroup.Value) ? disallowed[hostGroup.Value].IsDisallowed : false
                        };

                        DisallowedHostGroups.Add(disallowHost);
                    });

                var usePeriod = prodTime.UsePeriod;
                // Runs only when the time product has a UsePeriod. Otherwise the use period fields
                // keep their defaults and UseRanges stays null.
                if (usePeriod != null)
                {
                    UsePeriodOptions = usePeriod.Options;
                    UseStart = usePeriod.StartDate;
                    UseEnd = usePeriod.EndDate;

                    var useRanges = usePeriod.Days
                        .Select(x => new DayRange(x.Day, x.Times.Select(y => new TimeRange(y.StartSecond, y.EndSecond)).ToList()))
                        .ToList();

                    UseRanges = useRanges;
                }
            }

            // Assign Bundle properties
            if (source is ProductBundle prodBundle)
            {
                // Setting Type here raises IsBundleProduct. The bundle options and bundled items
                // are then loaded into BundleViewModel.
                Type = ProductType.Bundle;

                BundleStockOptions = prodBundle.BundleStockOptions;
                BundleViewModel.ProductBundleId = prodBundle.Id;
                // Maps each bundled entity to a new BundledProductViewModel, created through
                // CompositionService and filled from that entity. The keys are distinct new
                // objects and become BundleViewModel.Items. The values keep the entity, which the
                // price loop below reads from.
                var bundledProducts = prodBundle.BundledProducts.ToDictionary(
                    x =>
                    {
                        var bundledProductViewModel = CompositionService.GetExportedValue<BundledProductViewModel>();
                        bundledProductViewModel.FromSource(x);
                        return bundledProductViewModel;
                    },
                    y => y);
                BundleViewModel.Items = new ObservableCollection<BundledProductViewModel>(bundledProducts.Keys);

                // Creates one price group per user group. The loop below adds one row to each
                // group for every bundled product, giving user groups times bundled products rows
                // in total.
                BundledPrices = EntityLocator.UserGroups
                    .Select(userGroup => new BundleProductUserGroupPriceViewModel
                    {
                        LocalizationService = LocalizationService,
                        UserGroupId = userGroup.Value,
                        UserGroupName = userGroup.DisplayValue
                    })
                    .ToList();

                foreach (var userPrice in BundledPrices)
                {
                    foreach (var bundledProduct in bundledProducts)
                    {
                        var bp = bundledProduct.Value;
                        // Looks up the entity price for this user group and bundled product. When
                        // none exists, a new price carrying both ids is used, so every combination
                        // has a row.
                        var price = bp.UserPrices.Where(x => x.UserGroupId == userPrice.UserGroupId && x.BundleProductId == bundledProduct.Value.Id).SingleOrDefault();
                        if (price == null)
                        {
                            price = new BundleProductUserPrice
                            {
                                UserGroupId = userPrice.UserGroupId,
                                BundleProductId = bp.Id
                            };
                        }

                        var item = new BundleProductUserPriceViewModel
                        {
                            BundleProduct = bundledProduct.Key
                        };

                        userPrice.Add(item);
                        item.FromSource(price);
                    }
                }
            }

            // Points, Price and PointsPrice are set last. Image takes the first entity image, or
            // null when the entity has none.
            Points = source.Points;
            Price = source.Price;
            PointsPrice = source.PointsPrice;

            Image = source.Images
                .Select(image => image.Image)
                .FirstOrDefault();
        }
        
        /// <summary>
        /// Builds a new entity on every call, choosing ProductTime, ProductBundle or Product from
        /// Type. Each child row gets this Id as its owning product id, and all the common fields
        /// are copied afterwards.
        /// </summary>
        public ProductBase ToSource()
        {
            ProductBase prod = null;
            // ExpireAtDayTime is truncated to whole minutes. For example, 07:30:45 gives 450.
            if (this.Type == ProductType.Time)
            {
                var productTime = new ProductTime()
                {
                    Minutes = Minutes,
                    AppGroupId = AppGroupId,
                    ExpireAfterType = ExpireAfterType,
                    ExpiresAfter = ExpireAfter,
                    ExpireAtDayTimeMinute = (int)ExpireAtDayTime.TotalMinutes,
                    ExpirationOptions = ExpirationOptions,
                    ExpireFromOptions = ExpireFromOptions,
                    UseOrder = UseOrder,
                };

                // Every disallowed host row, allowed or not, is converted and then stamped with
                // this product's Id as ProductTimeId.
                productTime.DisallowedHostsGroup.UnionWith(DisallowedHostGroups.Select(x => x.ToSource()).ToList());
                foreach (var disalowedHost in productTime.DisallowedHostsGroup)
                {
                    disalowedHost.ProductTimeId = Id;
                }

                // The use period reuses the product Id as its own Id, and each day below points to
                // it through ProductTimePeriodId.
                var useTime = new ProductTimePeriod()
                {
                    Id = this.Id,
                    StartDate = this.UseStart,
                    EndDate = this.UseEnd,
                    Options = this.UsePeriodOptions
                };
                // When UseRanges is null, the use period is written with no days.
                if (UseRanges != null)
                {
                    foreach (var range in UseRanges)
                    {
                        var dayPeriod = new ProductTimePeriodDay
                        {
                            ProductTimePeriodId = useTime.Id,
                            Day = range.Day
                        };
                        dayPeriod.Times.UnionWith(
                            range.Ranges.Select(x => new ProductTimePeriodDayTime { StartSecond = x.StartSecond, EndSecond = x.EndSecond })
                            );

                        useTime.Days.Add(dayPeriod);
                    }
                }

                productTime.UsePeriod = useTime;

                prod = productTime;
            }
            else if (this.Type == ProductType.Bundle)
            {
                var productBundle = new ProductBundle()
                {
                    BundleStockOptions = this.BundleStockOptions
                };

                // Each BundledProductViewModel becomes a bundled entity owned by this Id. Its
                // prices are collected from every BundledPrices group whose row references that
                // exact view model object, the one FromSource created, and are matched by
                // reference.
                foreach (var item in BundleViewModel.Items.ToList())
                {
                    var bundler = item.ToSource();
                    bundler.ProductBundleId = this.Id;
                    var userPrice = BundledPrices
                        .SelectMany(x => x.Items)
                        .Where(x => x.BundleProduct == item)
                        .Select(y => y.ToSource());
                    bundler.UserPrices.UnionWith(userPrice);

                    productBundle.BundledProducts.Add(bundler);
                }

                prod = productBundle;
            }
            else
            {
                // Every type other than Time and Bundle becomes a plain Product.
                prod = new Product();
            }

            prod.Id = Id;
            prod.Name = Name;
            prod.Description = Description;
            prod.Price = Price;
            prod.Cost = Cost;
            prod.OrderOptions = OrderOptions;
            prod.PurchaseOptions = PurchaseOptions;
            prod.Points = Points;
            prod.PointsPrice = PointsPrice;
            prod.Barcode = Barcode;
            prod.IsDeleted = IsDeleted;
            prod.ProductGroupId = ProductGroupId;
            prod.StockAlert = StockAlert;
            prod.StockOptions = StockOptions;
            prod.StockProductId = StockProductId;
            prod.StockProductAmount = StockProductAmmount;
            prod.CreatedTime = CreatedTime;
            prod.ModifiedTime = MofiedTime;
            prod.DisplayOrder = DisplayOrder;
            // The user prices, disallowed user groups and hidden host groups are converted one row
            // each, including rows FromSource created with default values.
            prod.UserGroupPrices.UnionWith(UserGroupPrices.Select(x => x.ToSource()));
            prod.DisallowedUserGroups.UnionWith(DisallowedUserGroups.Select(x => x.ToSource()));
            prod.HiddenHostGroups.UnionWith(HiddenHostGroups.Select(x => x.ToSource()));
            // Purchase Times
            var purchasePeriod = new ProductPeriod()
            {
                Id = prod.Id,
                StartDate = PurchaseStart,
                EndDate = PurchaseEnd,
                Options = PurchasePeriodOptions,
            };
            // A purchase period is always attached, using the product Id, even when the source had
            // none. Without PurchaseRanges it has no days.
            if (PurchaseRanges != null)
            {
                foreach (var range in PurchaseRanges)
                {
                    var dayPeriod = new ProductPeriodDay
                    {
                        ProductPeriodId = purchasePeriod.Id,
                        Day = range.Day
                    };
                    dayPeriod.Times.UnionWith(
                        range.Ranges.Select(x => new ProductPeriodDayTime { StartSecond = x.StartSecond, EndSecond = x.EndSecond })
                        );
                    purchasePeriod.Days.Add(dayPeriod);
                }
            }

            prod.Period = purchasePeriod;

            // Assign Taxes
            prod.Taxes.UnionWith(TaxesViewModel.Items.Select(
                        x => x.ToSource()
                    ));
            // First every tax from TaxesViewModel is disabled and stamped with this Id. The block
            // below then enables only the selected one.
            prod.Taxes.ToList().ForEach(productTax =>
                    {
                        productTax.ProductId = Id;
                        productTax.IsEnabled = false;
                    });

            // Assign Selected tax
            if (SelectedTax.HasValue)
            {
                // The first tax whose TaxId matches SelectedTax is enabled, and a new tax is added
                // if it is not in the list. For example, with taxes 3 and 7, SelectedTax 7 enables
                // 7 and leaves 3 disabled, while SelectedTax 9 adds tax 9 as enabled.
                var desiredTax = prod.Taxes.Where(a => a.TaxId == SelectedTax.Value)
                    .FirstOrDefault();

                if (desiredTax == null)
                {
                    desiredTax = new ProductTax
                    {
                        TaxId = SelectedTax.Value
                    };
                    prod.Taxes.Add(desiredTax);
                }

                desiredTax.IsEnabled = true;
                desiredTax.ProductId = Id;
            }

            // Assign Images
            if (Image != null)
            {
                // When Image is set, it becomes the product's only image. When Image is null, no
                // image is added.
                prod.Images.Clear();

                prod.Images.Add(
                    new ProductImage
                    {
                        Image = Image,
                        ProductId = Id
                    });
            }

            return prod;
        }


        /// <summary>
        /// MEF calls this once every import is set. It links the imported bundle view model back to
        /// this product.
        /// </summary>
        public void OnImportsSatisfied()
        {
            BundleViewModel.Parent = this;
        }
    }
}
