// Stand-in for the host framework's controllers, windows, views and actions: the events that the
// module handles are raised when the host sets a view or a template or creates a view's controls.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp {
    public class Controller {
        public XafApplication Application { get; set; }
        public Frame Frame { get; set; }

        public void Activate() { OnActivated(); }
        protected virtual void OnActivated() {}
        protected virtual void OnDeactivated() {}
    }

    public class WindowController : Controller {
        public Window Window { get { return (Window)Frame; } }
    }

    public class Frame {
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class ViewChangedEventArgs : EventArgs {
    }

    public class Window : Frame {
        private View view;
        private object template;
        public event EventHandler<ViewChangedEventArgs> ViewChanged;
        public event EventHandler TemplateChanged;

        public View View {
            get { return view; }
            set { view = value; ViewChanged?.Invoke(this, new ViewChangedEventArgs()); }
        }

        public object Template {
            get { return template; }
            set { template = value; TemplateChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class View {
        public event EventHandler ControlsCreated;

        public virtual void CreateControls() { ControlsCreated?.Invoke(this, EventArgs.Empty); }
    }

    public class TypeInfo {
        public TypeInfo(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>
    /// Shows one object of ObjectTypeInfo's type; its items, named by property, get a titled
    /// component each as their control when the controls are created.
    /// </summary>
    public class DetailView : View {
        private List<ViewItem> items;

        public DetailView(Type objectType, params string[] itemIds) {
            ObjectTypeInfo = new TypeInfo(objectType);
            items = itemIds.Select(id => new ViewItem(id)).ToList();
        }

        public TypeInfo ObjectTypeInfo { get; }
        public ViewEditMode ViewEditMode { get; set; }

        public ViewItem FindItem(string id) { return items.FirstOrDefault(i => i.Id == id); }

        /// <summary>
        /// Every item gets a plain TitledComponent here, whatever its property; in XAF, detail view
        /// items create their controls through their own editors.
        /// </summary>
        public override void CreateControls() {
            foreach(ViewItem item in items) {
                item.Control = new Mobile.MobileModel.TitledComponent();
            }
            base.CreateControls();
        }
    }
}

namespace DevExpress.ExpressApp.Editors {
    public enum ViewEditMode { View, Edit }

    public class ViewItem {
        public ViewItem(string id) { Id = id; }
        public string Id { get; }
        public object Control { get; set; }
    }
}

namespace DevExpress.ExpressApp.Actions {
    public class ActionBase {
        public ActionBase(Controller controller) { Controller = controller; }
        public Controller Controller { get; }
        public ModelNode Model { get; } = new ModelNode();
    }
}

namespace DevExpress.ExpressApp.Model {
    public class ModelNode {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public T GetValue<T>(string name) { return values.TryGetValue(name, out object value) ? (T)value : default(T); }
        public void SetValue<T>(string name, T value) { values[name] = value; }
    }
}
