using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using Manager.Views;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Dialog that asks for the amount, the direction and the notes of a pay in or pay out of the register.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PayInOutViewModel : DialogViewModelBase<BaseDialog>
    {
        private decimal resultAmount;
        private int resultMoveType;
        private string resultNotes;

        [ImportingConstructor]
        public PayInOutViewModel(BaseDialog view, PayInOutView content) : base(view)
        {
            content.DataContext = this;
            view.Content = content;
        }

        /// <summary>
        /// Gets or sets the amount moved.
        /// </summary>
        [Range(typeof(decimal), "0.01", "79228162514264337593543950335")]
        public decimal ResultAmount
        {
            get => resultAmount;
            set => SetPropertyAndValidate(ref resultAmount, value);
        }

        /// <summary>
        /// Gets or sets the direction: 0 pays in, 1 pays out.
        /// </summary>
        [Range(0, 1)]
        public int ResultMoveType
        {
            get => resultMoveType;
            set => SetPropertyAndValidate(ref resultMoveType, value);
        }

        /// <summary>
        /// Gets or sets the notes of the transaction.
        /// </summary>
        public string ResultNotes
        {
            get => resultNotes;
            set => SetProperty(ref resultNotes, value);
        }
    }
}
