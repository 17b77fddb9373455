using System.Linq;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// A channel an application can follow; its display name comes from the channel's metadata
    /// DisplayName, else its name.
    /// </summary>
    public class ChannelModel
    {
        public ChannelModel(ChannelType channel)
        {
            Name = channel.Name;
            IsCurrent = channel.IsCurrent;
            DisplayName = channel.Metadata?.FirstOrDefault(x => x.Key == "DisplayName")?.Value ?? channel.Name;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public bool IsCurrent { get; }
    }
}
