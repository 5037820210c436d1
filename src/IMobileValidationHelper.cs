using System.Collections.Generic;
using DevExpress.ExpressApp.Mobile;
using MobileModel = DevExpress.ExpressApp.Mobile.MobileModel;

namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// Adds validation to the client model, the editors' components and a view's methods.
    /// </summary>
    public interface IMobileValidationHelper {
        MobileModel.ModelProperty CreateModelProperty(ValidationProperty property);
        void AddValidationToComponent(MobileModel.Component component, ValidationProperty property, ViewModelManager viewModel);
        void AddValidationToMethod(MobileModel.Method method, IEnumerable<ValidationProperty> properties);
    }
}
