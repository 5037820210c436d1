/*
 * Wires client-side validation into mobile detail views. When an action in this window has its
 * predefined method customized, the controller collects the rules for the view's object type in
 * that action's validation contexts and groups them by property. In edit mode it then asks the
 * helper to inject validation into that method. When a view's controls are created, it turns the
 * properties already in the shared list into "valid..." model entries, CurrentObject observables
 * and editor bindings. The customization handler fills validationProperties and the control
 * handler only reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using MobileModel = DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.Validation.Mobile {
    public class MobileValidationController : WindowController {
        /// <summary>
        /// Created empty on each activation and grown by name lookups; entries and their rules are
        /// kept for the whole activation.
        /// </summary>
        private List<ValidationProperty> validationProperties;
        private IValidationGenerator jsValidationGenerator;
        private IMobileValidationHelper mobileValidationHelper;
        private MobileWindow mobileWindow;
        private FunctionsManager functionsManager;

        protected override void OnActivated() {
            base.OnActivated();
            validationProperties = new List<ValidationProperty>();
            mobileWindow = Window as MobileWindow;
            // Direct cast, so activating under an application that is not a MobileApplication
            // throws InvalidCastException.
            functionsManager = ((MobileApplication)Application).FunctionsManager;
            jsValidationGenerator = CreateJSValidationGenerator();
            mobileValidationHelper = CreateValidationHelper(jsValidationGenerator);
            functionsManager.CustomizeMethod += FunctionsManager_CustomizeMethod;
            Window.ViewChanged += Window_ViewChanged;
        }

        private void Window_ViewChanged(object sender, ViewChangedEventArgs e) {
            if(Window.View != null) {
                // Subscribes to the new view so its validation bindings are added once its
                // controls exist.
                Window.View.ControlsCreated += View_ControlsCreated;
            }
        }

        private void View_ControlsCreated(object sender, EventArgs e) {
            // List views and other non-detail views get no validation bindings.
            DetailView detailView = mobileWindow.View as DetailView;
            if(detailView == null) {
                return;
            }
            // Model entries are added first so the "$model.valid..." expressions bound to editors
            // refer to entries that exist.
            AddValidationModelProperties();
            AddValidationObservables();
            AddViewItemsValidation(detailView);
        }

        protected override void OnDeactivated() {
            functionsManager.CustomizeMethod -= FunctionsManager_CustomizeMethod;
            Window.ViewChanged -= Window_ViewChanged;
            if(Window.View != null) {
                Window.View.ControlsCreated -= View_ControlsCreated;
            }
            base.OnDeactivated();
        }

        private void AddValidationModelProperties() {
            foreach(ValidationProperty validationProperty in validationProperties) {
                MobileModel.ModelProperty modelProperty = mobileValidationHelper.CreateModelProperty(validationProperty);
                // Skips names already registered, so a later control creation does not add the
                // same entry twice.
                if(!mobileWindow.ViewModelManager.Properties.ContainsKey(modelProperty.Name)) {
                    mobileWindow.ViewModelManager.Properties.Add(modelProperty.Name, modelProperty);
                }
            }
        }

        private void FunctionsManager_CustomizeMethod(object sender, CustomizeMethodEventArgs e) {
            DetailView detailView = mobileWindow.View as DetailView;
            ActionBase action = e.Action;
            // Only actions whose controller lives in this window are handled; actions from other
            // frames pass through unchanged.
            if(action.Controller.Frame != Window) {
                return;
            }
            if(detailView == null) {
                return;
            }
            List<ValidationProperty> currentProperties = new List<ValidationProperty>();
            // The action's ValidationContexts model value is read as a string and converted to
            // ContextIdentifiers for the rule lookup.
            ContextIdentifiers contextIdentifiers = (ContextIdentifiers)action.Model.GetValue<string>("ValidationContexts");
            foreach(IRule rule in Validator.RuleSet.GetRules(detailView.ObjectTypeInfo.Type, contextIdentifiers)) {
                ValidationRule validationRule = ValidationRule.CreateValidationRule(rule);
                // A criteria rule can involve several properties, so it is attached to each one it
                // uses; any other rule goes to its single PropertyName.
                if(validationRule is ValidationRuleCriteria) {
                    foreach(string usedProperty in ((ValidationRuleCriteria)validationRule).UsedProperties) {
                        AddCurrentProperties(currentProperties, validationRule, usedProperty);
                    }
                } else {
                    AddCurrentProperties(currentProperties, validationRule, validationRule.PropertyName);
                }
            }
            // Keeps only properties with at least one IClientSideRule rule. This lazy query is
            // evaluated by Count and again by the helper.
            var jsProperties = currentProperties.Where(p => p.HasClientSideRules);
            // Views in view mode never get validation added to the method.
            if(jsProperties.Count() > 0 && detailView.ViewEditMode == Editors.ViewEditMode.Edit) {
                mobileValidationHelper.AddValidationToMethod(e.PredefinedMethod, jsProperties);
            }
        }

        /// <summary>
        /// Reuses a known property by name or creates and remembers one, and adds the rule to it; a
        /// property is counted once per call of the method that collects them.
        /// </summary>
        private void AddCurrentProperties(List<ValidationProperty> currentProperties, ValidationRule validationRule, string usedProperty) {
            // Looks for an existing entry by name in the list kept across calls. Example: two
            // rules on Age in one call; the first call creates Age and adds it to both lists, and
            // the second only appends its rule.
            ValidationProperty currentProperty = validationProperties.FirstOrDefault(p => p.Name == usedProperty);
            if(!currentProperties.Contains(currentProperty)) {
                if(currentProperty == null) {
                    currentProperty = new ValidationProperty(usedProperty);
                    validationProperties.Add(currentProperty);
                }
                currentProperties.Add(currentProperty);
            }
            // The rule is appended on every call, including when the property was already counted
            // in this call.
            currentProperty.ValidationRules.Add(validationRule);
        }

        private void AddValidationObservables() {
            foreach(ValidationProperty validationProperty in validationProperties) {
                // Binds "CurrentObject.<Name>" for each collected property so the view model
                // observes the value being validated.
                mobileWindow.ViewModelManager.BindToModel("CurrentObject." + validationProperty.Name);
            }
        }

        private void AddViewItemsValidation(DetailView view) {
            foreach(ValidationProperty validationProperty in validationProperties) {
                // Properties with no matching view item are skipped.
                Editors.ViewItem viewItem = view.FindItem(validationProperty.Name);
                if(viewItem != null) {
                    // A control that is not a mobile Component becomes null here; the helper then
                    // does nothing, because null is not a TitledComponent.
                    mobileValidationHelper.AddValidationToComponent(viewItem.Control as MobileModel.Component, validationProperty, mobileWindow.ViewModelManager);
                }
            }
        }

        /// <summary>
        /// Called once per activation; override it to supply another generator, which is also
        /// passed to the helper.
        /// </summary>
        protected virtual IValidationGenerator CreateJSValidationGenerator() {
            return new JSValidationGenerator();
        }

        protected virtual IMobileValidationHelper CreateValidationHelper(IValidationGenerator validationGenerator) {
            return new MobileValidationHelper(validationGenerator);
        }
    }
}
