using System;
using System.Diagnostics;
using Core.Graphics;

namespace RemoteDesktopManager.AddOn
{
    public enum SessionAddOnConnectionCategory
    {
        Documents,
        Remote,
        Virtualization
    }

    /// <summary>
    /// The editor of an add-on's session settings.
    /// </summary>
    public interface ISessionEditorUserControl
    {
    }

    /// <summary>
    /// What every add-on of the program tells of itself.
    /// </summary>
    public abstract class AddOnBase
    {
        public abstract string AddOnDescription { get; }

        public abstract Guid AddOnID { get; }

        public abstract IImage LargeImage { get; }

        public abstract string Name { get; }

        public abstract IImage SmallImage { get; }
    }

    /// <summary>
    /// An add-on that describes a kind of entry (such as a document) that the program opens.
    /// </summary>
    public abstract class BaseSessionAddOn3 : AddOnBase
    {
        public abstract SessionAddOnConnectionCategory ConnectionCategory { get; }

        public abstract string[] Keywords { get; }

        public abstract bool SupportEmbedded { get; }

        public abstract bool SupportExternal { get; }
    }

    /// <summary>
    /// An add-on that opens sessions: its settings are an XML text that it reads and writes.
    /// </summary>
    public abstract class BaseSessionAddOn4 : AddOnBase
    {
        public virtual string AddOnVersion => this.GetType().Assembly.GetName().Version.ToString();

        public abstract SessionAddOnConnectionCategory ConnectionCategory { get; }

        public virtual bool SupportCredentialRepository => false;

        public virtual bool SupportCredentials => false;

        public abstract bool SupportEmbedded { get; }

        public virtual bool SupportExternal => false;

        public abstract bool SupportPreConnect { get; }

        public abstract Process ConnectExternal(string parameters);

        public abstract ISessionEditorUserControl CreateEditor();

        /// <summary>
        /// An add-on without a domain setting gives an empty domain.
        /// </summary>
        public virtual string GetDomain(string param) => string.Empty;

        public abstract string GetHost(string parameters);

        /// <summary>
        /// The processes of the add-on's sessions that are open; none unless the add-on tracks them.
        /// </summary>
        public virtual Process[] GetOpenedConnections() => new Process[0];

        public abstract string GetPassword(string parameters);

        public abstract string GetUserName(string parameters);

        /// <summary>
        /// An add-on without a domain setting keeps its settings as they are.
        /// </summary>
        public virtual string SetDomain(string parameters, string domain) => parameters;

        /// <summary>
        /// An add-on without a host setting keeps its settings as they are.
        /// </summary>
        public virtual string SetHost(string parameters, string host) => parameters;

        public abstract string SetPassword(string parameters, string password);

        public abstract string SetUserName(string parameters, string userName);
    }

    /// <summary>
    /// An add-on that describes a VPN application.
    /// </summary>
    public abstract class BaseVPNAddOn3 : AddOnBase
    {
    }
}
