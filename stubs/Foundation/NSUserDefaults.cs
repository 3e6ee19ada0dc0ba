// Stand-in for the Mac platform binding's Foundation.NSUserDefaults: the user's defaults, kept in
// a property list file in the user's home (~/Library/Preferences/Daldevel.plist), read and
// written through the plist-cil package.
using System;
using System.IO;
using Claunia.PropertyList;

namespace Foundation
{
    public class NSUserDefaults
    {
        private static readonly object syncRoot = new object();

        private static NSUserDefaults standardUserDefaults;

        private readonly string path;

        private NSUserDefaults(string path)
        {
            this.path = path;
        }

        public static NSUserDefaults StandardUserDefaults
        {
            get
            {
                lock (syncRoot)
                {
                    if (standardUserDefaults == null)
                    {
                        string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        standardUserDefaults = new NSUserDefaults(Path.Combine(home, "Library", "Preferences", "Daldevel.plist"));
                    }

                    return standardUserDefaults;
                }
            }
        }

        public void SetString(string value, string key)
        {
            lock (syncRoot)
            {
                Claunia.PropertyList.NSDictionary values = this.Read();
                values[key] = new Claunia.PropertyList.NSString(value);
                Directory.CreateDirectory(Path.GetDirectoryName(this.path));
                PropertyListParser.SaveAsXml(values, new FileInfo(this.path));
            }
        }

        /// <summary>
        /// Each call reads the file again, and a number value gives null here, whereas
        /// NSUserDefaults serves values from memory and turns numbers into strings.
        /// </summary>
        public string StringForKey(string key)
        {
            lock (syncRoot)
            {
                Claunia.PropertyList.NSDictionary values = this.Read();
                return values.TryGetValue(key, out Claunia.PropertyList.NSObject value) && value is Claunia.PropertyList.NSString text ? text.Content : null;
            }
        }

        private Claunia.PropertyList.NSDictionary Read()
        {
            if (!File.Exists(this.path))
            {
                return new Claunia.PropertyList.NSDictionary();
            }

            return PropertyListParser.Parse(new FileInfo(this.path)) as Claunia.PropertyList.NSDictionary ?? new Claunia.PropertyList.NSDictionary();
        }
    }
}
