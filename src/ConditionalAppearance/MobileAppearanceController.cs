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
        private List<JSAppearanceRule> allRules = new List<JSAppearanceRule>();

        public List<JSAppearanceRule> AllRules {
            get { return allRules; }
        }

        private ModelProperty BindJSCriteriaModelProperty(string propertyPath, object value) {
            var vieModelManager = ((MobileWindowTemplate)Frame.Template).ViewModelManager;
            var modelProperty = vieModelManager.RegisterProperty(propertyPath);
            modelProperty.DefaultValue = value;
            return modelProperty;
        }

        protected override List<IAppearanceRuleProperties> CustomCollectAppearanceRules(IViewInfo view, string itemName) {
            List<IAppearanceRuleProperties> returnValue = base.CustomCollectAppearanceRules(view, itemName);
            allRules = new List<JSAppearanceRule>();

            foreach (IAppearanceRuleProperties appearanceRuleProperties in returnValue) {
                var jSAppearanceRule = new JSAppearanceRule(appearanceRuleProperties, new BindJSCriteriaModelPropertyDelegate(this.BindJSCriteriaModelProperty));
                allRules.Add(jSAppearanceRule);
            }
            return returnValue;
        }

        private void CommandsVisability() {
            List<JSAppearanceRule> appearanceMap = new List<JSAppearanceRule>();
            List<string> currentContexts = GetCurrentAppearanceContexts();
            foreach (JSAppearanceRule appearanceItem in allRules) {
                if (appearanceItem.FitContext(currentContexts) && appearanceItem.Appearance.AppearanceItemType == "Action") {
                    appearanceMap.Add(appearanceItem);
                }
            }
            var actions = Frame.Controllers.Values.Select(c => c.Actions).SelectMany(a => a);
            foreach (var action in actions) {
                foreach (JSAppearanceRule conditionalAppearanceItem in appearanceMap) {
                    if (conditionalAppearanceItem.FitViewItem(action.Id)) {
                        action.AddClientHideCondition(GetActionHideCriteria(conditionalAppearanceItem.JSCriteria));
                    }
                }
            }
        }

        private string GetActionHideCriteria(string jsCriteria) {
            if (View is DetailView) {
                return jsCriteria.Replace("{object}", "$model.CurrentObject");
            }
            string hideCriteria = string.Format(
                "$model.SelectedItems.length > 0 && $model.SelectedItems.some(function(element, index, array) {{ return {0}; }})",
                jsCriteria.Replace("{object}", "element"));
            return hideCriteria;
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            CommandsVisability();
            if (View is ListView) {
                ListView listView = View as ListView;
                var listEditor = listView.Editor as MobileListEditor;
                if (listEditor != null) {
                    ListRowViewItem listRowViewItem = listEditor.RowItem;
                    List<ViewItem> viewItems = new List<ViewItem>();
                    viewItems.Add(listRowViewItem);
                    viewItems.AddRange(listRowViewItem.Items);
                    GenerateAppearanceView("$data", "$data", viewItems);
                }
            }
            if (View is DetailView) {
                DetailView detailView = View as DetailView;
                GenerateAppearanceView("$model.CurrentObject", "$model", detailView.Items);
            }
        }

        private void GenerateAppearanceView(string jsObjectName, string modelName, IList<ViewItem> viewItems) {
            List<JSAppearanceRule> appearanceMap = new List<JSAppearanceRule>();
            List<string> currentContexts = GetCurrentAppearanceContexts();
            ViewEditMode currentViewMode = View.GetViewEditMode();
            foreach (JSAppearanceRule appearanceItem in allRules) {
                if (appearanceItem.FitContext(currentContexts)) {
                    appearanceMap.Add(appearanceItem);
                }
            }
            foreach (ViewItem viewItem in viewItems) {
                var itemAppearanceWithSameType = new Dictionary<Type, IJSConditionalAppearanceItem>();
                foreach (JSAppearanceRule conditionalAppearanceItem in appearanceMap) {
                    if (conditionalAppearanceItem.FitViewItem(viewItem.Id)) {
                        IJSConditionalAppearanceItem item = null;
                        foreach (IJSConditionalAppearanceItem jsAppearanceItem in conditionalAppearanceItem.CreateAppearanceItems(viewItem.Id, jsObjectName, currentViewMode)) {
                            if (itemAppearanceWithSameType.TryGetValue(jsAppearanceItem.GetType(), out item)) {
                                item.CombineValue(jsAppearanceItem); 
                            }
                            else {
                                itemAppearanceWithSameType[jsAppearanceItem.GetType()] = jsAppearanceItem;
                            }
                        }
                        var dataExpandController = Frame.GetController<MobileDataExpandController>();
                        if (dataExpandController != null && dataExpandController.Active) {
                            foreach (string usedProperty in conditionalAppearanceItem.UsedProperties) {
                                dataExpandController.AddToExpand(View.ObjectTypeInfo.FindMember(usedProperty));
                            }
                        }
                        foreach (string usedProperty in conditionalAppearanceItem.UsedProperties) {
                            if (View.CurrentObject != null) {
                                var viewModelManager = ((MobileWindowTemplate)Frame.Template).ViewModelManager;
                                viewModelManager.BindToModel("CurrentObject." + usedProperty, View.ObjectTypeInfo.FindMember(usedProperty).GetValue(View.CurrentObject));
                            }
                        }
                    }
                }
                foreach (IJSConditionalAppearanceItem groupedActions in itemAppearanceWithSameType.Values) {
                    if (viewItem.Control != null) {
                        groupedActions.AddToComponent(viewItem.Control as Component, modelName);
                        if (View is ListView) {
                            AddCalcField(groupedActions.CreateCalculatedField());
                        }
                        if (View is DetailView) {
                            AddModelProperty(groupedActions.CreateModelProperty());
                        }
                    }
                }
            }
        }

        private void AddCalcField(CalculatedField calculatedField) {
            var frame = Frame as MobileWindow;
            var dataSources = frame.ViewModelManager.DataSources;
            DataSource listViewDataSource;
            if (dataSources.TryGetValue("listViewDataSource", out listViewDataSource)) {
                List<CalculatedField> calculatedFields = listViewDataSource.CalculatedFields;
                if (calculatedFields.Find(f => f.Name == calculatedField.Name) == null) {
                    calculatedFields.Add(calculatedField);
                }
            }
        }

        private void AddModelProperty(ModelProperty property) {
            var frame = Frame as MobileWindow;
            if (!frame.ViewModelManager.Properties.ContainsKey(property.Name)) {
                frame.ViewModelManager.Properties.Add(property.Name, property);
            }
        }

        private List<string> GetCurrentAppearanceContexts() {
            List<string> result = new List<string>();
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
