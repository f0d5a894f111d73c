// Stand-in for Java.Lang / Java.Util and Android.Runtime (Mono.Android's Java bridge): the members 002 calls.
using System;
using System.Linq;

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
        private readonly string script = string.Empty;

        public Locale(string language, string country)
        {
            this.language = language ?? string.Empty;
            this.country = country ?? string.Empty;
        }

        /// <summary>The phone's locale: en_US, as set for this phone.</summary>
        public static Locale Default { get; set; } = new Locale("en", "US");

        public string Country => this.country;

        /// <summary>A locale from a language[-Script][-REGION] tag, such as zh-Hans-CN.</summary>
        public static Locale ForLanguageTag(string tag)
        {
            var parts = tag.Split('-');
            return new Locale(parts[0], parts.Skip(1).FirstOrDefault(p => p.Length == 2) ?? string.Empty, parts.Skip(1).FirstOrDefault(p => p.Length == 4) ?? string.Empty);
        }

        private Locale(string language, string country, string script)
            : this(language, country)
        {
            this.script = script;
        }

        /// <summary>The BCP 47 tag: zh-Hans-CN.</summary>
        public string ToLanguageTag()
        {
            return string.Join("-", new[] { this.language, this.script, this.country }.Where(p => p.Length > 0));
        }

        /// <summary>Java's form: en_US, or zh_CN_#Hans with a script.</summary>
        public override string ToString()
        {
            var text = this.country.Length == 0 ? this.language : this.language + "_" + this.country;
            return this.script.Length == 0 ? text : text + "_#" + this.script;
        }
    }
}
