using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace AppCore.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void StartRegistrationsAndMessagesReachBothNamesOfTheRegistry()
        {
            // As 024's BootStrapBase.RegisterScopedService registers (BootStrapBase itself needs WPF's types).
            ZoneApplication.Current.Services.RegisterService<IAppProductService, TestProductService>(false);
            int handled = 0;
            try
            {
                // The WPF core locates and sends through ApplicationInstance, the start registers in ZoneApplication.
                IAppProductService product = ApplicationInstance.Current.Services.Locate<IAppProductService>();
                Assert.Equal("DATA-CLNR", product.ProductCode);
                Assert.Same(product, ZoneApplication.Current.Services.Locate<IAppProductService>());

                ZoneApplication.Current.Mediator.Register<MsgLicenseChanged>(this, (sender, message) => ++handled > 0);
                Assert.Equal(1, ApplicationInstance.Current.Mediator.SendAll(this, new MsgLicenseChanged()));
                Assert.Equal(1, handled);
            }
            finally
            {
                ZoneApplication.Current.Mediator.UnRegister(this);
                ZoneApplication.Current.Services.Remove<IAppProductService>();
            }
        }
    }
}
