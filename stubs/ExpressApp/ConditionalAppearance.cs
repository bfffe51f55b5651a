// Stand-in for the XAF Conditional Appearance module's platform-independent part: the rule properties,
// the [Appearance] attribute that declares them on a business class, and the controller that collects them.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ExpressApp.Editors;

namespace DevExpress.ExpressApp.ConditionalAppearance {
    public interface IAppearanceRuleProperties {
        string Criteria { get; }
        string TargetItems { get; }
        string Context { get; }
        string AppearanceItemType { get; }
        Type DeclaringType { get; }
        bool? Enabled { get; }
        FontStyle? FontStyle { get; }
        ViewItemVisibility? Visibility { get; }
        Color? FontColor { get; }
        Color? BackColor { get; }
    }
    /// <summary>
    /// Has no constructor taking a rule id, unlike XAF's AppearanceAttribute, whose constructors
    /// take the rule's id as their first argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AppearanceAttribute : Attribute, IAppearanceRuleProperties {
        private bool? enabled;
        private FontStyle? fontStyle;
        private ViewItemVisibility? visibility;
        public string Criteria { get; set; }
        public string TargetItems { get; set; }
        public string Context { get; set; } = AppearanceController.AppearanceContextAny;
        public string AppearanceItemType { get; set; } = "ViewItem";
        public Type DeclaringType { get; set; }
        public string FontColor { get; set; }
        public string BackColor { get; set; }
        public bool Enabled {
            get { return enabled ?? true; }
            set { enabled = value; }
        }
        public FontStyle FontStyle {
            get { return fontStyle ?? FontStyle.Regular; }
            set { fontStyle = value; }
        }
        public ViewItemVisibility Visibility {
            get { return visibility ?? ViewItemVisibility.Show; }
            set { visibility = value; }
        }
        bool? IAppearanceRuleProperties.Enabled {
            get { return enabled; }
        }
        FontStyle? IAppearanceRuleProperties.FontStyle {
            get { return fontStyle; }
        }
        ViewItemVisibility? IAppearanceRuleProperties.Visibility {
            get { return visibility; }
        }
        Color? IAppearanceRuleProperties.FontColor {
            get { return ToColor(FontColor); }
        }
        Color? IAppearanceRuleProperties.BackColor {
            get { return ToColor(BackColor); }
        }
        private static Color? ToColor(string colorName) {
            return string.IsNullOrEmpty(colorName) ? (Color?)null : ColorTranslator.FromHtml(colorName);
        }
    }
    public static class AppearanceRule {
        public static readonly char[] Delimiters = { ';', ',' };
    }
    public class AppearanceController : ViewController {
        public const string AppearanceContextAny = "Any";
        public const string AppearanceContextDetailView = "DetailView";
        public const string AppearanceContextListView = "ListView";
        protected virtual List<IAppearanceRuleProperties> CustomCollectAppearanceRules(IViewInfo view, string itemName) {
            Type objectType = view.ObjectTypeInfo.Type;
            var rules = new List<IAppearanceRuleProperties>();
            foreach (AppearanceAttribute attribute in Attribute.GetCustomAttributes(objectType, typeof(AppearanceAttribute))) {
                attribute.DeclaringType = objectType;
                rules.Add(attribute);
            }
            return rules;
        }
        protected internal override void OnViewControlsCreated() {
            // The collected rules are discarded and nothing is applied to the view in this stub.
            // XAF's controller applies the rules to the view's items.
            CustomCollectAppearanceRules(View, null);
            base.OnViewControlsCreated();
        }
    }
}
