using System;

namespace RenleDex.Forms.Helpers
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs an action on the object and returns it, so that a view can be set up where it is created.
        /// </summary>
        public static T Apply<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }
    }
}
