// Stand-in for the host framework's mobile platform: the mobile application and window, the view
// model that the client receives, the functions manager, and the mobile model of components and
// client methods.
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.Mobile {
    public class MobileApplication : XafApplication {
        public FunctionsManager FunctionsManager { get; } = new FunctionsManager();

        protected override Window CreateWindowCore() { return new MobileWindow(); }
    }

    public class MobileWindow : Window {
        public ViewModelManager ViewModelManager { get; } = new ViewModelManager();
    }

    /// <summary>
    /// The client's view model: named properties, the values stored under their paths, and the
    /// paths that the client observes.
    /// </summary>
    public class ViewModelManager {
        public Dictionary<string, ModelProperty> Properties { get; } = new Dictionary<string, ModelProperty>();
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        public HashSet<string> BoundPaths { get; } = new HashSet<string>();

        public void RegisterProperty(string name) { Properties[name] = new ModelProperty() { Name = name }; }

        public string BindToModel(string path) {
            BoundPaths.Add(path);
            return "$model." + path;
        }

        public string BindToModel(string path, object value) {
            Values[path] = value;
            return BindToModel(path);
        }
    }

    public class CustomizeMethodEventArgs : EventArgs {
        public ActionBase Action { get; set; }
        public Method PredefinedMethod { get; set; }
    }

    public class FunctionsManager {
        public event EventHandler<CustomizeMethodEventArgs> CustomizeMethod;

        public void CustomizeActionMethod(ActionBase action, Method method) {
            CustomizeMethod?.Invoke(this, new CustomizeMethodEventArgs() { Action = action, PredefinedMethod = method });
        }
    }
}

namespace DevExpress.ExpressApp.Mobile.MobileModel {
    public class ModelProperty {
        public string Name { get; set; }
        public object DefaultValue { get; set; }
    }

    public class Component {
    }

    public class TitledComponent : Component {
        public string IsValid { get; set; }
        public string ValidationError { get; set; }
    }

    public class Method {
        public Logic Logic { get; set; }
    }

    public class Logic {
        public LogicCall[] Calls { get; set; }
        public LogicVariable[] Variables { get; set; } = new LogicVariable[0];
    }

    public class LogicVariable {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LogicCall {
    }

    public class LogicSwitch : LogicCall {
        public string Expr { get; set; }
        public LogicCase[] Cases { get; set; }
    }

    public class LogicCase {
        public string ValueExpr { get; set; }
        public LogicCall[] Calls { get; set; }
    }

    public class LogicFunctionCall : LogicCall {
        public string FunctionName { get; set; }
        public LogicFunctionParameter[] Params { get; set; }
    }

    public class LogicFunctionParameter {
        public string Name { get; set; }
        public string Expr { get; set; }
    }

    public class LogicSetValue : LogicCall {
        public string LeftExpr { get; set; }
        public string ValueExpr { get; set; }
    }

    public class LogicEval : LogicCall {
        public string Expr { get; set; }
    }
}
