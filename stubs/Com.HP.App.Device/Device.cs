// Stand-in for the printer-device library: a printer as the devices file describes it. Reading
// needs the printer to be reachable; writing a setting also needs the printer's admin password,
// when it has one, in DevicePassword.
using System;
using System.Xml.Linq;
using Com.HP.App.Device.Communication;
using Com.HP.App.Device.DeviceSearch;

namespace Com.HP.App.Device
{
    public interface IHPDevice
    {
        string FriendlyName { get; }
        bool IsDirectPrintEnabled { get; set; }
        string DirectPrintPassphrase { get; set; }
        string DevicePassword { set; }
        T GetDeviceData<T>();
    }

    public class HPDevice : IHPDevice
    {
        private readonly XElement m_data;
        private string m_devicePassword;

        public HPDevice(XElement data)
        {
            m_data = data;
        }

        public string FriendlyName
        {
            get { return (string)m_data.Attribute("FriendlyName"); }
        }

        public bool IsDirectPrintEnabled
        {
            get { return (bool)Read().Attribute("DirectPrint"); }
            set { Write("DirectPrint", value); }
        }

        public string DirectPrintPassphrase
        {
            get { return (string)Read().Attribute("Passphrase"); }
            set { Write("Passphrase", value); }
        }

        public string DevicePassword
        {
            set { m_devicePassword = value; }
        }

        /// <summary>Reads a part of the device's data, such as its NetworkConfiguration.</summary>
        public T GetDeviceData<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), Read());
        }

        private XElement Read()
        {
            if (!(bool)m_data.Attribute("Reachable")) throw new DiscoveryTreeException(FriendlyName + " cannot be reached.");
            return m_data;
        }

        private void Write(string setting, object value)
        {
            string adminPassword = (string)Read().Attribute("AdminPassword");
            if (!string.IsNullOrEmpty(adminPassword) && adminPassword != m_devicePassword)
            {
                throw new HttpCommunicationException(new HttpResponse("401", "Unauthorized"));
            }
            m_data.SetAttributeValue(setting, value);
        }
    }
}

namespace Com.HP.App.Device.Communication
{
    public class HttpResponse
    {
        public HttpResponse(string responseCode, string responseCodeMessage)
        {
            ResponseCode = responseCode;
            ResponseCodeMessage = responseCodeMessage;
        }

        public string ResponseCode { get; private set; }
        public string ResponseCodeMessage { get; private set; }
    }

    public class HttpCommunicationException : Exception
    {
        public HttpCommunicationException(HttpResponse response)
            : base("HTTP " + response.ResponseCode + " " + response.ResponseCodeMessage)
        {
            Response = response;
        }

        public HttpResponse Response { get; private set; }
    }
}

namespace Com.HP.App.Device.DeviceSettings
{
    public enum DirectPrintSetting
    {
        DirectPrint,
        DirectPrintWithPassphrase
    }
}

namespace Com.HP.HPXML.DD.LEDMObjects
{
    public class NetworkConfiguration
    {
        private readonly XElement m_data;

        public NetworkConfiguration(XElement data)
        {
            m_data = data;
        }

        public bool IsWpaPassPhraseSupported()
        {
            return (bool)m_data.Attribute("WpaPassPhraseSupported");
        }
    }
}
