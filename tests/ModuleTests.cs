/*
 * Loads the mobile conditional appearance module through the test host, checks that it declares
 * exactly one controller type and two required module types in a fixed order, then builds a window
 * from the loaded modules and checks that both the appearance and data expand controllers are
 * present.
 */
using System.Linq;
using ConditionalAppearanceExample;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.ConditionalAppearance.Mobile;
using DevExpress.ExpressApp.Mobile.SystemModule;
using Xunit;

namespace ConditionalAppearance.Mobile.Tests {
    public class ModuleTests {
        [Fact]
        public void HostLoadsTheModuleWithItsControllerAndRequiredModules() {
            var modules = Host.LoadModules(typeof(ConditionalAppearanceMobileModule));
            var module = modules.OfType<ConditionalAppearanceMobileModule>().Single();
            Assert.Equal(new[] { typeof(MobileAppearanceController) }, module.ControllerTypes);
            Assert.Equal(new[] { typeof(ConditionalAppearanceModule), typeof(SystemMobileModule) }, module.RequiredModuleTypes);
            var window = Host.CreateWindow(modules);
            Assert.NotNull(window.GetController<MobileAppearanceController>());
            Assert.NotNull(window.GetController<MobileDataExpandController>());
        }
    }
}
