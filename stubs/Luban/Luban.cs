// Stand-in for Luban (config runtime): the base and helpers that the generated cfg code calls, written from those calls.
using System;
using System.Collections;
using System.Text;

namespace Luban
{
    public abstract class BeanBase
    {
        public abstract int GetTypeId();
    }

    public class SerializationException : Exception
    {
        public SerializationException() : base("config data does not match its bean") { }
    }

    public static class StringUtil
    {
        public static string CollectionToString(IEnumerable collection)
        {
            var sb = new StringBuilder("{");
            foreach (var e in collection) sb.Append(e).Append(',');
            return sb.Append('}').ToString();
        }
    }
}
