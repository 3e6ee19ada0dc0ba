using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Entries found by a key and a sub type; an entry without a sub type serves its whole key.
    /// </summary>
    public class ImageRegistry<TKey, TValue>
        where TValue : class
    {
        private readonly Func<TValue, TKey> keyOf;

        private readonly Func<TValue, string> subTypeOf;

        public ImageRegistry(IEnumerable<TValue> entries, Func<TValue, TKey> keyOf, Func<TValue, string> subTypeOf)
        {
            this.ObjectsCollection = entries.ToArray();
            this.keyOf = keyOf;
            this.subTypeOf = subTypeOf;
        }

        public IEnumerable<TValue> ObjectsCollection { get; }

        public TValue Find(TKey key, string subType)
        {
            var ofKey = this.ObjectsCollection.Where(e => EqualityComparer<TKey>.Default.Equals(this.keyOf(e), key)).ToArray();
            return ofKey.FirstOrDefault(e => !string.IsNullOrEmpty(subType) && this.subTypeOf(e) == subType)
                ?? ofKey.FirstOrDefault(e => string.IsNullOrEmpty(this.subTypeOf(e)));
        }
    }

    /// <summary>
    /// What the program knows of one entry type: its images, and how an entry of it resolves.
    /// </summary>
    public class ConnectionResolver : ImageProvider
    {
        public ConnectionResolver(ConnectionType connectionType, Core.Graphics.IImage smallImage, Core.Graphics.IImage largeImage)
            : base(smallImage, largeImage)
        {
            this.ConnectionType = connectionType;
        }

        public ConnectionType ConnectionType { get; }

        /// <summary>
        /// The entry as a detached copy, to be opened on its own.
        /// </summary>
        public Connection GetNonEmbedConnection(Connection connection)
        {
            return CachedDelegates.ConnectionHandlers.CreateCacheCopy(connection);
        }
    }
}
