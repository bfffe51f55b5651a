// The example: shows a detail view and a list view of a small business class through the Conditional
// Appearance mobile module, and prints as JSON what the host would send to the mobile client.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.ConditionalAppearance.Mobile;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.Editors;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Mobile.SystemModule;

namespace ConditionalAppearanceExample {
    public enum Priority { Low, Normal, High }

    /// <summary>
    /// AppearanceController.CustomCollectAppearanceRules reads these attributes and sets
    /// DeclaringType to Task. Values left unset read as null through IAppearanceRuleProperties, so
    /// the first rule gives FontColor Red with a null Enabled, Visibility and BackColor.
    /// </summary>
    [DefaultProperty("Subject")]
    [Appearance(TargetItems = "Subject", Criteria = "[Priority] = 'High'", FontColor = "Red")]
    [Appearance(TargetItems = "*;Done", Criteria = "IsOutlookIntervalToday([DueDate])", BackColor = "Yellow")]
    [Appearance(TargetItems = "Subject", Criteria = "[Done]", FontStyle = FontStyle.Strikeout)]
    [Appearance(TargetItems = "Priority", Criteria = "[Done] = True", Enabled = false)]
    [Appearance(TargetItems = "DueDate", Criteria = "[Done] And [DueDate] < LocalDateTimeToday()", Visibility = ViewItemVisibility.Hide)]
    [Appearance(AppearanceItemType = "Action", TargetItems = "Delete", Criteria = "Not [Done]")]
    public class Task {
        public string Subject { get; set; }
        public Priority Priority { get; set; }
        public DateTime DueDate { get; set; }
        public bool Done { get; set; }
    }

    /// <summary>
    /// Declares the Delete action that the last rule on Task targets with AppearanceItemType
    /// "Action".
    /// </summary>
    public class TaskController : ViewController {
        public TaskController() {
            new ActionBase(this, "Delete");
        }
    }

    public static class Program {
        public static void Main() {
            // Required modules are added depth first, ahead of the module that needs them, and a
            // type that is already loaded is skipped.
            List<ModuleBase> modules = Host.LoadModules(typeof(ConditionalAppearanceMobileModule));
            // Priority High and a DueDate of today satisfy the first two rules' criteria. Done
            // stays false, so the strikeout, disabling and hiding criteria fail.
            var task = new Task() { Subject = "Write the report", Priority = Priority.High, DueDate = DateTime.Today };
            Show(modules, new DetailView(task, ViewEditMode.Edit));
            Show(modules, new ListView(typeof(Task)));
        }
        private static void Show(List<ModuleBase> modules, View view) {
            // Each call builds a new window with new controller instances, so nothing gathered for
            // the detail view carries into the list view.
            MobileWindow window = Host.CreateWindow(modules, new TaskController());
            // Every view controller gets the view and its controls are created.
            // OnViewControlsCreated then runs, which is the hook where AppearanceController
            // collects its rules.
            window.SetView(view);
            List<ViewItem> items = view is DetailView detailView ? detailView.Items : RowAndCells(((ListView)view).Editor as MobileListEditor);
            // ToDictionary throws if two items or two actions share an id.
            var message = new {
                View = view.Id,
                window.ViewModelManager.Properties,
                window.ViewModelManager.DataSources,
                Items = items.ToDictionary(item => item.Id, item => (TitledComponent)item.Control),
                Expand = window.GetController<MobileDataExpandController>().ExpandedMembers.Select(m => m.Name),
                Actions = window.Controllers.Values.SelectMany(c => c.Actions).ToDictionary(a => a.Id, a => a.ClientHideConditions)
            };
            // WhenWritingNull omits null members, and the relaxed encoder leaves characters such
            // as ' < > in criteria unescaped.
            var options = new JsonSerializerOptions() {
                WriteIndented = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            Console.WriteLine(JsonSerializer.Serialize(message, options));
        }
        /// <summary>
        /// The row item comes first and its cells follow, giving a flat list like the one a detail
        /// view's Items provides.
        /// </summary>
        private static List<ViewItem> RowAndCells(MobileListEditor editor) {
            var items = new List<ViewItem>() { editor.RowItem };
            items.AddRange(editor.RowItem.Items);
            return items;
        }
    }
}
