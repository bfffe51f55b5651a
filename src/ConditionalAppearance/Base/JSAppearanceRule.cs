/*
 * Turns one appearance rule's criteria into a JavaScript expression and builds client-side
 * appearance items from it. Construction converts the criteria, storing the expression and the
 * property names it reads. CreateAppearanceItems then puts the object name into that expression
 * and makes one item for each appearance attribute the rule sets: enabled, font style, visibility,
 * font color and back color. FitContext and FitViewItem decide whether the rule applies to a
 * context list and a view item id. The binding delegate is stored after CreateJSCriteria runs and
 * is passed to most items, but not to the italic or decoration style items.
 */
namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.ExpressApp.Editors;
    using System.Collections;
    public class JSAppearanceRule {
        private BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate;
        /// <summary>
        /// Filled by CreateJSCriteria with the property names the criteria reference; it stays
        /// empty when the criteria cannot be parsed.
        /// </summary>
        private List<String> usedProperties = new List<string>();
        public IAppearanceRuleProperties Appearance { get; private set; }
        public string JSCriteria { get; private set; }
        public IEnumerable<String> UsedProperties {
            get {
                return usedProperties;
            }
        }
        public JSAppearanceRule(IAppearanceRuleProperties appearanceRule) {
            this.Appearance = appearanceRule;
            CreateJSCriteria();
        }
        public JSAppearanceRule(IAppearanceRuleProperties appearanceRule, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : this(appearanceRule) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        public virtual List<IJSConditionalAppearanceItem> CreateAppearanceItems(string propertyName, string jsObjectName, ViewEditMode editMode) {
            List<IJSConditionalAppearanceItem> items = new List<IJSConditionalAppearanceItem>();
            // Every "{object}" placeholder becomes the given JavaScript object name; an empty
            // JSCriteria stays empty.
            string jsCriteria = this.JSCriteria.Replace("{object}", jsObjectName);
            if(Appearance.Enabled != null) {
                JSAppearanceItemEnabled appearanceItemEnabled = new JSAppearanceItemEnabled(propertyName, bindJSCriteriaModelPropertyDelegate);
                // The value is negated, so a rule with Enabled = false passes true here.
                appearanceItemEnabled.AddRuleCriteria(jsCriteria, !Appearance.Enabled.Value);
                items.Add(appearanceItemEnabled);
            }
            if(Appearance.FontStyle != null) {
                String name = String.Empty;
                JSAppearanceItemStyle appearanceItemStyle = null;
                // Only these four single styles match. Regular, or a combined value such as Bold |
                // Italic, hits no case, leaves appearanceItemStyle null and adds no style item.
                // Strikeout and Underline share the decoration item and differ only in the CSS
                // value.
                switch(Appearance.FontStyle) {
                    case FontStyle.Bold:
                        appearanceItemStyle = new JSAppearanceItemFontStyleBold(propertyName, bindJSCriteriaModelPropertyDelegate);
                        name = "'bold'";
                        break;
                    case FontStyle.Italic:
                        appearanceItemStyle = new JSAppearanceItemFontStyleItalic(propertyName);
                        name = "'italic'";
                        break;
                    case FontStyle.Strikeout:
                        appearanceItemStyle = new JSAppearanceItemFontStyleDecoration(propertyName);
                        name = "'line-through'";
                        break;
                    case FontStyle.Underline:
                        appearanceItemStyle = new JSAppearanceItemFontStyleDecoration(propertyName);
                        name = "'underline'";
                        break;
                }
                if(appearanceItemStyle != null) {
                    appearanceItemStyle.AddRuleCriteria(jsCriteria, name);
                    items.Add(appearanceItemStyle);
                }
            }
            if(Appearance.Visibility != null) {
                JSAppearanceItemVisibility appearanceItemVisibility = new JSAppearanceItemVisibility(propertyName, bindJSCriteriaModelPropertyDelegate);
                // Show maps to true; every other visibility value maps to false.
                appearanceItemVisibility.AddRuleCriteria(jsCriteria, Appearance.Visibility.Value == ViewItemVisibility.Show);
                items.Add(appearanceItemVisibility);
            }
            if(Appearance.FontColor != null) {
                JSAppearanceItemColor appearanceItemColor = new JSAppearanceItemColor(propertyName, bindJSCriteriaModelPropertyDelegate);
                // ColorTranslator.ToHtml gives a color name or an HTML color string, which is
                // quoted as a JavaScript string literal; for example, Color.Red becomes 'Red'.
                appearanceItemColor.AddRuleCriteria(jsCriteria, "'" + ColorTranslator.ToHtml(Appearance.FontColor.Value) + "'");
                items.Add(appearanceItemColor);
            }
            if(Appearance.BackColor != null) {
                JSAppearanceItemBase appearanceItemColor;
                // In View mode the back color is drawn as a border instead, for example '2px solid
                // Red', and a background item is used only in the other edit modes.
                if(editMode == ViewEditMode.View) {
                    appearanceItemColor = new JSAppearanceItemBorderColor(propertyName, bindJSCriteriaModelPropertyDelegate);
                    appearanceItemColor.AddRuleCriteria(jsCriteria, "'2px solid " + ColorTranslator.ToHtml(Appearance.BackColor.Value) + "'");
                } else {
                    appearanceItemColor = new JSAppearanceItemBackColor(propertyName, bindJSCriteriaModelPropertyDelegate);
                    appearanceItemColor.AddRuleCriteria(jsCriteria, "'" + ColorTranslator.ToHtml(Appearance.BackColor.Value) + "'");
                }
                items.Add(appearanceItemColor);
            }
            return items;
        }
        /// <summary>
        /// Null or empty input gives an empty list. Otherwise the text is split on
        /// AppearanceRule.Delimiters and each entry is trimmed; empty entries are dropped before
        /// trimming.
        /// </summary>
        public static List<string> Parse(string items) {
            return (string.IsNullOrEmpty(items))
                ? new List<string>()
                : items.Split(AppearanceRule.Delimiters, StringSplitOptions.RemoveEmptyEntries).Select(ent => ent.Trim()).ToList();
        }
        public bool FitContext(List<string> contexts) {
            // A rule whose context is AppearanceContextAny fits any list; otherwise the exact
            // context string must be in the list.
            return (Appearance.Context == AppearanceController.AppearanceContextAny) || contexts.Contains(Appearance.Context);
        }
        public void CreateJSCriteria() {
            // TryParse returns null for unparseable criteria, which leads to an empty JSCriteria
            // and no used properties.
            var criteria = CriteriaOperator.TryParse(Appearance.Criteria);
            if(!ReferenceEquals(criteria, null)) {
                var typeInfo = XafTypesInfo.Instance.FindTypeInfo(Appearance.DeclaringType);
                var criteriaWrapper = new CriteriaWrapper(Appearance.DeclaringType, Appearance.Criteria);
                IEnumerable<String> criteriaProperties;
                // The out parameter returns the properties the converted expression reads, which
                // are appended to usedProperties.
                JSCriteria = CriteriaToJsStyleParameterlessProcessor.ToString(criteriaWrapper.CriteriaOperator, out criteriaProperties, typeInfo);
                usedProperties.AddRange(criteriaProperties);
            } else
                JSCriteria = String.Empty;
        }
        public bool FitViewItem(string id) {
            var targets = Parse(Appearance.TargetItems);
            // "*" selects every item except those listed with it; for example, targets ["*",
            // "Name"] match every id except "Name".
            if(targets.Contains("*")) return !targets.Contains(id);
            return targets.Contains(id);
        }
    }
}
