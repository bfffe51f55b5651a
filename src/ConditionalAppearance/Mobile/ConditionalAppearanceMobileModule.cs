/*
 * Registers a module that contributes the mobile appearance controller and pulls in the base
 * conditional appearance module and the mobile system module; it exports no types and returns no
 * database updaters.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Mobile.SystemModule;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.ConditionalAppearance;
namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    [ToolboxTabName("DX.17.2: XAF Modules")]
    [ToolboxBitmap(typeof(ConditionalAppearanceMobileModule), "Resources.Toolbox_Module_ConditionalAppearance_Mobile.ico")]
    [Description("Provides the capability to customize the view's editors appearance against business rules in XAF Mobile applications.")]
    [ToolboxItemFilter("Xaf.Platform.Mobile")]
    [DXToolboxItem(true)]
    public sealed class ConditionalAppearanceMobileModule : ModuleBase {
        protected override IEnumerable<Type> GetRegularTypes() {
            return null;
        }
        protected override IEnumerable<Type> GetDeclaredExportedTypes() {
            return Type.EmptyTypes;
        }
        protected override IEnumerable<Type> GetDeclaredControllerTypes() {
            // The only controller contributed here; it turns appearance rules into client-side
            // bindings on mobile views.
            return new Type[] { typeof(MobileAppearanceController) };
        }
        protected override ModuleTypeList GetRequiredModuleTypesCore() {
            // Listing both modules makes them load whenever this one does, so base rule collection
            // and mobile view-model support are present.
            return new ModuleTypeList(new Type[]{
                typeof(ConditionalAppearanceModule),
                typeof(SystemMobileModule) });
        }
        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            return ModuleUpdater.EmptyModuleUpdaters;
        }
    }
}
