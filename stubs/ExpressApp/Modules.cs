// Stand-in for the XAF host's module system: the module base class that the host loads plug-ins through,
// the modules that the Conditional Appearance mobile module requires, and the toolbox attributes.
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp {
    /// <summary>
    /// Declares no members in this stub, unlike XAF's IObjectSpace, which exposes object creation,
    /// querying and committing.
    /// </summary>
    public interface IObjectSpace { }
    public class ModuleTypeList : List<Type> {
        public ModuleTypeList(params Type[] types) : base(types) { }
    }
    public abstract class ModuleBase {
        public IEnumerable<Type> ControllerTypes {
            get { return GetDeclaredControllerTypes(); }
        }
        public ModuleTypeList RequiredModuleTypes {
            get { return GetRequiredModuleTypesCore(); }
        }
        protected virtual IEnumerable<Type> GetRegularTypes() {
            return Type.EmptyTypes;
        }
        protected virtual IEnumerable<Type> GetDeclaredExportedTypes() {
            return Type.EmptyTypes;
        }
        protected virtual IEnumerable<Type> GetDeclaredControllerTypes() {
            return Type.EmptyTypes;
        }
        protected virtual ModuleTypeList GetRequiredModuleTypesCore() {
            return new ModuleTypeList();
        }
        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            return ModuleUpdater.EmptyModuleUpdaters;
        }
    }
}
namespace DevExpress.ExpressApp.Updating {
    public class ModuleUpdater {
        public static readonly IEnumerable<ModuleUpdater> EmptyModuleUpdaters = new ModuleUpdater[0];
    }
}
namespace DevExpress.ExpressApp.ConditionalAppearance {
    /// <summary>
    /// Empty here, so it adds no controller types, while XAF's module supplies the appearance
    /// controllers.
    /// </summary>
    public sealed class ConditionalAppearanceModule : ModuleBase { }
}
namespace DevExpress.ExpressApp.Mobile.SystemModule {
    public sealed class SystemMobileModule : ModuleBase {
        protected override IEnumerable<Type> GetDeclaredControllerTypes() {
            return new Type[] { typeof(MobileDataExpandController) };
        }
    }
    public class MobileDataExpandController : Controller {
        private readonly List<IMemberInfo> expandedMembers = new List<IMemberInfo>();
        public IEnumerable<IMemberInfo> ExpandedMembers {
            get { return expandedMembers; }
        }
        public void AddToExpand(IMemberInfo member) {
            if (!expandedMembers.Exists(m => m.Name == member.Name)) {
                expandedMembers.Add(member);
            }
        }
    }
}
namespace DevExpress.Utils {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolboxTabNameAttribute : Attribute {
        public ToolboxTabNameAttribute(string tabName) { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DXToolboxItemAttribute : Attribute {
        public DXToolboxItemAttribute(bool visible) { }
    }
}
