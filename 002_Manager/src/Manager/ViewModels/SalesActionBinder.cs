/*
 * Menu item for sales actions that adds a bindable Width and Height, defaulting to 144 by 96, on
 * top of MenuItemViewModel. When a header is given, it is passed to the base constructor.
 */
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    public class SalesActionBinder : MenuItemViewModel
    {
        private double width = 144d;
        private double height = 96d;

        public SalesActionBinder()
        {

        }

        public SalesActionBinder(string header)
            : base(header)
        {

        }

        #region Properties

        public double Width
        {
            get { return this.width; }
            set { SetProperty(ref this.width, value); }
        }

        public double Height
        {
            get { return this.height; }
            set { SetProperty(ref this.height, value); }
        }

        #endregion
    }
}
