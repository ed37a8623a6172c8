// Stand-in for iMobileDevice.Plist: reads the values that the lockdown stand-in hands out.
using System;
using Claunia.PropertyList;

namespace iMobileDevice.Plist
{
    /// <summary>
    /// Wraps a parsed plist object; unlike libplist, which also has reals, dictionaries and arrays,
    /// node types here are only String, Boolean, Uint for any other number, or None.
    /// </summary>
    public enum PlistType
    {
        Boolean = 0,
        Uint = 1,
        String = 3,
        None = 13
    }

    public class PlistHandle : IDisposable
    {
        public static PlistHandle Zero { get; } = new PlistHandle(null);
        internal NSObject Value { get; }

        internal PlistHandle(NSObject value) => Value = value;

        public override bool Equals(object obj) => obj is PlistHandle other && ReferenceEquals(Value, other.Value);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public void Dispose() { }
    }

    public interface IPlistApi
    {
        PlistType plist_get_node_type(PlistHandle node);
        void plist_get_bool_val(PlistHandle node, ref char val);
        void plist_get_uint_val(PlistHandle node, ref ulong val);
        void plist_get_string_val(PlistHandle node, out string val);
    }

    class PlistApi : IPlistApi
    {
        public PlistType plist_get_node_type(PlistHandle node)
        {
            if (node?.Value is NSString)
                return PlistType.String;
            if (node?.Value is NSNumber number)
                return number.isBoolean() ? PlistType.Boolean : PlistType.Uint;
            return PlistType.None;
        }

        public void plist_get_bool_val(PlistHandle node, ref char val) => val = ((NSNumber)node.Value).ToBool() ? (char)1 : (char)0;

        public void plist_get_uint_val(PlistHandle node, ref ulong val) => val = (ulong)((NSNumber)node.Value).ToLong();

        public void plist_get_string_val(PlistHandle node, out string val) => val = node.Value.ToString();
    }
}
