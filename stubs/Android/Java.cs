// Stand-in for Java.Lang / Java.Util and Android.Runtime (Mono.Android's Java bridge): the members 002 calls.
using System;

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        /// <summary>No Java peers here: the object either is the interface already or the cast fails as Android's does.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance)
            where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }

            return instance as TResult ?? throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>The resource ids are the ones the generated code holds; nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public sealed class Class : Object
    {
        private Class(Type type)
        {
            this.Type = type;
        }

        public Type Type { get; }

        public string Name => this.Type.FullName;

        public static Class FromType(Type type)
        {
            return new Class(type);
        }

        public override string ToString()
        {
            return "class " + this.Name;
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly string language;
        private readonly string country;

        public Locale(string language, string country)
        {
            this.language = language ?? string.Empty;
            this.country = country ?? string.Empty;
        }

        /// <summary>The phone's locale: en_US, as set for this phone.</summary>
        public static Locale Default { get; set; } = new Locale("en", "US");

        public string Country => this.country;

        public override string ToString()
        {
            return this.country.Length == 0 ? this.language : this.language + "_" + this.country;
        }
    }
}
