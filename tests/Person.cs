/*
 * Declares a test business class that stacks many Appearance rules on one type, and a controller
 * whose only job is to create the Delete action that the final Action-type rule targets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;

namespace ConditionalAppearance.Mobile.Tests {
    /// <summary>
    /// Only High carries a Description, so its display text differs from its identifier.
    /// </summary>
    public enum Priority { Low, [Description("Very high")] High }

    /// <summary>
    /// Eight rules share the [Age] &gt; 60 criterion; at Age 95 all of them match, plus the [Age]
    /// &gt; 90 back color rule, so Age is both hidden and given a Yellow back color.
    /// </summary>
    [DefaultProperty("Name")]
    [Appearance(TargetItems = "Name", Criteria = "[Age] > 60", FontColor = "Red")]
    [Appearance(TargetItems = "Name", Criteria = "[Age] < 10", FontColor = "#0000FF")]
    [Appearance(TargetItems = "*;Age", Criteria = "[Age] > 90", BackColor = "Yellow")]
    [Appearance(TargetItems = "Age", Criteria = "[Age] > 60", Visibility = ViewItemVisibility.Hide)]
    [Appearance(TargetItems = "Birthday", Criteria = "[Age] > 60", Visibility = ViewItemVisibility.Show, Enabled = false)]
    [Appearance(TargetItems = "Birthday", Context = "Person_DetailView", FontColor = "Green")]
    [Appearance(TargetItems = "Priority", Criteria = "[Age] > 60", FontStyle = FontStyle.Bold)]
    [Appearance(TargetItems = "Priority", Criteria = "[Age] > 60", FontStyle = FontStyle.Italic)]
    [Appearance(TargetItems = "Priority", Criteria = "[Age] > 60", FontStyle = FontStyle.Underline)]
    [Appearance(TargetItems = "Manager", Criteria = "[Age] > 60", FontStyle = FontStyle.Strikeout)]
    [Appearance(TargetItems = "Manager", Context = "ListView", FontColor = "Green")]
    [Appearance(AppearanceItemType = "Action", TargetItems = "Delete", Criteria = "[Age] > 60")]
    public class Person {
        public string Name { get; set; }
        public int Age { get; set; }
        public DateTime Birthday { get; set; }
        public Priority Priority { get; set; }
        public Person Manager { get; set; }
    }

    public class PersonController : ViewController {
        /// <summary>
        /// Passing this to the ActionBase constructor attaches the action to the controller, so the
        /// new object needs no field.
        /// </summary>
        public PersonController() {
            new ActionBase(this, "Delete");
        }
    }
}
