/*
 * Builds, for one appearance attribute of one view item, a client-side getter that runs one switch
 * per stored rule and returns the ruleResult variable, which starts at the subclass default.
 * Subclasses set namePostfix and defaultValue in their constructors and choose in AddToComponent
 * where the binding goes. Items of the same type are merged with CombineValue. The result then
 * becomes either a guarded model property for detail views or a calculated field for list views.
 * Both are built by CreateRuleGetter. Calls run in list order, so a later matching rule overwrites
 * an earlier one's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Mobile;
namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    /// <summary>
    /// Called with a generated property path and a rule's criteria text; a non-null result makes
    /// the rule's switch evaluate that model property instead of inlining the criteria.
    /// </summary>
    public delegate ModelProperty BindJSCriteriaModelPropertyDelegate(string propertyPath, object value);
    public abstract class JSAppearanceItemBase : IJSConditionalAppearanceItem {
        private string propertyName;
        private Dictionary<string, object> rules = new Dictionary<string, object>();
        protected BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate;
        protected string namePostfix = "";
        protected object defaultValue;
        public JSAppearanceItemBase(string propertyName) {
            // The name is converted once here, so FullPropertyName and every generated criteria
            // path use the client form.
            this.propertyName = propertyName.ToClientIdentifier();
        }
        public JSAppearanceItemBase(string propertyName, BindJSCriteriaModelPropertyDelegate bindJSCriteriaModelPropertyDelegate)
            : this(propertyName) {
            this.bindJSCriteriaModelPropertyDelegate = bindJSCriteriaModelPropertyDelegate;
        }
        protected string FullPropertyName {
            get {
                // Example: client name Amount with postfix BackColor gives Amount_BackColor, the
                // key used for the getter and for the component binding.
                return string.Format("{0}_{1}", propertyName, namePostfix);
            }
        }
        public ModelProperty CreateModelProperty() {
            Method ruleGetter = CreateRuleGetter();
            List<LogicCall> logicCalls = new List<LogicCall>(ruleGetter.Logic.Calls);
            // The prepended switch handles a missing $model.CurrentObject ahead of the rule checks
            // that would read it.
            logicCalls.Insert(0, new LogicSwitch() {
                Expr = "!$model.CurrentObject",
                Cases = new LogicCase[]{
                    new LogicCase() {
                        ValueExpr = "true",
                        Calls = new LogicCall[]{ new LogicEvent() }
                    }}
            });
            ruleGetter.Logic.Calls = logicCalls.ToArray();
            return new ModelProperty() {
                Name = FullPropertyName,
                Getter = ruleGetter
            };
        }

        public CalculatedField CreateCalculatedField() {
            Method ruleGetter = CreateRuleGetter();
            // Unlike CreateModelProperty, no current-object guard is added; list rows are
            // evaluated against their own data object.
            return new CalculatedField() {
                Name = FullPropertyName,
                Getter = ruleGetter
            };
        }

        public Dictionary<string, object> Rules {
            get{
                return rules;
            }
        }

        public virtual void AddRuleCriteria(string criteria, object value) {
            // Indexer assignment means a repeated criteria replaces the earlier value instead of
            // throwing.
            rules[criteria] = value;
        }

        protected virtual List<LogicCall> CreateRulesLogic() {
            List<LogicCall> result = new List<LogicCall>();
            int i = 0;
            foreach (KeyValuePair<string, object> rule in rules) {
                // An empty key is an unconditional rule: the method returns at once with a single
                // assignment, discarding switches already built and ignoring later rules.
                if (string.IsNullOrEmpty(rule.Key)) {
                    return new List<LogicCall>() { 
                        new LogicSetValue() {
                            LeftExpr = "ruleResult",
                            ValueExpr = rule.Value.ToString().ToLower()
                        }
                    };
                }
                var condition = new LogicSwitch();
                ModelProperty criteriaProperty = null;
                if (bindJSCriteriaModelPropertyDelegate != null) {
                    // Example: the second rule of Amount_Color gets the path
                    // Amount_Color_Criteria_1; i counts only rules that reach this point.
                    criteriaProperty = bindJSCriteriaModelPropertyDelegate(string.Format("{0}_Criteria_{1}", FullPropertyName, i), rule.Key);
                }
                // With a bound property, the criteria text is stored as a model value and
                // evaluated at run time; otherwise it is inlined as the switch expression.
                condition.Expr = criteriaProperty != null ? string.Format("eval($model.{0})", criteriaProperty.Name) : rule.Key;
                condition.Cases = new LogicCase[]{
                    new LogicCase() {
                        ValueExpr = "true",
                        Calls = new LogicCall[]{
                            new LogicSetValue() {
                                LeftExpr = "ruleResult",
                                ValueExpr = rule.Value.ToString().ToLower()
                            }
                        }
                    }
                };
                result.Add(condition);
                i ++;
            }
            return result;
        }

        protected virtual Method CreateRuleGetter() {
            LogicVariable decision = new LogicVariable() {
                Name = "ruleResult",
                Value = defaultValue
            };
            List<LogicCall> calls = CreateRulesLogic();
            // Appended last so the getter returns ruleResult after every rule switch has run.
            calls.Add(new LogicEvent() {
                Flow = Flow.Break,
                ReturnExpr = "ruleResult"
            });
            Logic logic = new Logic();
            logic.Variables = new LogicVariable[] { decision };
            logic.Calls = calls.ToArray();
            return new Method() {
                Logic = logic
            };
        }

        public virtual void CombineValue(IJSConditionalAppearanceItem item) {
            // The cast requires item to derive from this base; the controller only passes an item
            // of the same runtime type.
            foreach (var ruleCriteria in ((JSAppearanceItemBase)item).Rules) {
                // Existing criteria win: a criteria already present keeps this item's value, and
                // only new ones are copied.
                if (!rules.ContainsKey(ruleCriteria.Key)) {
                    rules.Add(ruleCriteria.Key, ruleCriteria.Value);
                }
            }
        }

        public abstract void AddToComponent(Component component, string modelName);

    }
}
