/*
 * Lays hosts out on a scrollable canvas inside a list box and turns mouse input into selection,
 * moving and rubber-band selection. A press on a host rectangle or on empty space sets flags and
 * records origMouseDownPoint. A move past DragThreshold turns that press into a drag, and the
 * release settles it by fixing the selection, snapping moved hosts to a 72-unit grid, or selecting
 * every host the band touches. Window handlers skip events whose source has a HostViewModelBase
 * data context, leaving those to the rectangle handlers. Scroll offsets and the visible canvas
 * size are tracked so the band matches host coordinates and the view model knows how much space is
 * shown.
 */
namespace Manager.Views
{
	using System;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using Manager.ViewModels;
	using SkinInterfaces;

	[Export]
	public partial class HostMainGraphicalView : UserControl
	{
		#region Properties, Indexers
		/// <summary>
		/// Reads the view model from DataContext on each access, so it follows DataContext changes;
		/// it is null if the context is of another type.
		/// </summary>
		private HostsViewModel Model { get { return this.DataContext as HostsViewModel; } }

		#endregion
		/// <summary>
		/// Distance in device-independent units from the press point that the pointer must exceed
		/// before a press on a host or on empty space becomes a drag.
		/// </summary>
		private static readonly double DragThreshold = 5.0; // Smallest Distance before a drag op occurs

		/// <summary>
		/// Last scroll offsets of the list box's ScrollViewer, set by OnScrollChanged and added to
		/// the band rectangle in ApplyDragSelectionRect.
		/// </summary>
		private double verticalOffset;
		private double horizontalOffset;
		/// <summary>
		/// Press state for the two gestures: the window flags drive rubber-band selection, and the
		/// rectangle flags drive click selection and host moving. origMouseDownPoint is shared by
		/// both and moves forward on each step of a host drag.
		/// </summary>
		private bool isLeftMouseButtonDownOnWindow;
		private bool isDraggingSelectionRect;
		private Point origMouseDownPoint;
		private bool isLeftMouseDownOnRectangle;
		private bool isLeftMouseAndControlDownOnRectangle;
		private bool isDraggingRectangle;
	
		#region Events
        /// <summary>
        /// Raised on every band update, including the first one made from InitDragSelectionRect.
        /// </summary>
        public event EventHandler<EventArgs> IsDraggingRect;
		#endregion

		#region Constructor
		public HostMainGraphicalView()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods


		/// <summary>
		/// Runs on load so the list box's visual tree can be searched; if no ScrollViewer is found,
		/// the offsets stay at zero.
		/// </summary>
		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			var scroll_viewer = this._hosts_listbox.FindDescendants<ScrollViewer>().FirstOrDefault();

			if (scroll_viewer != null)
			{
				scroll_viewer.ScrollChanged += this.OnScrollChanged;
			}
		}

		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			this.verticalOffset = e.VerticalOffset;
			this.horizontalOffset = e.HorizontalOffset;
		}

		/// <summary>
		/// Only width or height changes are pushed into the model, as the canvas's visible size.
		/// </summary>
		private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var canvas = sender as ScrollableCanvasControl;

			if (e.HeightChanged || e.WidthChanged)
			{
				var visible_size = this.GetVisibleSize(canvas);

				this.Model.HostHeight = visible_size.Height;
				this.Model.HostWidth = visible_size.Width;
			}
		}

		/// <summary>
		/// Uses the layout clip bounds when layout clipped the element, so the result is the shown
		/// size rather than the full extent; without a clip it falls back to ActualWidth and
		/// ActualHeight.
		/// </summary>
		private Size GetVisibleSize(FrameworkElement element)
		{
			var clip = LayoutInformation.GetLayoutClip(element)?.Bounds;
			if (!clip.HasValue)
			{
				return new Size(element.ActualWidth, element.ActualHeight);
			}

			return new Size(
				clip.Value.Width,
				clip.Value.Height);
		}

		#region Double Click Control
		/// <summary>
		/// Only left-button double clicks act. The command is queued on the dispatcher, so it runs
		/// after this handler returns, and a missing or disabled EditCommand does nothing.
		/// </summary>
		public void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{ 
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}
			this.Dispatcher.BeginInvoke(
					new Action(
						() =>
						{
							if (this.Model.EditCommand?.CanExecute(null) ?? false)
							{
								this.Model.EditCommand?.Execute(null);
							}

							return;
						}));
		}
		#endregion

		#region Selection
		/// <summary>
		/// Handles a press on a host rectangle. With Control held, toggling waits for mouse-up.
		/// Without Control, an already selected host keeps the whole multi-selection so it can be
		/// dragged as a group, while an unselected host replaces the selection. The mouse is
		/// captured so move and up events keep reaching this rectangle after the pointer leaves it.
		/// </summary>
		private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}

			var fe = (FrameworkElement)sender;
			var host_dto = fe.DataContext;

			this.isLeftMouseDownOnRectangle = true;
			if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
			{
				this.isLeftMouseAndControlDownOnRectangle = true;
			}
			else
			{
				this.isLeftMouseAndControlDownOnRectangle = false;
				if (this._hosts_listbox.SelectedItems.Count == 0)
				{
					this._hosts_listbox.SelectedItems.Add(host_dto);
				}
				else if (!this._hosts_listbox.SelectedItems.Contains(host_dto))
				{
					this._hosts_listbox.SelectedItems.Clear();
					this._hosts_listbox.SelectedItems.Add(host_dto);
				}
			}

			fe.CaptureMouse();
			this.origMouseDownPoint = e.GetPosition(this);
			e.Handled = true;
		}

		/// <summary>
		/// If no drag happened, this finishes the click: with Control the host is toggled in or out
		/// of the selection, and otherwise the selection collapses to this host alone, even when
		/// several were selected.
		/// </summary>
		private void Rectangle_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (this.isLeftMouseDownOnRectangle)
			{
				var fe = (FrameworkElement)sender;
				var host_dto = fe.DataContext;
				if (!this.isDraggingRectangle)
				{
					if (this.isLeftMouseAndControlDownOnRectangle)
					{
						if (this._hosts_listbox.SelectedItems.Contains(host_dto))
						{
							this._hosts_listbox.SelectedItems.Remove(host_dto);
						}
						else
						{
							this._hosts_listbox.SelectedItems.Add(host_dto);
						}
					}
					else
					{
						if (this._hosts_listbox.SelectedItems.Count != 1
						           || this._hosts_listbox.SelectedItem != host_dto)
						{
							this._hosts_listbox.SelectedItems.Clear();
							this._hosts_listbox.SelectedItems.Add(host_dto);
						}
					}
				}

				fe.ReleaseMouseCapture();
				this.isLeftMouseDownOnRectangle = false;
				this.isLeftMouseAndControlDownOnRectangle = false;
				e.Handled = true;
			}

			// After a drag, each selected host can snap to the nearest multiple of 72 using
			// banker's rounding: X 100 gives 1.39, which rounds to 1, so 72; X 180 gives 2.5,
			// which rounds to the even 2, so 144. Then the model is told the layout change is
			// done.
			if (this.isDraggingRectangle)
			{
				if (this.Model.IsSnappingToGrid)
				{
					foreach (HostViewModelBase host in this._hosts_listbox.SelectedItems)
					{
						var temp_x = (decimal)host.X;
						var temp_y = (decimal)host.Y;
						var round_x = Math.Round(temp_x / 72, MidpointRounding.ToEven);
						var round_y = Math.Round(temp_y / 72, MidpointRounding.ToEven);
						round_x = round_x * 72;
						round_y = round_y * 72;

						host.X = (int)round_x;
						host.Y = (int)round_y;
					}
				}

				this.Model.RaiseLayoutChanged();
			}

			this.isDraggingRectangle = false;
		}

		/// <summary>
		/// No moving happens while IsLayoutLocked. Because this return comes first, a press never
		/// becomes a drag then, and mouse-up only handles selection.
		/// </summary>
		private void Rectangle_MouseMove(object sender, MouseEventArgs e)
		{
			if (Model.IsLayoutLocked)
			{
				return;
			}

			if (this.isDraggingRectangle)
			{
				// Each drag step raises RaiseLayoutChanging, moves the hosts by the delta since
				// the previous step, and advances the reference point so deltas do not add up
				// twice.
				this.Model.RaiseLayoutChanging();

				var curMouseDownPoint = e.GetPosition(this);
				var dragDelta = curMouseDownPoint - this.origMouseDownPoint;
				this.origMouseDownPoint = curMouseDownPoint;

				// If any selected host would cross the left or top edge, no host moves this step,
				// so the group keeps its relative layout; for example, hosts at X 3 and X 40 with
				// a delta of -5 both stay put.
				if (this._hosts_listbox.SelectedItems.OfType<HostViewModelBase>().Any(
					x => x.X + dragDelta.X < 0 || x.Y + dragDelta.Y < 0))
				{
					return;
				}

				foreach (HostViewModelBase host in this._hosts_listbox.SelectedItems)
				{
					double x = host.X + dragDelta.X;
					double y = host.Y + dragDelta.Y;

					// only update the item's position if it is within the bounds of the canvas
					//
					if (x >= 0 &&
						y >= 0)
					{
						// Positions are stored as int and the fraction is dropped: X 10 plus a
						// delta of 2.7 becomes 12.
						host.X = (int)x;
						host.Y = (int)y;
					}
				}
			}
			else if (this.isLeftMouseDownOnRectangle)
			{
				// check to see if they are trying to drag
				// if so, start the drag operation
				//
				if (Math.Abs((e.GetPosition(this) - this.origMouseDownPoint).Length) > DragThreshold)
				{
					// The pointer has moved more than DragThreshold from the press point, so later
					// moves shift the selected hosts.
					this.isDraggingRectangle = true;
				}

				e.Handled = true;
			}
		}
		#endregion

		#region Drag Select
		/// <summary>
		/// Handles a press on empty space. A left press outside scroll bars clears the selection,
		/// starts a possible band selection and captures the mouse, so the release is seen even
		/// outside the control. A right press only clears the selection.
		/// </summary>
		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// don't handle if moving rectangle
			//
			var fe = (e.OriginalSource as FrameworkElement);
			if (fe.DataContext is HostViewModelBase)
			{
				return;
			}

			if (e.ChangedButton == MouseButton.Left)
			{
				// don't handle if over a scroll bar
				//
				if ((e.OriginalSource as DependencyObject).VisualUpwardSearch<ScrollBar>() != null)
				{
					return;
				}

				this._hosts_listbox.SelectedItems.Clear();

				this.isLeftMouseButtonDownOnWindow = true;
				this.origMouseDownPoint = e.GetPosition(this);

				// window is capturing mouse to ensure that we get the mouse up event
				//
				this.CaptureMouse();
				e.Handled = true;
			}

			if (e.ChangedButton == MouseButton.Right)
			{
				this._hosts_listbox.SelectedItems.Clear();
			}
		}

		/// <summary>
		/// Handles a release on empty space: a band drag selects the hosts it touched, and the
		/// mouse capture is released here.
		/// </summary>
		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// don't handle if moving rectangle
			//
			var fe = (e.OriginalSource as FrameworkElement);
			if (fe.DataContext is HostViewModelBase)
			{
				return;
			}

			if (e.ChangedButton == MouseButton.Left)
			{
				var applySelection = false;

				// selection rect was being dragged => apply the drag selection rect
				//
				if (this.isDraggingSelectionRect)
				{
					this.isDraggingSelectionRect = false;

					this.ApplyDragSelectionRect();

					e.Handled = true;

					applySelection = true;
				}

				// left mouse button was pressed on window
				//
				if (this.isLeftMouseButtonDownOnWindow)
				{
					this.isLeftMouseButtonDownOnWindow = false;

					// release mouse capture
					//
					this.ReleaseMouseCapture();

					e.Handled = true;
				}

				// Without a band, a click on empty space ends with nothing selected.
				if (!applySelection)
				{
					this._hosts_listbox.SelectedItems.Clear();
				}
			}
		}

		/// <summary>
		/// Before the threshold is passed nothing is drawn. Once it is passed, the band is shown
		/// and then resized on each move from the fixed press point.
		/// </summary>
		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			// don't handle if moving rectangle
			//
			var fe = (e.OriginalSource as FrameworkElement);
			if (fe.DataContext is HostViewModelBase)
			{
				return;
			}

			if (this.isDraggingSelectionRect)
			{
				// update the dragged selection area
				//
				var curContentPoint = e.GetPosition(this);
				this.UpdateDragSelectionRect(this.origMouseDownPoint, curContentPoint);

				e.Handled = true;
			}
			else if (this.isLeftMouseButtonDownOnWindow)
			{
				// here, the left mouse button is down, but not yet dragging
				// => need to determine if the mouse has been dragged beyond
				// the threshold where it will initiate a rubber band drag select
				//
				var curContentPoint = e.GetPosition(this);
				if (Math.Abs((curContentPoint - this.origMouseDownPoint).Length) > DragThreshold)
				{
					// initiate dragging selection rect
					//
					this.isDraggingSelectionRect = true;

					this.InitDragSelectionRect(this.origMouseDownPoint, curContentPoint);
				}

				e.Handled = true;
			}
		}
		#endregion
		#endregion

		
	

		#region Drag Select Methods
		/// <summary>
		/// Sizes the band before showing the canvas, so it first appears at the current pointer
		/// position.
		/// </summary>
		private void InitDragSelectionRect(Point pt1, Point pt2)
		{
			this.UpdateDragSelectionRect(pt1, pt2);

			this._drag_canvas.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Turns two corners into a top-left point and a positive size, whichever way the pointer
		/// moved: press (50,80) and pointer (20,100) give left 20, top 80, width 30 and height 20.
		/// </summary>
		private void UpdateDragSelectionRect(Point pt1, Point pt2)
		{
			double x, y, width, height;

			// Define the top left corner and size of the selection rect.
			if (pt2.X < pt1.X)
			{
				x = pt2.X;
				width = pt1.X - pt2.X;
			}
			else
			{
				x = pt1.X;
				width = pt2.X - pt1.X;
			}

			if (pt2.Y < pt1.Y)
			{
				y = pt2.Y;
				height = pt1.Y - pt2.Y;
			}
			else
			{
				y = pt1.Y;
				height = pt2.Y - pt1.Y;
			}

			Canvas.SetLeft(this._drag_canvas_border, x);
			Canvas.SetTop(this._drag_canvas_border, y);
			this._drag_canvas_border.Width = width;
			this._drag_canvas_border.Height = height;

			this.IsDraggingRect?.Invoke(this, new EventArgs());
        }

		/// <summary>
		/// Hides the band and adds the last scroll offsets to move it from view to content
		/// coordinates. It then rebuilds the selection from every host whose rectangle intersects
		/// the band; a partial overlap is enough.
		/// </summary>
		private void ApplyDragSelectionRect()
		{
			this._drag_canvas.Visibility = Visibility.Collapsed;

			var x = Canvas.GetLeft(this._drag_canvas_border);
			var y = Canvas.GetTop(this._drag_canvas_border);
			var width = this._drag_canvas_border.Width;
			var height = this._drag_canvas_border.Height;

			Rect dragSelectionArea = new Rect(x + this.horizontalOffset, y + this.verticalOffset, width, height);

			// clear selections
			this._hosts_listbox.SelectedItems.Clear();

			foreach (HostViewModelBase host in this._hosts_listbox.Items)
			{
				Rect area = new Rect(host.X, host.Y, host.Width, host.Height);
				if (dragSelectionArea.IntersectsWith(area))
				{
					this._hosts_listbox.SelectedItems.Add(host);
				}
			}
		}
		#endregion
	}
}
