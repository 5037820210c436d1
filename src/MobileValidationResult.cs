/*
 * Holds an error message together with the names of the properties it concerns; UsedProperties
 * starts as an empty list.
 */
using System.Collections.Generic;
namespace DevExpress.ExpressApp.Validation.Mobile {
    public class MobileValidationResult {
        public MobileValidationResult() {
            UsedProperties = new List<string>();
        }

        public List<string> UsedProperties {
            get;
            set;
        }

        public string ErrorMessage {
            get;
            set;
        }
    }
}
