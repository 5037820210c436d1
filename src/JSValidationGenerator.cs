/*
 * Builds the JavaScript text used for client-side validation in the mobile view model. Each
 * property gets a model entry named "valid" plus its name. That entry is filled by a
 * DevExpress.validationEngine.validate call on the current object's value, using the property's
 * client rules. A second expression ANDs each entry's isValid into the view-wide validView flag.
 */
namespace DevExpress.ExpressApp.Validation.Mobile {
    public class JSValidationGenerator : IValidationGenerator {
        public const string ViewValidPropertyName = "validView";
        public const string ViewValidationModelName = "$model";

        public string GetIsValidPropertyName(ValidationProperty property) { return string.Format("valid{0}", property.Name); }

        public string GetEditorValidation(ValidationProperty property) {
            return string.Format("$model.{0} = {1};", GetIsValidPropertyName(property), GetValidateExpr(property, ViewValidationModelName));
        }

        public string GetModelValidation(ValidationProperty property) { return GetValidateExpr(property, ViewValidationModelName); }

        public string GetValidViewUpdate(ValidationProperty property) {
            string isValidString = GetIsValidPropertyName(property);
            // For a property named Age this yields "validView && $model.validAge.isValid", so once
            // one property fails, every later update keeps validView false.
            return string.Format("{0} && {1}.{2}.isValid", ViewValidPropertyName, ViewValidationModelName, isValidString);
        }

        private string GetValidateExpr(ValidationProperty property, string modelName) {
            // For Age with client rules r1,r2 and the $model name this gives
            // "DevExpress.validationEngine.validate($model.CurrentObject.Age, [r1,r2],
            // 'AgeValidator')".
            return string.Format("DevExpress.validationEngine.validate({0}.CurrentObject.{1}, [{2}], '{1}Validator')", modelName,
                                 property.Name, property.GetClientSideRules());
        }
    }
}
