/*
 * Each test builds a mobile window from ConditionalAppearanceMobileModule, the modules it requires
 * and a PersonController, and shows a Person detail or list view in it. It then checks what the
 * rules produced: view model properties and their getters, list data source calculated fields,
 * style keys bound on item components, and action hide conditions. Rule flattens getter logic into
 * short strings so the expected rules can be compared as arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConditionalAppearanceExample;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance.Mobile;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.Editors;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Mobile.SystemModule;
using Xunit;

namespace ConditionalAppearance.Mobile.Tests {
    public class AppearanceTests {
        /// <summary>
        /// Shared by several tests. Its age of 70 is above the 60 in the expected criteria, and it
        /// appears as the bound value of CurrentObject.Age.
        /// </summary>
        private static readonly Person person = new Person() { Name = "Ann", Age = 70 };

        /// <summary>
        /// Every call loads the modules afresh and creates a new window, so views shown by
        /// different calls do not share a window. Host.LoadModules puts required modules before the
        /// module needing them and skips types already added.
        /// </summary>
        private static MobileWindow Show(View view) {
            MobileWindow window = Host.CreateWindow(Host.LoadModules(typeof(ConditionalAppearanceMobileModule)), new PersonController());
            window.SetView(view);
            return window;
        }
        /// <summary>
        /// Single throws when no item, or more than one, has this id, and the cast throws for a
        /// control that is not a TitledComponent. Either case fails the test rather than giving an
        /// empty style.
        /// </summary>
        private static IDictionary<string, string> Style(DetailView view, string id) {
            return ((TitledComponent)view.Items.Single(item => item.Id == id).Control).Style;
        }
        /// <summary>
        /// Calls for which Rule gives null are dropped, such as the final LogicEvent returning the
        /// result, so only assignments remain, in their original order.
        /// </summary>
        private static string[] Rules(Method getter) {
            return getter.Logic.Calls.Select(Rule).Where(rule => rule != null).ToArray();
        }
        /// <summary>
        /// For a switch, only the first call of its first case is read. A switch on
        /// eval($model.X_Criteria_0) whose case sets 'red' gives "eval($model.X_Criteria_0) =&gt;
        /// 'red'". A bare LogicSetValue gives just its value, and any other call gives null.
        /// </summary>
        private static string Rule(LogicCall call) {
            var condition = call as LogicSwitch;
            var setValue = (condition != null ? condition.Cases[0].Calls[0] : call) as LogicSetValue;
            return setValue == null ? null : (condition != null ? condition.Expr + " => " : "") + setValue.ValueExpr;
        }
        /// <summary>
        /// The indexer throws KeyNotFoundException when the window registered no property of that
        /// name.
        /// </summary>
        private static string[] Rules(MobileWindow window, string property) {
            return Rules(window.ViewModelManager.Properties[property].Getter);
        }

        [Fact]
        public void DetailViewGetsRulePropertiesBindingsAndExpandedMembers() {
            var view = new DetailView(person, ViewEditMode.Edit);
            MobileWindow window = Show(view);
            var properties = window.ViewModelManager.Properties;
            // Each criteria gets its own property holding the JavaScript text, and the Name_Color
            // getter evaluates these in rule order.
            Assert.Equal("($model.CurrentObject.Age > 60)", properties["Name_Color_Criteria_0"].DefaultValue);
            Assert.Equal(new[] { "eval($model.Name_Color_Criteria_0) => 'red'", "eval($model.Name_Color_Criteria_1) => '#0000ff'" },
                Rules(window, "Name_Color"));
            Logic logic = properties["Name_Color"].Getter.Logic;
            Assert.Equal("inherit", logic.Variables.Single(v => v.Name == "ruleResult").Value);
            Assert.Equal("ruleResult", ((LogicEvent)logic.Calls.Last()).ReturnExpr);
            Assert.Equal("$model.Name_Color", Style(view, "Name")["color"]);
            Assert.Equal(70, properties["CurrentObject.Age"].DefaultValue);
            // Age, the member the criteria reads, is expected among the expanded members.
            Assert.Contains("Age", window.GetController<MobileDataExpandController>().ExpandedMembers.Select(m => m.Name));
        }

        [Fact]
        public void ListViewGetsCalculatedFieldsBoundToData() {
            var view = new ListView(typeof(Person));
            MobileWindow window = Show(view);
            // In a list view the rule getters become calculated fields of listViewDataSource.
            // Their criteria read $data instead of $model.CurrentObject, and no Name_Color model
            // property is registered.
            List<CalculatedField> fields = window.ViewModelManager.DataSources["listViewDataSource"].CalculatedFields;
            Assert.Equal(new[] { "eval($model.Name_Color_Criteria_0) => 'red'", "eval($model.Name_Color_Criteria_1) => '#0000ff'" },
                Rules(fields.Single(f => f.Name == "Name_Color").Getter));
            // Manager_Color's getter holds a bare LogicSetValue rather than a switch, so Rule
            // returns only its value.
            Assert.Equal(new[] { "'green'" }, Rules(fields.Single(f => f.Name == "Manager_Color").Getter));
            Assert.Equal("($data.Age > 60)", window.ViewModelManager.Properties["Name_Color_Criteria_0"].DefaultValue);
            Assert.False(window.ViewModelManager.Properties.ContainsKey("Name_Color"));
            ListRowViewItem rowItem = ((MobileListEditor)view.Editor).RowItem;
            Assert.Equal("$data.Name_Color", ((TitledComponent)rowItem.Items.Single(item => item.Id == "Name").Control).Style["color"]);
            Assert.Equal("$data.Row_BorderColor", ((TitledComponent)rowItem.Control).Style["border"]);
        }

        [Fact]
        public void ActionRuleGivesHideConditions() {
            // In a detail view the hide condition tests the current object. In a list view it
            // holds only when something is selected and some selected element matches.
            Assert.Equal(new[] { "($model.CurrentObject.Age > 60)" },
                Show(new DetailView(person, ViewEditMode.Edit)).GetController<PersonController>().Actions.Single().ClientHideConditions);
            Assert.Equal(new[] { "$model.SelectedItems.length > 0 && $model.SelectedItems.some(function(element, index, array) { return (element.Age > 60); })" },
                Show(new ListView(typeof(Person))).GetController<PersonController>().Actions.Single().ClientHideConditions);
        }

        [Fact]
        public void VisibilityAndEnabledRulesSetVisibleAndDisabled() {
            var view = new DetailView(person, ViewEditMode.Edit);
            MobileWindow window = Show(view);
            // A hiding rule yields false for its _Visible property, while Birthday's rules yield
            // true for both _Visible and _Disabled, to which the component's Visible and Disabled
            // are bound.
            Assert.Equal(new[] { "eval($model.Age_Visible_Criteria_0) => false" }, Rules(window, "Age_Visible"));
            Assert.Equal(new[] { "eval($model.Birthday_Visible_Criteria_0) => true" }, Rules(window, "Birthday_Visible"));
            Assert.Equal(new[] { "eval($model.Birthday_Disabled_Criteria_0) => true" }, Rules(window, "Birthday_Disabled"));
            var birthday = (TitledComponent)view.Items.Single(item => item.Id == "Birthday").Control;
            Assert.Equal("$model.Birthday_Visible", birthday.Visible);
            Assert.Equal("$model.Birthday_Disabled", birthday.Disabled);
        }

        [Fact]
        public void BackColorIsABorderInViewModeAndABackgroundInEditMode() {
            // In view mode the back color is bound as a border whose rule value is a full border
            // text. In edit mode it is bound as backgroundColor, with no border key.
            var view = new DetailView(new Person() { Age = 95 }, ViewEditMode.View);
            MobileWindow window = Show(view);
            Assert.Equal("$model.Name_BorderColor", Style(view, "Name")["border"]);
            Assert.Equal(new[] { "eval($model.Name_BorderColor_Criteria_0) => '2px solid yellow'" }, Rules(window, "Name_BorderColor"));
            var editView = new DetailView(person, ViewEditMode.Edit);
            Show(editView);
            Assert.Equal("$model.Name_BackColor", Style(editView, "Name")["backgroundColor"]);
            Assert.False(Style(editView, "Name").ContainsKey("border"));
        }

        [Fact]
        public void FontStylesGetTheirOwnStyleKeys() {
            var view = new DetailView(person, ViewEditMode.Edit);
            MobileWindow window = Show(view);
            IDictionary<string, string> priority = Style(view, "Priority");
            Assert.Equal("$model.Priority_FontStyleBold", priority["fontWeight"]);
            Assert.Equal("$model.Priority_FontStyleItalic", priority["fontStyle"]);
            Assert.Equal("$model.Priority_FontStyleDecoration", priority["textDecoration"]);
            // Unlike the color rules, these cases hold the criteria text inline instead of eval of
            // a separate _Criteria_ property.
            Assert.Equal(new[] { "($model.CurrentObject.Age > 60) => 'underline'" }, Rules(window, "Priority_FontStyleDecoration"));
            Assert.Equal(new[] { "($model.CurrentObject.Age > 60) => 'line-through'" }, Rules(window, "Manager_FontStyleDecoration"));
        }

        [Fact]
        public void TargetItemsAndContextChooseTheItems() {
            var view = new DetailView(person, ViewEditMode.Edit);
            Show(view);
            // Rules reach only their target items. Manager gets a back color but no font color,
            // Age gets no back color, and Birthday gets a font color.
            Assert.True(Style(view, "Manager").ContainsKey("backgroundColor"));
            Assert.False(Style(view, "Age").ContainsKey("backgroundColor"));
            Assert.False(Style(view, "Manager").ContainsKey("color"));
            Assert.Equal("$model.Birthday_Color", Style(view, "Birthday")["color"]);
        }
    }
}
