// Stand-in for the XAF host's window and controllers: a frame holds the controllers that the modules
// declare and shows a view through them; actions belong to controllers and keep their client hide conditions.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Mobile.Templates;

namespace DevExpress.ExpressApp {
    public abstract class Controller {
        private readonly List<ActionBase> actions = new List<ActionBase>();
        public Frame Frame { get; internal set; }
        /// <summary>
        /// A plain bool here. In XAF, Controller.Active is a BoolList that combines keyed reasons.
        /// </summary>
        public bool Active { get; set; } = true;
        public IList<ActionBase> Actions {
            get { return actions; }
        }
    }
    public abstract class ViewController : Controller {
        public View View { get; internal set; }
        protected internal virtual void OnViewControlsCreated() { }
    }
    public class Frame {
        public Frame(IEnumerable<Controller> controllers) {
            Controllers = new Dictionary<Type, Controller>();
            foreach (Controller controller in controllers) {
                controller.Frame = this;
                Controllers[controller.GetType()] = controller;
            }
        }
        public object Template { get; protected set; }
        public Dictionary<Type, Controller> Controllers { get; private set; }
        public T GetController<T>() where T : Controller {
            return Controllers.Values.OfType<T>().FirstOrDefault();
        }
        public virtual void SetView(View view) {
            List<ViewController> viewControllers = Controllers.Values.OfType<ViewController>().ToList();
            foreach (ViewController controller in viewControllers) {
                controller.View = view;
            }
            view.CreateControls();
            foreach (ViewController controller in viewControllers) {
                controller.OnViewControlsCreated();
            }
        }
    }
}
namespace DevExpress.ExpressApp.Mobile {
    public class MobileWindow : Frame {
        public MobileWindow(IEnumerable<Controller> controllers) : base(controllers) {
            Template = new MobileWindowTemplate();
        }
        public ViewModelManager ViewModelManager {
            get { return ((MobileWindowTemplate)Template).ViewModelManager; }
        }
        public override void SetView(View view) {
            if (view is ListView) {
                ViewModelManager.DataSources["listViewDataSource"] = new DataSource();
            }
            base.SetView(view);
        }
    }
}
namespace DevExpress.ExpressApp.Actions {
    /// <summary>
    /// Concrete here, while XAF's ActionBase is abstract and is created through derived types such
    /// as SimpleAction.
    /// </summary>
    public class ActionBase {
        private readonly List<string> clientHideConditions = new List<string>();
        public ActionBase(Controller owner, string id) {
            Id = id;
            owner.Actions.Add(this);
        }
        public string Id { get; private set; }
        public IEnumerable<string> ClientHideConditions {
            get { return clientHideConditions; }
        }
        public void AddClientHideCondition(string condition) {
            clientHideConditions.Add(condition);
        }
    }
}
