/*
 * Turns ValidationProperty objects into mobile model pieces. For each property it creates a
 * "valid<Name>" model entry and binds editors to either that entry or a server-filled
 * "ValidationRules" dictionary. It also rewrites a commit method: the method's existing calls are
 * wrapped in a switch on validView that runs them when it is true and sends an error notification
 * when it is false. Before that switch it places three calls per property: validate, append the
 * broken-rule message, and AND the result into validView. The generator supplies every name and
 * expression except the literals noted below, so the two must agree on naming.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.MobileModel;
using MobileModel = DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.Validation.Mobile {
    public class MobileValidationHelper : IMobileValidationHelper {
        private IValidationGenerator validationGenerator;
        
        public MobileValidationHelper(IValidationGenerator jsValidationGenerator) {
            this.validationGenerator = jsValidationGenerator;
        }

        public MobileModel.ModelProperty CreateModelProperty(ValidationProperty property) {
            MobileModel.ModelProperty modelProperty = new MobileModel.ModelProperty();
            modelProperty.Name = validationGenerator.GetIsValidPropertyName(property);
            // Starts as valid so editors show no error before any validation has run.
            modelProperty.DefaultValue = new { isValid = true };
            return modelProperty;
        }

        public void AddValidationToComponent(MobileModel.Component component, ValidationProperty property, ViewModelManager viewModel) {
            MobileModel.TitledComponent titledComponent = component as MobileModel.TitledComponent;
            if(titledComponent != null) {
                string isValidString = validationGenerator.GetIsValidPropertyName(property);
                // Client-rule properties bind to the $model entry written by the generated script.
                // Other properties bind to keys such as "validAgeIsValid" and "validAgeBrokenRule"
                // in ValidationRules, the same keys MobileValidationResultsShowingController fills
                // after server validation.
                if(property.HasClientSideRules) {
                    titledComponent.IsValid = string.Format("$model.{0}.isValid", isValidString);
                    titledComponent.ValidationError = string.Format("$model.{0}.brokenRule", isValidString);
                } else {
                    // The container is registered once per view model and shared by every editor
                    // bound here.
                    if(!viewModel.Properties.ContainsKey("ValidationRules")) {
                        viewModel.RegisterProperty("ValidationRules");
                        viewModel.BindToModel("ValidationRules", new Dictionary<string, object>());
                    }
                    IDictionary<string, object> rulesContainer = (Dictionary<string, object>)viewModel.Values["ValidationRules"];
                    string isValidPropertyName = isValidString + "IsValid";
                    // Starts as valid with no broken rule until server results overwrite these
                    // keys.
                    rulesContainer[isValidPropertyName] = true;
                    titledComponent.IsValid = viewModel.BindToModel("ValidationRules." + isValidPropertyName, rulesContainer);
                    string validationErrorPropertyName = isValidString + "BrokenRule";
                    rulesContainer[validationErrorPropertyName] = null;
                    titledComponent.ValidationError = viewModel.BindToModel("ValidationRules." + validationErrorPropertyName, rulesContainer);
                }
                
            }
        }

        public void AddValidationToMethod(MobileModel.Method method, IEnumerable<ValidationProperty> properties) {
            // Order matters: the existing calls are wrapped into the switch first, so the property
            // calls, which are inserted at index 0 afterwards, run before validView is tested.
            // With properties A then B the order becomes B's three calls, A's three calls, then
            // the switch.
            AddValidationCommitParameters(method);
            AddValidationCommitLogic(method);
            AddValidationCommitVariables(method);
            foreach(ValidationProperty property in properties) {
                AddValidationCommitProperty(method, property);
            }
        }

        protected virtual void AddValidationCommitLogic(MobileModel.Method commitMethod) {
            // With no Logic or no calls nothing is wrapped. AddValidationCommitVariables reads
            // Logic.Variables directly, so Logic and Variables must be non-null by then.
            MobileModel.LogicCall[] calls = (commitMethod.Logic != null) ? commitMethod.Logic.Calls : null;
            if(calls != null) {
                LogicSwitch logicSwitch = new LogicSwitch();
                // Same name as JSValidationGenerator.ViewValidPropertyName, written as a literal.
                logicSwitch.Expr = "validView";
                MobileModel.LogicCase trueCase = new MobileModel.LogicCase() { ValueExpr = "true", Calls = calls };
                MobileModel.LogicCase falseCase = new MobileModel.LogicCase() { ValueExpr = "false", Calls = new MobileModel.LogicCall[] { CreateValidateErrorLogic() } };
                logicSwitch.Cases = new MobileModel.LogicCase[] { trueCase, falseCase };
                commitMethod.Logic.Calls = new MobileModel.LogicCall[] { logicSwitch };
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override to add parameters before the logic is rewritten.
        /// </summary>
        protected virtual void AddValidationCommitParameters(MobileModel.Method commitMethod) {}

        protected virtual void AddValidationCommitVariables(MobileModel.Method commitMethod) {
            var newVariable = new MobileModel.LogicVariable[] {   new MobileModel.LogicVariable() {
                Name = JSValidationGenerator.ViewValidPropertyName, Value = true },
            };
            List<MobileModel.LogicVariable> varList = commitMethod.Logic.Variables.ToList();
            foreach (var variable in newVariable) {
                // validView is added only when no variable with that name exists. It starts true
                // so the chained AND expressions can only lower it.
                if (varList.FirstOrDefault(v => v.Name == variable.Name) == null) {
                    varList.Add(variable);
                }
            }
            // ErrorMessage starts empty so each failing property's message can be appended to it.
            varList.Add(new MobileModel.LogicVariable() { Name = "ErrorMessage", Value = "" });
            commitMethod.Logic.Variables = varList.ToArray();
        }

        protected virtual void AddValidationCommitProperty(MobileModel.Method commitMethod, ValidationProperty property) {
            MobileModel.LogicCall[] calls = (commitMethod.Logic != null) ? commitMethod.Logic.Calls : null;
            if(calls != null) {
                List<MobileModel.LogicCall> propertyList = calls.ToList();
                // Within each triple, the message check and the validView update both read the
                // "valid<Name>" entry set by the first call.
                propertyList.InsertRange(0, new MobileModel.LogicCall[] { CreateValidatePropertyLogic(property), CreateValidateErrorMessageLogic(property), CreateValidateViewLogic(property) });
                commitMethod.Logic.Calls = propertyList.ToArray();
            }
        }

        private MobileModel.LogicCall CreateValidateErrorLogic() {
            // Runs on the false branch and passes uf_Notify the accumulated ErrorMessage with type
            // 'error'.
            return new MobileModel.LogicFunctionCall() { FunctionName = "uf_Notify", Params = new MobileModel.LogicFunctionParameter[] {
                        new MobileModel.LogicFunctionParameter()  { Name = "value", Expr = "{'message':ErrorMessage, 'type':'error'}" } } };
        }

        private MobileModel.LogicSetValue CreateValidatePropertyLogic(ValidationProperty property) {
            return new MobileModel.LogicSetValue() { LeftExpr = string.Format("{0}.{1}", JSValidationGenerator.ViewValidationModelName, validationGenerator.GetIsValidPropertyName(property)),
                ValueExpr = validationGenerator.GetModelValidation(property) };
        }

        private MobileModel.LogicSetValue CreateValidateViewLogic(ValidationProperty property) {
            return new MobileModel.LogicSetValue() { LeftExpr = JSValidationGenerator.ViewValidPropertyName,
                ValueExpr = validationGenerator.GetValidViewUpdate(property) };
        }

        private MobileModel.LogicEval CreateValidateErrorMessageLogic(ValidationProperty property) {
            // For Age this produces "if
            // (!$model.validAge.isValid)ErrorMessage+=$model.validAge.brokenRule.message". The
            // condition builds the entry name from "valid" directly rather than through the
            // generator.
            return new MobileModel.LogicEval() { Expr = string.Format("if (!$model.valid" + property.Name + ".isValid)ErrorMessage+={0}.{1}.brokenRule.message",
                JSValidationGenerator.ViewValidationModelName, validationGenerator.GetIsValidPropertyName(property)) };
        }
    }
}
