// Stand-in for the host framework that loads the module: its modules, its application and the way
// that the application sets modules up and creates windows with their controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp {
    public interface IObjectSpace {
    }

    public class ModuleTypeList : List<Type> {
        public ModuleTypeList(params Type[] types) : base(types) {
        }
    }

    public abstract class ModuleBase {
        public IEnumerable<Type> ControllerTypes { get { return GetDeclaredControllerTypes(); } }
        public ModuleTypeList RequiredModuleTypes { get { return GetRequiredModuleTypesCore(); } }

        protected virtual IEnumerable<Type> GetRegularTypes() { return Type.EmptyTypes; }
        protected virtual IEnumerable<Type> GetDeclaredExportedTypes() { return Type.EmptyTypes; }
        protected virtual IEnumerable<Type> GetDeclaredControllerTypes() { return Type.EmptyTypes; }
        protected virtual ModuleTypeList GetRequiredModuleTypesCore() { return new ModuleTypeList(); }
        public virtual void Setup(XafApplication application) {}

        public virtual IEnumerable<Updating.ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            return Updating.ModuleUpdater.EmptyModuleUpdaters;
        }
    }

    public class CreateCustomLogonWindowControllersEventArgs : EventArgs {
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class XafApplication {
        public List<ModuleBase> Modules { get; } = new List<ModuleBase>();
        public event EventHandler<CreateCustomLogonWindowControllersEventArgs> CreateCustomLogonWindowControllers;

        /// <summary>
        /// Adds the modules that the listed ones require, then runs each module's Setup.
        /// </summary>
        public void Setup() {
            // Setup here only adds required modules and calls each module's Setup. It scans the
            // list as it grows, so that the requirements of added modules are added too.
            // XafApplication.Setup in XAF also builds the application model.
            for(int i = 0; i < Modules.Count; i++) {
                foreach(Type required in Modules[i].RequiredModuleTypes) {
                    if(!Modules.Any(m => m.GetType() == required)) {
                        Modules.Add((ModuleBase)ReflectionHelper.CreateObject(required));
                    }
                }
            }
            foreach(ModuleBase module in Modules) {
                module.Setup(this);
            }
        }

        public Window CreateWindow() {
            return OpenWindow(Modules.SelectMany(m => m.ControllerTypes).Select(t => (Controller)ReflectionHelper.CreateObject(t)));
        }

        public Window CreateLogonWindow() {
            CreateCustomLogonWindowControllersEventArgs args = new CreateCustomLogonWindowControllersEventArgs();
            CreateCustomLogonWindowControllers?.Invoke(this, args);
            return OpenWindow(args.Controllers);
        }

        protected virtual Window CreateWindowCore() { return new Window(); }

        private Window OpenWindow(IEnumerable<Controller> controllers) {
            Window window = CreateWindowCore();
            window.Controllers.AddRange(controllers);
            foreach(Controller controller in window.Controllers) {
                controller.Application = this;
                controller.Frame = window;
                controller.Activate();
            }
            return window;
        }
    }
}

namespace DevExpress.ExpressApp.Updating {
    public class ModuleUpdater {
        public static readonly ModuleUpdater[] EmptyModuleUpdaters = new ModuleUpdater[0];
    }
}

namespace DevExpress.ExpressApp.Validation {
    public class ValidationModule : ModuleBase {
    }
}

namespace DevExpress.ExpressApp.Mobile.SystemModule {
    public class SystemMobileModule : ModuleBase {
    }
}

namespace DevExpress.Persistent.Base {
    public static class ReflectionHelper {
        public static object CreateObject(Type type) { return Activator.CreateInstance(type); }
    }
}

namespace DevExpress.Utils {
    public class DXToolboxItemAttribute : Attribute {
        public DXToolboxItemAttribute(bool visible) {
        }
    }

    public class ToolboxTabNameAttribute : Attribute {
        public ToolboxTabNameAttribute(string tabName) {
        }
    }
}
