/*
 * Groups the validation rules that involve one named property. It renders the rules that implement
 * IClientSideRule as a comma-joined list of client rule strings, which JSValidationGenerator
 * places in the array of its validate call.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.Persistent.Validation;
using System.Linq;

namespace DevExpress.ExpressApp.Validation.Mobile {
    public class ValidationProperty {
        private List<ValidationRule> rules;
        public string Name { get; set; }
        public List<ValidationRule> ValidationRules { get { return rules; } }
        /// <summary>
        /// True when at least one rule implements IClientSideRule.
        /// </summary>
        public bool HasClientSideRules { get { return rules.Where(r => r is IClientSideRule).Count() > 0; } }
        /// <summary>
        /// Returns a new instance with an empty name on each access.
        /// </summary>
        public static ValidationProperty Empty { get { return new ValidationProperty(""); } }

        public ValidationProperty(string propertyName) {
            Name = propertyName;
            rules = new List<ValidationRule>();
        }

        public virtual string GetClientSideRules() {
            IEnumerable<string> clientRules = from rule in rules where rule is IClientSideRule 
                                              select ((IClientSideRule)rule).GetClientRule();
            // With two client rules giving r1 and r2 this returns "r1,r2"; with none the generated
            // array is empty.
            return string.Join(",", clientRules);
        }
    }
}
