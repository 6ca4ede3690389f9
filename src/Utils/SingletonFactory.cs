using System;

namespace MouseCrossingUI.Utils
{
    /// <summary>
    /// One lazily made instance of T per type.
    /// </summary>
    public static class SingletonFactory<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T GetInstance()
        {
            return instance.Value;
        }
    }
}
