using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The program's shared services, made once on first use.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>
        {
            [typeof(ImageRegistry<ConnectionType, ConnectionResolver>)] = new Lazy<object>(() => new ImageRegistry<ConnectionType, ConnectionResolver>(
                Enum.GetValues(typeof(ConnectionType)).Cast<ConnectionType>().Select(t => new ConnectionResolver(t)), r => r.ConnectionType, r => null))
        };

        public static T Resolve<T>()
        {
            return (T)services[typeof(T)].Value;
        }
    }
}
