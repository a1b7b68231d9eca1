using System;

namespace SharedLib
{
    /// <summary>
    /// Helpers of any object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object and gets the object.
        /// </summary>
        public static T Apply<T>(this T target, Action<T> action)
        {
            action(target);
            return target;
        }
    }
}
