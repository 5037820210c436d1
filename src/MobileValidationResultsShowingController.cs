/*
 * Carries server-side validation errors into mobile editors. After each rule-set validation it
 * keeps the results with an Error outcome, and on failure it replaces the exception with a
 * ValidationException that carries the result. When the window's template changes, it writes each
 * kept broken rule into the view model's shared "ValidationRules" dictionary. These are the keys
 * MobileValidationHelper binds editors to for properties without client-side rules.
 */
namespace DevExpress.ExpressApp.Validation.Mobile {
    using DevExpress.ExpressApp.Mobile;
    using DevExpress.Persistent.Validation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public class MobileValidationResultsShowingController : WindowController {
        /// <summary>
        /// A lazy query over the latest result. It is replaced on each validation completion and
        /// otherwise kept, so every later template change writes those errors again.
        /// </summary>
        private IEnumerable<RuleSetValidationResultItem> brokenRules;
        public MobileValidationResultsShowingController() {
        }
        
        protected override void OnActivated() {
            base.OnActivated();
            CreateJSValidationGenerator();
            Validator.RuleSet.ValidationCompleted += RuleSet_ValidationCompleted;
            Window.TemplateChanged += Window_TemplateChanged;
        }

        protected override void OnDeactivated() {
            Validator.RuleSet.ValidationCompleted -= RuleSet_ValidationCompleted;
            Window.TemplateChanged -= Window_TemplateChanged;
            base.OnDeactivated();
        }
        
        private void Window_TemplateChanged(object sender, EventArgs e) {
            // Direct cast; a window that is not a MobileWindow throws InvalidCastException here.
            MobileWindow currentWindow = (MobileWindow)Window;
            if(brokenRules != null) {
                foreach(RuleSetValidationResultItem broken in brokenRules) {
                    // A property-value rule names one target property; any other rule marks every
                    // property it uses.
                    IRulePropertyValueProperties valueRule = broken.Rule.Properties as IRulePropertyValueProperties;
                    // Dynamic object holding message and isValid, stored as the broken-rule value.
                    dynamic validationError = new System.Dynamic.ExpandoObject();
                    validationError.message = broken.ErrorMessage;
                    var viewModel = currentWindow.ViewModelManager;
                    // Registers the same shared container as MobileValidationHelper when it is not
                    // present yet.
                    if(!viewModel.Properties.ContainsKey("ValidationRules")) {
                        viewModel.RegisterProperty("ValidationRules");
                        viewModel.BindToModel("ValidationRules", new Dictionary<string, object>());
                    }
                    IDictionary<string, object> rulesContainer = (Dictionary<string, object>)viewModel.Values["ValidationRules"];
                    if(valueRule != null) {
                        // For TargetPropertyName Age the keys are "validAgeIsValid" set to false
                        // and "validAgeBrokenRule" set to the error object.
                        string isValidPropertyName = "valid" + valueRule.TargetPropertyName + "IsValid";
                        rulesContainer[isValidPropertyName] = false;
                        validationError.isValid = false;
                        string validationErrorPropertyName = "valid" + valueRule.TargetPropertyName + "BrokenRule";
                        rulesContainer[validationErrorPropertyName] = validationError;
                    } else {
                        foreach(string usedProperty in broken.Rule.UsedProperties) {
                            string isValidPropertyName = "valid" + usedProperty + "IsValid";
                            rulesContainer[isValidPropertyName] = false;
                            validationError.isValid = false;
                            string validationErrorPropertyName = "valid" + usedProperty + "BrokenRule";
                            // One error object is shared by all properties of this rule.
                            rulesContainer[validationErrorPropertyName] = validationError;
                        }
                    }
                    // The container is bound again after each broken rule is written.
                    currentWindow.ViewModelManager.BindToModel("ValidationRules", rulesContainer);
                }
            }
        }
        
        private void RuleSet_ValidationCompleted(object sender, ValidationCompletedEventArgs e) {
            brokenRules = e.Result.Results.Where(r => r.ValidationOutcome == ValidationOutcome.Error);
            if(!e.Successful) {
                // Relies on e.Exception being set whenever validation is not successful.
                e.Exception = new ValidationException(e.Exception.Message, e.Result);
            }
        }

        protected virtual IValidationGenerator CreateJSValidationGenerator() {
            return new JSValidationGenerator();
        }
    }
}
