/*
 * Holds one register transaction for display: its id, register, optional shift, amount, type, note
 * and creation time, with the observable values stored through SetProperty. FromSource copies
 * these values from a RegisterTransactionInfo. UserOperator and Register are plain properties that
 * FromSource leaves untouched, so other code must set them.
 */
using ServerService;
using SharedLib;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared, so every MEF request yields a new instance, one per transaction.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(RegisterTransactionViewModel))]
    public class RegisterTransactionViewModel : PropertyChangedBase, ISourceConverter<RegisterTransactionInfo>
    {
        #region Fields

        private int id;
        private int registerId;
        /// <summary>
        /// Nullable, so a transaction can carry no shift id.
        /// </summary>
        private int? shiftId;
        private decimal amount;
        private RegisterTransactionType type;
        private string note;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public RegisterTransactionViewModel()
        {
        }

        #endregion

        #region Properties

        public int Id
        {
            get { return this.id; }
            set { SetProperty(ref this.id, value); }
        }

        public int RegisterId
        {
            get { return this.registerId; }
            set { SetProperty(ref this.registerId, value); }
        }

        public int? ShiftId
        {
            get { return this.shiftId; }
            set { SetProperty(ref this.shiftId, value); }
        }

        public decimal Amount
        {
            get { return this.amount; }
            set { SetProperty(ref this.amount, value); }
        }

        public RegisterTransactionType Type
        {
            get { return this.type; }
            set { SetProperty(ref this.type, value); }
        }

        public string Note
        {
            get { return this.note; }
            set { SetProperty(ref this.note, value); }
        }

        public IUserViewModel UserOperator
        {
            get;
            set;
        }

        public RegisterViewModel Register
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the SetProperty-backed properties above, this is a plain auto-property.
        /// </summary>
        public DateTime CreatedTime
        {
            get;
            set;
        }

        #endregion

        #region ISourceConverter<RegisterTransactionInfo> Members

        public RegisterTransactionInfo ToSource()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rejects null with ArgumentNullException before any property is written, so a failed call
        /// leaves the instance unchanged.
        /// </summary>
        public void FromSource(RegisterTransactionInfo source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            this.Id = source.Id;
            this.CreatedTime = source.CreatedTime;
            this.RegisterId = source.RegisterId;
            this.ShiftId = source.ShiftId;
            this.Amount = source.Amount;
            this.Type = source.Type;
            this.Note = source.Note;
        }

        #endregion
    }
}
