namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// Names a property's validation slot in the client model and builds the expressions that fill
    /// it and fold it into the view's result.
    /// </summary>
    public interface IValidationGenerator {
        string GetIsValidPropertyName(ValidationProperty property);
        string GetModelValidation(ValidationProperty property);
        string GetValidViewUpdate(ValidationProperty property);
    }
}
