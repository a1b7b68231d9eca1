using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using Manager.Views;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// Dialog that asks for a new name, unique among the names of <see cref="ValidationList"/>.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class RenameViewModel : DialogViewModelBase<IClosableView>
    {
        private string name;

        [ImportingConstructor]
        public RenameViewModel(BaseDialog view, RenameView content) : base(view)
        {
            view.Content = content;
        }

        /// <summary>
        /// Gets or sets the greatest length of the name.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the items by their names; a new name may not be one of them, except the name of <see cref="SourceItem"/>.
        /// </summary>
        public Dictionary<string, object> ValidationList { get; set; }

        /// <summary>
        /// Gets or sets the item being renamed.
        /// </summary>
        public object SourceItem { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [Required]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            var text = value as string;
            if (propertyName != nameof(Name) || text == null)
                return;
            if (MaxLength > 0 && text.Length > MaxLength)
                AddError(propertyName, "Too long");
            else if (ValidationList != null && ValidationList.TryGetValue(text, out var item) && item != SourceItem)
                AddError(propertyName, "Name in use");
        }

        protected override bool OnCanAcceptCommand(object parameter) => base.OnCanAcceptCommand(parameter) && !string.IsNullOrWhiteSpace(Name);
    }
}
