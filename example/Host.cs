// The host's part: loads a module with the modules it requires, as the XAF host does, and puts all
// their controllers into a mobile window.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Mobile;

namespace ConditionalAppearanceExample {
    public static class Host {
        public static List<ModuleBase> LoadModules(Type moduleType) {
            var modules = new List<ModuleBase>();
            AddModule(moduleType, modules);
            return modules;
        }
        private static void AddModule(Type moduleType, List<ModuleBase> modules) {
            if (modules.Exists(m => m.GetType() == moduleType)) {
                return;
            }
            var module = (ModuleBase)Activator.CreateInstance(moduleType);
            foreach (Type requiredModuleType in module.RequiredModuleTypes) {
                AddModule(requiredModuleType, modules);
            }
            modules.Add(module);
        }
        public static MobileWindow CreateWindow(IEnumerable<ModuleBase> modules, params Controller[] ownControllers) {
            IEnumerable<Controller> controllers = modules.SelectMany(m => m.ControllerTypes).Select(t => (Controller)Activator.CreateInstance(t));
            return new MobileWindow(controllers.Concat(ownControllers));
        }
    }
}
