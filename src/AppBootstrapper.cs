/*
 * Starts the shell with MEF: Configure builds a container over this assembly's exports and adds
 * one window manager, one event aggregator and one device list, each a single object shared by
 * every importer. GetInstance resolves each request from that container.
 */
namespace HP.UIShell
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using Caliburn.Micro;
    using Com.HP.App.Device.DeviceSearch;
    using HP.UIShell.Contracts;

    /// <summary>
    /// Composes the window manager, the event aggregator, the discovered devices and the parts of
    /// this assembly with MEF, then shows the shell.
    /// </summary>
    public class AppBootstrapper : Bootstrapper<IShell>
    {
        private CompositionContainer m_container;

        protected override void Configure()
        {
            m_container = new CompositionContainer(new AssemblyCatalog(typeof(AppBootstrapper).Assembly));

            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue<ILocalDevices>(new LocalDevices());
            m_container.Compose(batch);
        }

        protected override object GetInstance(Type serviceType, string key)
        {
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
            // First throws when nothing is exported under the contract. With no key, the contract
            // comes from the type. When there are several exports, the first is taken.
            return m_container.GetExportedValues<object>(contract).First();
        }
    }
}
