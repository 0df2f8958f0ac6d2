// Stand-in for the printer-device library's discovery: the printers listed in devices.xml
// beside the program stand for the printers found on the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Com.HP.App.Device.DeviceSearch
{
    public interface ILocalDevices : IEnumerable<IHPDevice>
    {
    }

    public class LocalDevices : List<IHPDevice>, ILocalDevices
    {
        public LocalDevices()
            : base(XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.xml"))
                .Root.Elements("Device").Select(data => (IHPDevice)new HPDevice(data)))
        {
        }
    }

    public class DiscoveryTreeException : Exception
    {
        public DiscoveryTreeException(string message)
            : base(message)
        {
        }
    }
}
