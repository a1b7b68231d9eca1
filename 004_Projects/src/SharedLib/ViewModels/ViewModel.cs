using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Base class of view models. Property changes carry their old and new values and pass through
    /// <see cref="OnPropertyChanging"/> and <see cref="OnPropertyChanged"/>.
    /// </summary>
    public abstract class ViewModel : PropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// Whether a property of a type is marked with <see cref="IgnorePropertyModificationAttribute"/>.
        /// </summary>
        private static readonly ConcurrentDictionary<KeyValuePair<Type, string>, bool> IGNORED_PROPERTIES =
            new ConcurrentDictionary<KeyValuePair<Type, string>, bool>();

        #endregion

        #region Functions

        /// <summary>
        /// Sets the field to the value and raises the change with the old and the new value when the value differs.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected override bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            var oldValue = field;
            field = value;
            RaisePropertyChanged(this, new PropertyChangedEventArgsEx(propertyName, value, oldValue));
            return true;
        }

        /// <summary>
        /// Sets the field to the value and raises the change of the property named by the expression when the value differs.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetProperty<T, TProperty>(ref T field, T value, Expression<Func<TProperty>> property)
        {
            return SetProperty(ref field, value, GetPropertyName(property));
        }

        /// <summary>
        /// Raises the change of the property.
        /// </summary>
        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(this, new PropertyChangedEventArgsEx(propertyName, null, null));
        }

        /// <summary>
        /// Raises the change of the property named by the expression.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(GetPropertyName(property));
        }

        /// <summary>
        /// Raises a change of this view model or of an object it tracks (<paramref name="sender"/>).
        /// </summary>
        public void RaisePropertyChanged(object sender, PropertyChangedEventArgsEx e)
        {
            if (!OnPropertyChanging(sender, e))
                return;

            base.RaisePropertyChanged((PropertyChangedEventArgs)e);
            OnPropertyChanged(sender, e);
        }

        /// <summary>
        /// Called before a change is raised.
        /// </summary>
        /// <returns>False to drop the change.</returns>
        protected virtual bool OnPropertyChanging(object sender, PropertyChangedEventArgsEx e)
        {
            return true;
        }

        /// <summary>
        /// Called after a change has been raised.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgsEx e)
        {
        }

        /// <summary>
        /// Refreshes the state of the commands.
        /// </summary>
        public void ResetCommands()
        {
            OnResetCommands();
        }

        /// <summary>
        /// Called to refresh the state of the commands.
        /// </summary>
        protected virtual void OnResetCommands()
        {
        }

        /// <summary>
        /// Returns whether the property of the sender is marked with <see cref="IgnorePropertyModificationAttribute"/>.
        /// </summary>
        protected bool IsIgnoredProperty(object sender, string propertyName)
        {
            if (sender == null || propertyName == null)
                return false;

            return IGNORED_PROPERTIES.GetOrAdd(new KeyValuePair<Type, string>(sender.GetType(), propertyName),
                key => key.Key.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(property => property.Name == key.Value)
                    .Any(property => Attribute.IsDefined(property, typeof(IgnorePropertyModificationAttribute), true)));
        }

        /// <summary>
        /// Returns the name of the property the expression reads.
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return GetMemberName(property);
        }

        /// <summary>
        /// Returns the name of the member the lambda reads.
        /// </summary>
        internal static string GetMemberName(LambdaExpression member)
        {
            var body = member.Body is UnaryExpression unary ? unary.Operand : member.Body;
            return ((MemberExpression)body).Member.Name;
        }

        #endregion
    }
}
