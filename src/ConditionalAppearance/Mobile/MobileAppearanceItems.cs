/*
 * Defines the two non-style appearance items, which bind a titled component's Visible or Disabled
 * property to the generated getter instead of a style key. Visibility falls back to true and the
 * enabled item, named with the Disabled postfix, to false, so a component stays shown and enabled
 * when no rule matches.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    public class JSAppearanceItemVisibility : JSAppearanceItemBase {

        public JSAppearanceItemVisibility(string propertyName) : base(propertyName) {
            namePostfix = "Visible";
            defaultValue = true;
        }
        public JSAppearanceItemVisibility(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        public override void AddToComponent(Component component, string modelName) {
            var titledComponent = component as TitledComponent;
            titledComponent.Visible = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemEnabled : JSAppearanceItemBase {

        public JSAppearanceItemEnabled(string propertyName) : base(propertyName) {
            // Values are for the Disabled property, so a rule value of true disables the
            // component.
            namePostfix = "Disabled";
            defaultValue = false;
        }
        public JSAppearanceItemEnabled(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        public override void AddToComponent(Component component, string modelName) {
            var titledComponent = component as TitledComponent;
            titledComponent.Disabled = modelName + "." + FullPropertyName;
        }
    }
}
