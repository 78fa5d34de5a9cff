using System;

namespace velranor.Manager
{
    /// <summary>
    /// One shared instance per type, created on first use; Lazy makes the creation safe when HTTP
    /// worker threads ask for it at the same time.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T getInstance()
        {
            return instance.Value;
        }
    }
}
