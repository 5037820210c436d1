using System.Collections.Generic;
using DevExpress.Persistent.Validation;

namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// A criteria rule, which concerns every property that its criteria uses.
    /// </summary>
    public class ValidationRuleCriteria : ValidationRule {
        public ValidationRuleCriteria(IRule rule) : base(rule) {
        }

        public IList<string> UsedProperties { get { return Rule.UsedProperties; } }
    }
}
