using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model that validates its properties by their DataAnnotations attributes and by
    /// <see cref="AfterValidatePropery"/>, and reports the errors through <see cref="INotifyDataErrorInfo"/>.
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class ValidateViewModelBase<TView> : ViewAwareViewModel<TView>, INotifyDataErrorInfo, IValidateViewModelBase where TView : IView
    {
        #region Fields

        private readonly Dictionary<string, List<string>> validationErrors = new Dictionary<string, List<string>>();

        /// <summary>
        /// Dispatcher of the thread that created the view model, null when that thread has none.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread);

        private CancellationTokenSource deferredRefresh;

        #endregion

        protected ValidateViewModelBase()
        {
        }

        protected ValidateViewModelBase(TView view) : base(view)
        {
        }

        #region Events

        /// <summary>
        /// Occurs when the errors of a property, of this view model or of one of its items, changed.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the errors by property name.
        /// </summary>
        [IgnorePropertyModification]
        protected Dictionary<string, List<string>> ValidationErrors => validationErrors;

        /// <summary>
        /// Gets a value indicating whether this view model has errors.
        /// </summary>
        [IgnorePropertyModification]
        public virtual bool HasErrors => HasSelfErrors;

        /// <summary>
        /// Gets a value indicating whether this view model's own properties have errors.
        /// </summary>
        [IgnorePropertyModification]
        public virtual bool HasSelfErrors
        {
            get
            {
                lock (validationErrors)
                    return validationErrors.Values.Any(errors => errors.Count > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this view model is valid.
        /// </summary>
        [IgnorePropertyModification]
        public virtual bool IsValid => !HasErrors;

        /// <summary>
        /// Gets or sets the delay of <see cref="DeferrRefresh()"/>.
        /// </summary>
        [IgnorePropertyModification]
        public TimeSpan DefaultRefreshDelay { get; set; } = TimeSpan.FromMilliseconds(250);

        #endregion

        #region Validation

        /// <summary>
        /// Sets the property and validates its new value.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetPropertyAndValidate<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            bool changed = SetProperty(ref field, value, propertyName);
            ValidateProperty(value, propertyName);
            return changed;
        }

        /// <summary>
        /// Sets the property named by the expression and validates its new value.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetPropertyAndValidate<T, TProperty>(ref T field, T value, Expression<Func<TProperty>> property)
        {
            return SetPropertyAndValidate(ref field, value, GetPropertyName(property));
        }

        /// <summary>
        /// Validates the value of the property named by the expression.
        /// </summary>
        protected void ValidateProperty<T>(object value, Expression<Func<T>> property)
        {
            ValidateProperty(value, GetPropertyName(property));
        }

        /// <summary>
        /// Validates the value of the property: its DataAnnotations attributes first, then <see cref="AfterValidatePropery"/>.
        /// </summary>
        protected void ValidateProperty(object value, string propertyName)
        {
            var errors = new List<ValidationResult>();
            if (GetType().GetProperties().Any(property => property.Name == propertyName))
            {
                Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, errors);
            }

            lock (validationErrors)
                validationErrors.Remove(propertyName);
            foreach (var error in errors)
                AddErrorInternal(propertyName, error.ErrorMessage);

            AfterValidatePropery(propertyName, value);

            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Called after a property has been validated by its attributes; adds the errors the attributes can't express.
        /// </summary>
        protected virtual void AfterValidatePropery(string propertyName, object value)
        {
        }

        /// <summary>
        /// Validates every property of <see cref="GetProperties"/> that has validation attributes.
        /// </summary>
        /// <returns>True when valid.</returns>
        public virtual bool Validate()
        {
            foreach (var property in GetProperties().Cast<PropertyDescriptor>().Where(property => property.Attributes.OfType<ValidationAttribute>().Any()))
                ValidateProperty(property.GetValue(this), property.Name);

            return IsValid;
        }

        /// <summary>
        /// Gets the properties that <see cref="Validate"/> validates.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this);
        }

        /// <summary>
        /// Adds an error to the property.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            if (AddErrorInternal(propertyName, error))
                RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Removes the errors of the property.
        /// </summary>
        public void RemoveError(string propertyName)
        {
            bool removed;
            lock (validationErrors)
                removed = validationErrors.Remove(propertyName);

            if (removed)
                RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Removes every error.
        /// </summary>
        public virtual void ResetValidation()
        {
            string[] propertyNames;
            lock (validationErrors)
            {
                propertyNames = validationErrors.Keys.ToArray();
                validationErrors.Clear();
            }

            foreach (var propertyName in propertyNames)
                RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// Gets the errors of the property, or of the whole view model when the name is empty.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            lock (validationErrors)
            {
                if (string.IsNullOrEmpty(propertyName))
                    return validationErrors.Values.SelectMany(errors => errors).ToList();

                return validationErrors.TryGetValue(propertyName, out var errors) ? errors.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// Raises <see cref="ErrorsChanged"/> for the property of this view model, or for the whole view model when the name is empty.
        /// </summary>
        protected void RaiseErrorsChanged(string propertyName = "")
        {
            RaiseErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises <see cref="ErrorsChanged"/> for a change of this view model or of an object it tracks (<paramref name="sender"/>).
        /// </summary>
        protected void RaiseErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(sender, e);
            OnErrorsChanged(e);
        }

        /// <summary>
        /// Called after <see cref="ErrorsChanged"/> has been raised.
        /// </summary>
        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
        }

        private bool AddErrorInternal(string propertyName, string error)
        {
            lock (validationErrors)
            {
                if (!validationErrors.TryGetValue(propertyName, out var errors))
                    validationErrors.Add(propertyName, errors = new List<string>());

                if (errors.Contains(error))
                    return false;

                errors.Add(error);
                return true;
            }
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Refreshes the view of the data.
        /// </summary>
        public void Refresh()
        {
            OnRefresh();
        }

        /// <summary>
        /// Refreshes the view of the data on the thread that created this view model.
        /// </summary>
        public void DispatcherRefresh()
        {
            if (dispatcher == null || dispatcher.CheckAccess())
                OnRefresh();
            else
                dispatcher.BeginInvoke(new Action(OnRefresh));
        }

        /// <summary>
        /// Refreshes after <see cref="DefaultRefreshDelay"/>; a further call within the delay postpones the refresh.
        /// </summary>
        public void DeferrRefresh()
        {
            DeferrRefresh((int)DefaultRefreshDelay.TotalMilliseconds);
        }

        /// <summary>
        /// Refreshes after the delay in milliseconds; a further call within the delay postpones the refresh.
        /// </summary>
        public async void DeferrRefresh(int delay)
        {
            var current = new CancellationTokenSource();
            Interlocked.Exchange(ref deferredRefresh, current)?.Cancel();

            try
            {
                await Task.Delay(delay, current.Token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            DispatcherRefresh();
        }

        /// <summary>
        /// Called to refresh the view of the data.
        /// </summary>
        protected virtual void OnRefresh()
        {
        }

        #endregion
    }
}
