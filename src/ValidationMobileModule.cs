/*
 * Registers mobile validation. The module requires ValidationModule and SystemMobileModule,
 * declares the two mobile validation controllers, and exports no types or updaters. Setup
 * subscribes to logon window controller creation. While the static EnableControllersOnLogonWindow
 * flag is true, new instances of the declared controllers are added there as well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Mobile.SystemModule;
using DevExpress.ExpressApp.Updating;
using DevExpress.Utils;

namespace DevExpress.ExpressApp.Validation.Mobile {
    [ToolboxItemFilter("Xaf.Platform.Mobile")]
    [ToolboxBitmap(typeof(ValidationMobileModule), "Resources.Toolbox_Module_Validation_Mobile.ico")]
    [DXToolboxItem(true)]
    [ToolboxTabName("DX.17.2: XAF Modules")]
    [Description("Includes a powerful and flexible validation engine "+
                 "and a large number of ready-to-use validation rule types. "+
                 "Allows you to create rules both at runtime or design time "+
                 "and check them when required.")]
    public sealed class ValidationMobileModule : ModuleBase {
        public ValidationMobileModule() {
            // The flag is static, so constructing any instance sets it to true again, even if it
            // was set to false earlier.
            EnableControllersOnLogonWindow = true;
        }

        protected override IEnumerable<Type> GetRegularTypes() {
            return null;
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes() {
            return Type.EmptyTypes;
        }

        protected override IEnumerable<Type> GetDeclaredControllerTypes() {
            // The logon window handler reuses this list, so a controller added here also runs on
            // the logon window.
            return new Type[] { typeof(MobileValidationResultsShowingController),
                                typeof(MobileValidationController) };
        }

        public override void Setup(XafApplication application) {
            base.Setup(application);
            // Without this subscription the logon window would get none of these controllers.
            application.CreateCustomLogonWindowControllers += Application_CreateCustomLogonWindowControllers;
        }

        protected override ModuleTypeList GetRequiredModuleTypesCore() {
            return new ModuleTypeList(new Type[] { typeof(ValidationModule), typeof(SystemMobileModule) });
        }

        public override IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) {
            return ModuleUpdater.EmptyModuleUpdaters;
        }

        private void Application_CreateCustomLogonWindowControllers(object sender, CreateCustomLogonWindowControllersEventArgs e) {
            // Read at event time, so a change to the flag after Setup still takes effect for later
            // logon windows.
            if(EnableControllersOnLogonWindow) {
                foreach(Type controllerType in GetDeclaredControllerTypes()) {
                    // Each logon window gets new controller instances created by reflection and
                    // cast to Controller.
                    e.Controllers.Add((Controller)Persistent.Base.ReflectionHelper.CreateObject(controllerType));
                }
            }
        }

        /// <summary>
        /// Shared by every module instance in the process.
        /// </summary>
        public static bool EnableControllersOnLogonWindow { get; set; }
    }
}
