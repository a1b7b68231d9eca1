using System;
using System.ComponentModel.Composition;
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using SharedLib.ViewModels;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// A note about a user.
    /// </summary>
    public class UserNoteViewModel : ViewModel
    {
        private string text;
        private NoteSeverity severity;
        private DateTime createdTime;
        private IUserOperatorViewModel createdBy;
        private IUserOperatorViewModel modifiedBy;
        private IExecutionChangedAwareCommand editCommand;
        private IExecutionChangedAwareCommand deleteCommand;

        public int Id { get; set; }

        public int UserId { get; set; }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public NoteSeverity Severity
        {
            get => severity;
            set => SetProperty(ref severity, value);
        }

        public DateTime CreatedTime
        {
            get => createdTime;
            set => SetProperty(ref createdTime, value);
        }

        public IUserOperatorViewModel CreatedBy
        {
            get => createdBy;
            set => SetProperty(ref createdBy, value);
        }

        public IUserOperatorViewModel ModifiedBy
        {
            get => modifiedBy;
            set => SetProperty(ref modifiedBy, value);
        }

        public IExecutionChangedAwareCommand EditCommand
        {
            get => editCommand;
            set => SetProperty(ref editCommand, value);
        }

        public IExecutionChangedAwareCommand DeleteCommand
        {
            get => deleteCommand;
            set => SetProperty(ref deleteCommand, value);
        }

        public void FromSource(UserNote entity)
        {
            Id = entity.Id;
            UserId = entity.UserId;
            Text = entity.Text;
            Severity = entity.Sevirity;
            CreatedTime = entity.CreatedTime;
        }

        public UserNote ToSource()
        {
            return new UserNote { Id = Id, UserId = UserId, Text = Text, Sevirity = Severity, CreatedTime = CreatedTime };
        }
    }

    /// <summary>
    /// Flyout that adds or edits a user note.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserNoteEditViewModel : ValidateViewModelBase<UserNoteEditView>
    {
        private readonly UserNoteViewModel note = new UserNoteViewModel();
        private bool isOpen;

        [ImportingConstructor]
        public UserNoteEditViewModel(UserNoteEditView view) : base(view)
        {
            AcceptCommand = new SimpleCommand<object, object>(x => !string.IsNullOrWhiteSpace(note.Text), x => Close(true));
            CancelCommand = new SimpleCommand<object, object>(x => true, x => Close(false));
            note.PropertyChanged += (sender, e) => AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Gets the note being edited.
        /// </summary>
        public UserNoteViewModel Note => note;

        public int UserId
        {
            get => note.UserId;
            set => note.UserId = value;
        }

        public bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        public bool IsAccepted { get; private set; }

        public AsyncManualResetEvent WaitEvent { get; } = new AsyncManualResetEvent();

        public IExecutionChangedAwareCommand AcceptCommand { get; }

        public IExecutionChangedAwareCommand CancelCommand { get; }

        public void FromSource(UserNoteViewModel model)
        {
            note.FromSource(model.ToSource());
        }

        public UserNoteViewModel ToSource()
        {
            var result = new UserNoteViewModel();
            result.FromSource(note.ToSource());
            return result;
        }

        private void Close(bool accepted)
        {
            IsAccepted = accepted;
            IsOpen = false;
            WaitEvent.Set();
        }
    }
}
