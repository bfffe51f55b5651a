/*
 * Defines the style-based appearance items, each of which writes a binding expression into one key
 * of a titled component's Style dictionary. JSAppearanceItemStyle casts the component and
 * delegates to SetStyleProperty. Each subclass sets its postfix and fallback value in its
 * constructor and picks the style key. The bound text is the model name, a dot and the item's full
 * name, so the component reads the getter built by the base class. The two-argument constructors
 * first chain to the one-argument ones, which set postfix and default, and then store the
 * criteria-binding delegate.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Mobile;

namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    public abstract class JSAppearanceItemStyle : JSAppearanceItemBase {

        public JSAppearanceItemStyle(string propertyName) : base(propertyName) { }
        /// <summary>
        /// The subclasses here chain to their own one-argument constructor instead and assign the
        /// delegate afterwards, so this overload is not on their path.
        /// </summary>
        public JSAppearanceItemStyle(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : base(propertyName, bindJSCriteriaModelPropertyDelegate) { }
        public override void AddToComponent(Component component, string modelName) {
            // A direct cast: a component that is not a TitledComponent raises InvalidCastException
            // here.
            var titledComponent = (TitledComponent)component;
            SetStyleProperty(titledComponent.Style, modelName);
        }
        /// <summary>
        /// Implementations store the binding path under their own style key; an existing entry
        /// under that key is overwritten, so at most one item per key is bound.
        /// </summary>
        protected abstract void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName);
    }
    public class JSAppearanceItemBackColor : JSAppearanceItemStyle {

        public JSAppearanceItemBackColor(string propertyName) : base(propertyName) {
            namePostfix = "BackColor";
            // inherit is returned when no rule matches, leaving the background to the surrounding
            // style.
            defaultValue = "inherit";
        }

        public JSAppearanceItemBackColor(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate) :
            this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            // Example: model name $model and full name Amount_BackColor give
            // $model.Amount_BackColor.
            styleProperties["backgroundColor"] = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemBorderColor : JSAppearanceItemStyle {

        public JSAppearanceItemBorderColor(string propertyName) : base(propertyName) {
            namePostfix = "BorderColor";
            // Null default: with no matching rule the getter returns null rather than a style
            // keyword such as inherit.
            defaultValue = null;
        }

        public JSAppearanceItemBorderColor(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate) :
            this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            // Unlike the other items, this binds the border key itself, not a color-specific key.
            styleProperties["border"] = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemColor : JSAppearanceItemStyle {

        public JSAppearanceItemColor(string propertyName) : base(propertyName) {
            namePostfix = "Color";
            // As with back color, inherit keeps the text color from the surrounding style when no
            // rule matches.
            defaultValue = "inherit";
        }

        public JSAppearanceItemColor(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate) :
            this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            styleProperties["color"] = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemFontStyleBold : JSAppearanceItemStyle {

        public JSAppearanceItemFontStyleBold(string propertyName) : base(propertyName) {
            namePostfix = "FontStyleBold";
            // Falls back to inherit so the weight comes from the surrounding style unless a rule
            // matches.
            defaultValue = "inherit";
        }

        public JSAppearanceItemFontStyleBold(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate) :
            this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }

        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            // A rule value of Bold reaches fontWeight as bold, because the base class lowercases
            // every rule value.
            styleProperties["fontWeight"] = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemFontStyleItalic : JSAppearanceItemStyle {

        public JSAppearanceItemFontStyleItalic(string propertyName)
            : base(propertyName) {
            namePostfix = "FontStyleItalic";
            // inherit keeps the surrounding font style when no rule matches.
            defaultValue = "inherit";
        }
        public JSAppearanceItemFontStyleItalic(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }

        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            // Example: a value of Italic is emitted as italic for the fontStyle key.
            styleProperties["fontStyle"] = modelName + "." + FullPropertyName;
        }
    }
    public class JSAppearanceItemFontStyleDecoration : JSAppearanceItemStyle {
        public JSAppearanceItemFontStyleDecoration(string propertyName) : base(propertyName) { 
            namePostfix = "FontStyleDecoration";
            // inherit leaves any decoration from the surrounding style unless a rule matches.
            defaultValue = "inherit";
        }
        public JSAppearanceItemFontStyleDecoration(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate) 
            : this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }

        protected override void SetStyleProperty(IDictionary<string, string> styleProperties, string modelName) {
            // Binding target for textDecoration; the value is the lowercased rule value, such as
            // underline for Underline.
            styleProperties["textDecoration"] = modelName + "." + FullPropertyName;
        }
    }
}
