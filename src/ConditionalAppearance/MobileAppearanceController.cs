/*
 * Turns the appearance rules of the current view into client-side script: hide conditions on
 * actions, component bindings, and getters on the view model. The overridden rule collection wraps
 * each collected rule in a JSAppearanceRule and stores them in allRules. After controls are
 * created, rules of item type Action that fit the current contexts add hide conditions.
 * GenerateAppearanceView groups the items created by each fitting rule by runtime type and
 * combines duplicates. It then binds them to the view item's control and registers a calculated
 * field for list views or a model property for detail views.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile.Editors;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.SystemModule;
using DevExpress.ExpressApp.Mobile.Templates;
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.ConditionalAppearance.Mobile {
    public class MobileAppearanceController : AppearanceController {
        /// <summary>
        /// Replaced, not cleared, on each collection, so a list obtained earlier from AllRules
        /// keeps the old rules.
        /// </summary>
        private List<JSAppearanceRule> allRules = new List<JSAppearanceRule>();

        public List<JSAppearanceRule> AllRules {
            get { return allRules; }
        }

        private ModelProperty BindJSCriteriaModelProperty(string propertyPath, object value) {
            // The frame's template must be a MobileWindowTemplate; the cast throws otherwise.
            var viewModelManager = ((MobileWindowTemplate)Frame.Template).ViewModelManager;
            var modelProperty = viewModelManager.RegisterProperty(propertyPath);
            // The criteria text becomes the property's default value, which the generated getter
            // reads back through eval.
            modelProperty.DefaultValue = value;
            return modelProperty;
        }

        protected override List<IAppearanceRuleProperties> CustomCollectAppearanceRules(IViewInfo view, string itemName) {
            List<IAppearanceRuleProperties> returnValue = base.CustomCollectAppearanceRules(view, itemName);
            // Reset before wrapping so rules from an earlier collection do not remain.
            allRules = new List<JSAppearanceRule>();

            foreach (IAppearanceRuleProperties appearanceRuleProperties in returnValue) {
                // The binding method is passed so the rule can register its criteria as view-model
                // properties.
                var jsAppearanceRule = new JSAppearanceRule(appearanceRuleProperties, BindJSCriteriaModelProperty);
                allRules.Add(jsAppearanceRule);
            }
            return returnValue;
        }

        private void CommandsVisibility() {
            List<JSAppearanceRule> contextRules = new List<JSAppearanceRule>();
            List<string> currentContexts = GetCurrentAppearanceContexts();
            foreach (JSAppearanceRule rule in allRules) {
                // Only rules that target actions and fit the view id or view-type context are used
                // here.
                if (rule.FitContext(currentContexts) && rule.Appearance.AppearanceItemType == "Action") {
                    contextRules.Add(rule);
                }
            }
            // Flattens the actions of every controller in the frame into one sequence.
            var actions = Frame.Controllers.Values.Select(c => c.Actions).SelectMany(a => a);
            foreach (var action in actions) {
                foreach (JSAppearanceRule rule in contextRules) {
                    if (rule.FitViewItem(action.Id)) {
                        // Each matching rule adds its own condition, so an action can carry
                        // several.
                        action.AddClientHideCondition(GetActionHideCriteria(rule.JSCriteria));
                    }
                }
            }
        }

        private string GetActionHideCriteria(string jsCriteria) {
            if (View is DetailView) {
                // Example: criteria {object}.Amount > 100 becomes $model.CurrentObject.Amount >
                // 100 in a detail view.
                return jsCriteria.Replace("{object}", "$model.CurrentObject");
            }
            // In list views the condition is true when at least one selected row matches; with no
            // selection the first clause makes it false.
            string hideCriteria = string.Format(
                "$model.SelectedItems.length > 0 && $model.SelectedItems.some(function(element, index, array) {{ return {0}; }})",
                jsCriteria.Replace("{object}", "element"));
            return hideCriteria;
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            // Action conditions are added before item bindings, for list and detail views alike.
            CommandsVisibility();
            if (View is ListView) {
                ListView listView = View as ListView;
                var listEditor = listView.Editor as MobileListEditor;
                if (listEditor != null) {
                    ListRowViewItem listRowViewItem = listEditor.RowItem;
                    List<ViewItem> viewItems = new List<ViewItem>();
                    // The row item is included with its children so rules can target the whole row
                    // as well as single columns.
                    viewItems.Add(listRowViewItem);
                    viewItems.AddRange(listRowViewItem.Items);
                    // Rows use $data both as the evaluated object and as the binding prefix.
                    GenerateAppearanceView("$data", "$data", viewItems);
                }
            }
            if (View is DetailView) {
                DetailView detailView = View as DetailView;
                // Detail views evaluate against the current object and bind components under
                // $model.
                GenerateAppearanceView("$model.CurrentObject", "$model", detailView.Items);
            }
        }

        private void GenerateAppearanceView(string jsObjectName, string modelName, IList<ViewItem> viewItems) {
            List<JSAppearanceRule> contextRules = new List<JSAppearanceRule>();
            List<string> currentContexts = GetCurrentAppearanceContexts();
            ViewEditMode currentViewMode = View.GetViewEditMode();
            foreach (JSAppearanceRule rule in allRules) {
                if (rule.FitContext(currentContexts)) {
                    contextRules.Add(rule);
                }
            }
            foreach (ViewItem viewItem in viewItems) {
                // Keyed by runtime type so that, per view item, all rules producing for example a
                // back-color item merge into a single getter.
                var itemAppearanceWithSameType = new Dictionary<Type, IJSConditionalAppearanceItem>();
                foreach (JSAppearanceRule rule in contextRules) {
                    if (rule.FitViewItem(viewItem.Id)) {
                        IJSConditionalAppearanceItem item = null;
                        foreach (IJSConditionalAppearanceItem jsAppearanceItem in rule.CreateAppearanceItems(viewItem.Id, jsObjectName, currentViewMode)) {
                            if (itemAppearanceWithSameType.TryGetValue(jsAppearanceItem.GetType(), out item)) {
                                // Merging keeps the first item's value for criteria both share.
                                item.CombineValue(jsAppearanceItem); 
                            }
                            else {
                                itemAppearanceWithSameType[jsAppearanceItem.GetType()] = jsAppearanceItem;
                            }
                        }
                        var dataExpandController = Frame.GetController<MobileDataExpandController>();
                        // When the data expand controller is active, each property used by the
                        // rule is passed to it.
                        if (dataExpandController != null && dataExpandController.Active) {
                            foreach (string usedProperty in rule.UsedProperties) {
                                dataExpandController.AddToExpand(View.ObjectTypeInfo.FindMember(usedProperty));
                            }
                        }
                        foreach (string usedProperty in rule.UsedProperties) {
                            // Only with a current object: each used member's present value is
                            // bound under CurrentObject followed by the property path.
                            if (View.CurrentObject != null) {
                                var viewModelManager = ((MobileWindowTemplate)Frame.Template).ViewModelManager;
                                viewModelManager.BindToModel("CurrentObject." + usedProperty, View.ObjectTypeInfo.FindMember(usedProperty).GetValue(View.CurrentObject));
                            }
                        }
                    }
                }
                foreach (IJSConditionalAppearanceItem groupedItem in itemAppearanceWithSameType.Values) {
                    // Items for view items without a created control get no binding and no getter.
                    if (viewItem.Control != null) {
                        groupedItem.AddToComponent(viewItem.Control as Component, modelName);
                        if (View is ListView) {
                            // List views get a per-row calculated field; detail views get a single
                            // model property.
                            AddCalcField(groupedItem.CreateCalculatedField());
                        }
                        if (View is DetailView) {
                            AddModelProperty(groupedItem.CreateModelProperty());
                        }
                    }
                }
            }
        }

        private void AddCalcField(CalculatedField calculatedField) {
            var frame = Frame as MobileWindow;
            var dataSources = frame.ViewModelManager.DataSources;
            DataSource listViewDataSource;
            // Only the data source named listViewDataSource receives the field; without it the
            // field is skipped.
            if (dataSources.TryGetValue("listViewDataSource", out listViewDataSource)) {
                List<CalculatedField> calculatedFields = listViewDataSource.CalculatedFields;
                // Names are unique per data source: a field with an existing name is not added, so
                // the first definition wins.
                if (calculatedFields.Find(f => f.Name == calculatedField.Name) == null) {
                    calculatedFields.Add(calculatedField);
                }
            }
        }

        private void AddModelProperty(ModelProperty property) {
            var frame = Frame as MobileWindow;
            // The same rule holds for model properties: the first getter registered under a name
            // is kept.
            if (!frame.ViewModelManager.Properties.ContainsKey(property.Name)) {
                frame.ViewModelManager.Properties.Add(property.Name, property);
            }
        }

        private List<string> GetCurrentAppearanceContexts() {
            List<string> result = new List<string>();
            // Contexts are the view id plus the generic detail-view or list-view context.
            result.Add(View.Id);
            if (View is DetailView) {
                result.Add(AppearanceContextDetailView);
            }
            else {
                result.Add(AppearanceContextListView);
            }
            return result;
        }
    }
}
