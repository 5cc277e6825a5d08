// Stand-in for the Java classes that Android's bindings hand to the game (Java.Lang, Java.Util).
// Only the members that the game's code calls.
using System;
using System.Linq;

namespace Java.Lang
{
    public interface ICharSequence { }

    public class String : ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() { return value; }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string name) : base(name) { }
    }

    // A Java class name is the C# type's namespace, lower-cased, and its name.
    public class Class
    {
        public string Name { get; private set; }
        public Type Type { get; private set; }

        public static Class ForName(string className)
        {
            var type = typeof(Class).Assembly.GetTypes().FirstOrDefault(t => t.Namespace != null && t.Namespace.ToLowerInvariant() + "." + t.Name == className);
            if (type == null)
            {
                throw new ClassNotFoundException(className);
            }
            return new Class { Name = className, Type = type };
        }
    }
}

namespace Java.Util
{
    public enum CalendarField { Hour = 10 }

    public class Calendar
    {
        public long TimeInMillis { get; set; }

        public static Calendar Instance { get { return new Calendar { TimeInMillis = Lang.JavaSystem.CurrentTimeMillis() }; } }

        public void Add(CalendarField field, int amount)
        {
            // Hour is the only field the game adds to.
            TimeInMillis += amount * 3600000L;
        }
    }
}
