// Stand-in for the Mac platform binding's Foundation.NSDictionary and NSString: a property list
// dictionary read from a file through the plist-cil package, and its string keys.
using System.IO;
using Claunia.PropertyList;

namespace Foundation
{
    public class NSDictionary
    {
        private readonly Claunia.PropertyList.NSDictionary values;

        private NSDictionary(Claunia.PropertyList.NSDictionary values)
        {
            this.values = values;
        }

        /// <summary>
        /// The dictionary of a property list file; null when there is no such file or it holds
        /// no dictionary.
        /// </summary>
        public static NSDictionary FromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return PropertyListParser.Parse(new FileInfo(path)) is Claunia.PropertyList.NSDictionary values ? new NSDictionary(values) : null;
        }

        public object ValueForKey(NSString key)
        {
            return this.values.TryGetValue(key.ToString(), out Claunia.PropertyList.NSObject value) ? value.ToObject() : null;
        }
    }

    public class NSString
    {
        private readonly string value;

        private NSString(string value)
        {
            this.value = value;
        }

        public static explicit operator NSString(string value)
        {
            return new NSString(value);
        }

        public override string ToString()
        {
            return this.value;
        }
    }
}
