/*
 * Backs the hosts screen: a selectable host list with three filtered collection views (in use,
 * free, out of order), a layout-group list, view-type and layout flags, and resize grips on the
 * host tiles of the graphical overview. While the overview is shown and the layout is unlocked,
 * each realized item container in the main view's host list box gets a ResizingAdorner. Dragging
 * its corner thumb resizes the tile, raises LayoutChanging on each move and raises LayoutChanged
 * when the drag ends. Locking the layout removes the grips again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel;
using System.Linq;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export(typeof(HostsViewModel))]
    public class HostsViewModel : SelectViewModelBaseOfType<IManagerHostViewModel, SharedLib.Views.IView>
    {
        #region Events

        /// <summary>
        /// LayoutChanging fires repeatedly during a grip drag and LayoutChanged once when the drag
        /// finishes; both use this view model as sender.
        /// </summary>
        public event EventHandler LayoutChanged;
        public event EventHandler LayoutChanging;
        #endregion

        #region Fields

        private HostsViewType currentViewType = HostsViewType.Overview;
        private IEnumerable<IMenuItemViewModel> binders;
        private bool isLayoutLocked;
        private bool isSnappingToGrid;
        private BitmapImage layoutImage;
        private IExecutionChangedAwareCommand editCommand;
        private double hostWidth;
        private double hostHeight;

        /// <summary>
        /// Backing fields for InUse, Free and OutOfOrder; they stay null until assigned, which
        /// OnRefresh allows for.
        /// </summary>
        private ICollectionView IN_USE_COLLECTION_VIEW;
        private ICollectionView FREE_COLLECTION_VIEW;
        private ICollectionView OUT_OF_ORDER_COLLECTION_VIEW;
        #endregion

        #region Constructors

        public HostsViewModel()
        {

        }
        #endregion

        #region Properties

        [Import]
        public HostLayoutGroupViewModel LayoutGroups { get; private set; }

        /// <summary>
        /// AdornItems and UnadornItems reach into this view's graphical_view._hosts_listbox, so the
        /// view must be imported before either runs.
        /// </summary>
        [Import(typeof(HostsMainView))]
        public HostsMainView HostsMainView { get; set; }

        public ICollectionView InUse
        {
            get => IN_USE_COLLECTION_VIEW;
            set => SetProperty(ref IN_USE_COLLECTION_VIEW, value);
        }

        public ICollectionView Free
        {
            get => FREE_COLLECTION_VIEW;
            set => SetProperty(ref FREE_COLLECTION_VIEW, value);
        }

        public ICollectionView OutOfOrder
        {
            get => OUT_OF_ORDER_COLLECTION_VIEW;
            set => SetProperty(ref OUT_OF_ORDER_COLLECTION_VIEW, value);
        }

        public IExecutionChangedAwareCommand EditCommand { get => editCommand; set => SetProperty(ref editCommand, value); }

        public IEnumerable<IMenuItemViewModel> Binders { get => binders; set => SetProperty(ref binders, value); }

        public bool IsLayoutLocked { get => isLayoutLocked; set => SetProperty(ref isLayoutLocked, value); }

        public bool IsSnappingToGrid { get => isSnappingToGrid; set => SetProperty(ref isSnappingToGrid, value); }

        public BitmapImage LayoutImage { get => layoutImage; set => SetProperty(ref layoutImage, value); }

        public HostsViewType CurrentViewType { get => currentViewType; set => SetProperty(ref currentViewType, value); }

        public double HostWidth { get => hostWidth; set => SetProperty(ref hostWidth, value); }

        public double HostHeight { get => hostHeight; set => SetProperty(ref hostHeight, value); }
        #endregion

        #region Methods

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // Passes the command reset on to the Binders menu items as well.
            Binders.BinderRaiseExecChanged();
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            // After a refresh in the overview with an unlocked layout the grips are rebuilt.
            // Because AdornItems removes existing ones first, repeated refreshes leave one grip
            // per tile.
            if (CurrentViewType == HostsViewType.Overview)
            {
                if (!IsLayoutLocked)
                {
                    AdornItems();
                }
            }

            // Refresh re-runs each view's filter and sort; any of the three may still be
            // unassigned.
            InUse?.Refresh();
            Free?.Refresh();
            OutOfOrder?.Refresh();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            if (args.PropertyName == nameof(IsLayoutLocked))
            {
                // NewValue carries the new IsLayoutLocked value: true removes the grips, false
                // adds them.
                if ((bool)args.NewValue)
                {
                    UnadornItems();
                }
                else
                {
                    AdornItems();
                }
            }
        }

        public void RaiseLayoutChanging()
        {
            LayoutChanging?.Invoke(this, new EventArgs());
        }

        public void RaiseLayoutChanged()
        {
            LayoutChanged?.Invoke(this, new EventArgs());
        }

        private void AdornItems()
        {
            // Clearing first keeps one grip per container and drops the earlier handler
            // subscriptions.
            UnadornItems();

            var list = HostsMainView.graphical_view._hosts_listbox;

            foreach (var item in list.Items)
            {
                // ContainerFromItem returns null for items whose container has not been generated,
                // and the pattern match skips those items.
                if (list.ItemContainerGenerator.ContainerFromItem(item) is UIElement container)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(container);

                    // GetAdornerLayer returns null when no adorner layer exists above the
                    // container, and that item then gets no grip.
                    if (layer == null)
                    {
                        continue;
                    }

                    ResizingAdorner adorner = new ResizingAdorner(container);
                    layer.Add(adorner);
                    layer.DataContext = item;
                    // Every drag step calls RaiseLayoutChanging and the end of the drag calls
                    // RaiseLayoutChanged; UnadornItems detaches these same handlers.
                    adorner.DragThumb.DragDelta += OnAdornerDragDelta;
                    adorner.DragThumb.DragCompleted += OnAdornerDragCompleted;
                    // Update makes the layer lay out and redraw so the new grip shows at once.
                    layer.Update();
                }
            }
        }

        private void UnadornItems()
        {
            var list = HostsMainView.graphical_view._hosts_listbox;
            
            foreach (var item in list.Items)
            {
                if (list.ItemContainerGenerator.ContainerFromItem(item) is UIElement container)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(container);

                    if (layer != null)
                    {
                        var adorners = layer.GetAdorners(container);

                        if (adorners != null)
                        {
                            // Only ResizingAdorner instances are removed, and other adorners on
                            // the container stay. Handlers are detached before removal so removed
                            // grips no longer raise layout events or keep this view model
                            // referenced through the thumb.
                            adorners
                                .OfType<ResizingAdorner>()
                                .ToList()
                                .ForEach(x =>
                                {
                                    x.DragThumb.DragCompleted -= OnAdornerDragCompleted;
                                    x.DragThumb.DragDelta -= OnAdornerDragDelta;
                                    layer.Remove(x);
                                });
                        }
                    }
                }
            }
        }

        private void OnAdornerDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            RaiseLayoutChanging();
        }

        private void OnAdornerDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            RaiseLayoutChanged();
        }
        #endregion
    }

    /// <summary>
    /// Adorner that overlays a host tile with a thin border and a 16 by 16 corner thumb. Dragging
    /// the thumb changes the adorned element's Width and Height, bounded below by the thumb's
    /// desired size and above, through MaxWidth and MaxHeight, by the parent's actual size.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        #region Fields

        private System.Windows.Controls.Primitives.Thumb dragThumb;
        private System.Windows.Controls.Border border;
        private VisualCollection visualChildren;
        #endregion

        #region Constructors

        public ResizingAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Children in this collection are drawn only because VisualChildrenCount and
            // GetVisualChild below expose it to WPF.
            visualChildren = new VisualCollection(this);

            BuildAdornerCorner(ref this.dragThumb, System.Windows.Input.Cursors.SizeNWSE);
            // The adorner's own resize handler is attached first; HostsViewModel adds its layout
            // handlers to the same thumb through DragThumb.
            dragThumb.DragDelta += HandleBottomRight;
        }
        #endregion

        #region Properties

        public System.Windows.Controls.Primitives.Thumb DragThumb => this.dragThumb;
        #endregion

        #region Methods

        private void HandleBottomRight(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs args)
        {
            // Only a FrameworkElement has Width and Height to set, and the sender must be the
            // thumb, whose desired size is the lower bound.
            if (!(AdornedElement is FrameworkElement adornedElement))
            {
                return;
            }

            if (!(sender is System.Windows.Controls.Primitives.Thumb thumb))
            {
                return;
            }

            // Auto-sized elements have NaN Width or Height, and NaN plus a drag change stays NaN,
            // so they are pinned to their desired size before the change is added.
            EnforceSize(adornedElement);

            // Example: a width of 120, a drag of -110 and a thumb 16 wide give max(10, 16) = 16,
            // so the tile never shrinks below the grip.
            var width = Math.Max(adornedElement.Width + args.HorizontalChange, thumb.DesiredSize.Width);
            var height = Math.Max(args.VerticalChange + adornedElement.Height, thumb.DesiredSize.Height);

            adornedElement.Width = width;
            adornedElement.Height = height;
        }

        private void BuildAdornerCorner(ref System.Windows.Controls.Primitives.Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
        {
            // Returning early when a thumb already exists keeps a single thumb and border per
            // adorner.
            if (cornerThumb != null)
            {
                return;
            }

            cornerThumb = new System.Windows.Controls.Primitives.Thumb();
            border = new System.Windows.Controls.Border();

            cornerThumb.Cursor = customizedCursor;
            cornerThumb.Height = cornerThumb.Width = 16;
            // The negative top and left margin, together with border lines only on the right and
            // bottom, draws the grip as a corner mark.
            cornerThumb.Margin = new Thickness(-16, -16, 0, 0);
            cornerThumb.BorderBrush = Brushes.Gray;
            cornerThumb.BorderThickness = new Thickness(0, 0, 2, 2);
            cornerThumb.Opacity = 1;
            cornerThumb.Padding = new Thickness(0);
            cornerThumb.Background = Brushes.Transparent;
            border.Opacity = .5;
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Gray;
            visualChildren.Add(border);
            // The border is added before the thumb, so the thumb is drawn on top of it.
            visualChildren.Add(cornerThumb);
        }

        private void EnforceSize(FrameworkElement adornedElement)
        {
            // Equals is used because NaN == NaN is false, while double.Equals treats NaN as equal
            // to itself.
            if (adornedElement.Width.Equals(Double.NaN))
            {
                adornedElement.Width = adornedElement.DesiredSize.Width;
            }

            if (adornedElement.Height.Equals(Double.NaN))
            {
                adornedElement.Height = adornedElement.DesiredSize.Height;
            }

            if (!(adornedElement.Parent is FrameworkElement parent))
            {
                return;
            }

            // Caps the size at the parent's current rendered size so a drag cannot push the tile
            // beyond it; if the parent is not a FrameworkElement, no cap is set.
            adornedElement.MaxHeight = parent.ActualHeight;
            adornedElement.MaxWidth = parent.ActualWidth;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;

            double adornerWidth = this.DesiredSize.Width;
            double adornerHeight = this.DesiredSize.Height;

            // The thumb's rectangle is centered on the point given by the adorned element's
            // desired width and height, using the adorner's own desired size for the offset and
            // the size; the border is placed at the origin with that same size.
            dragThumb.Arrange(new Rect(desiredWidth - (adornerWidth / 2), desiredHeight - (adornerHeight / 2), adornerWidth, adornerHeight));
            border.Arrange(new Rect(0, 0, adornerWidth, adornerHeight));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Index follows the order of adding: 0 is the border and 1 is the thumb.
            return visualChildren[index];
        }
        #endregion
    }
}
