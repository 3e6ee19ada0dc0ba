using System;
using System.Collections.Generic;
using System.Linq;
using Core.Graphics;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The add-ons that this part defines, found in it by their type, with their names and images.
    /// </summary>
    public static class AddOnRegistry
    {
        private static readonly Lazy<Dictionary<Guid, AddOnInformation>> addOns = new Lazy<Dictionary<Guid, AddOnInformation>>(() =>
            typeof(AddOnBase).Assembly.GetTypes()
                .Where(t => typeof(AddOnBase).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => new AddOnInformation((AddOnBase)Activator.CreateInstance(t)))
                .ToDictionary(i => i.AddOn.AddOnID));

        public static IEnumerable<AddOnBase> AddOns => addOns.Value.Values.Select(i => i.AddOn);

        /// <summary>
        /// Null for an id that no add-on has.
        /// </summary>
        public static AddOnInformation GetAddOnInformation(Guid id)
        {
            return addOns.Value.TryGetValue(id, out AddOnInformation info) ? info : null;
        }
    }

    public class AddOnInformation
    {
        public AddOnInformation(AddOnBase addOn)
        {
            this.AddOn = addOn;
        }

        public AddOnBase AddOn { get; }

        public IImage ImageLarge => this.AddOn.LargeImage;

        public IImage ImageSmall => this.AddOn.SmallImage;

        public string Name => this.AddOn.Name;
    }
}
