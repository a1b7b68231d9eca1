/*
 * Reusable list control configured through dependency properties: boolean switches turn features
 * on or off, and AddCommandParameter carries a value for its markup to use. Defaults are true for
 * ShowItemTypes, ShowItemEdit, ShowItemUpDown and ShowItemManage, and false for ShowItemDuplicate,
 * ShowDeleted and ShowSetDefault. Only ShowItemTypes has code behind it: its change callback binds
 * or unbinds the items element against ItemTypes and CurrentType on the DataContext. The control
 * swallows bubbling selection changes, and unlike the views it is not exported to MEF.
 */
namespace Manager.Views {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	public partial class ItemListController : UserControl {

		[Description("Enables item edit")]
		public bool ShowItemEdit {
			get {
				return (bool)GetValue(ShowItemEditProperty);
			}
			set {
				SetValue(ShowItemEditProperty, value);
			}
		}
        
		[Description("Enables showing deleted items")]
		public bool ShowDeleted {
			get {
				return (bool)GetValue(ShowDeletedProperty);
			}
			set {
				SetValue(ShowDeletedProperty, value);
			}
		}

		/// <summary>
		/// Shared by every instance; each SetBinding call builds its own binding expression from
		/// them, and with no Source they resolve against the items element's DataContext.
		/// </summary>
		static Binding itemTypesBinding = new Binding("ItemTypes");
		static Binding currentTypeBinding = new Binding("CurrentType");

		[Description("Enables item types")]
		public bool ShowItemTypes {
			get {
				return (bool)GetValue(ShowItemTypesProperty);
			}
			set {
				SetValue(ShowItemTypesProperty, value);
			}
		}

		[Description("Enables item up/down")]
		public bool ShowItemUpDown {
			get {
				return (bool)GetValue(ShowItemUpDownProperty);
			}
			set {
				SetValue(ShowItemUpDownProperty, value);
			}
		}

		[Description("Enables duplicate")]
		public bool ShowItemDuplicate {
			get {
				return (bool)GetValue(ShowItemDuplicateProperty);
			}
			set {
				SetValue(ShowItemDuplicateProperty, value);
			}
		}

		[Description("Enables item management")]
		public bool ShowItemManage {
			get {
				return (bool)GetValue(ShowItemManageProperty);
			}
			set {
				SetValue(ShowItemManageProperty, value);
			}
		}

		[Description("Enables set item default")]
		public bool ShowSetDefault {
			get {
				return (bool)GetValue(ShowSetDefaultProperty);
			}
			set {
				SetValue(ShowSetDefaultProperty, value);
			}
		}

		[Description("Gets or sets add command parameter")]
        public object AddCommandParameter {
			get {
				return GetValue(AddCommandParameterProperty);
			}
			set {
				SetValue(AddCommandParameterProperty, value);
			}
		}

		/// <summary>
		/// Two registrations share this line: AddCommandParameter defaults to null, and
		/// ShowItemTypes defaults to true with a change callback. That callback runs only when the
		/// value actually changes, so leaving the default true never triggers it.
		/// </summary>
		public static DependencyProperty AddCommandParameterProperty = DependencyProperty.Register("AddCommandParameter", typeof(object), typeof(ItemListController), new PropertyMetadata(null));		public static DependencyProperty ShowItemTypesProperty = DependencyProperty.Register(nameof(ShowItemTypes), typeof(bool), typeof(ItemListController), new PropertyMetadata(true, ShowItemTypesPropertyChangedCallBack));

		/// <summary>
		/// Setting ShowItemTypes to true binds items' ItemsSource to ItemTypes and SelectedValue to
		/// CurrentType; setting it to false clears both. For example, switching true to false and
		/// back re-creates both bindings. The sender is always an ItemListController because the
		/// property is registered only on this type.
		/// </summary>
		public static void ShowItemTypesPropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
			ItemListController itemListController = sender as ItemListController;

			if ((bool)args.NewValue) {
				itemListController.items.SetBinding(ItemsControl.ItemsSourceProperty, itemTypesBinding);
				itemListController.items.SetBinding(Selector.SelectedValueProperty	, currentTypeBinding);
			} else {
				// ClearValue removes the bindings entirely, so items then shows no source and no
				// selected value until the property turns true again.
				itemListController.items.ClearValue(ItemsControl.ItemsSourceProperty);
				itemListController.items.ClearValue(Selector.SelectedValueProperty);
			}
			
		}

		/// <summary>
		/// Plain switches with no callbacks; nothing in this class reads them.
		/// </summary>
		public static DependencyProperty ShowItemEditProperty = DependencyProperty.Register(nameof(ShowItemEdit), typeof(bool), typeof(ItemListController), new PropertyMetadata(true));
		public static DependencyProperty ShowItemUpDownProperty = DependencyProperty.Register(nameof(ShowItemUpDown), typeof(bool), typeof(ItemListController), new PropertyMetadata(true));
		public static DependencyProperty ShowItemDuplicateProperty = DependencyProperty.Register(nameof(ShowItemDuplicate), typeof(bool), typeof(ItemListController), new PropertyMetadata(false));
		public static DependencyProperty ShowItemManageProperty = DependencyProperty.Register(nameof(ShowItemManage), typeof(bool), typeof(ItemListController), new PropertyMetadata(true));
		public static DependencyProperty ShowDeletedProperty = DependencyProperty.Register(nameof(ShowDeleted), typeof(bool), typeof(ItemListController), new PropertyMetadata(false));
		public static DependencyProperty ShowSetDefaultProperty = DependencyProperty.Register("ShowSetDefault", typeof(bool), typeof(ItemListController), new PropertyMetadata(false));

		public ItemListController() {
			InitializeComponent();
		}

		/// <summary>
		/// Marking the routed event handled stops a selection change inside this control from
		/// bubbling to selectors or handlers further up the tree.
		/// </summary>
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			e.Handled = true;
		}
	}
}
