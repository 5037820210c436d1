using DevExpress.Persistent.Validation;

namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// Wraps one rule of the validation engine.
    /// </summary>
    public class ValidationRule {
        public ValidationRule(IRule rule) {
            Rule = rule;
        }

        public IRule Rule { get; private set; }

        /// <summary>
        /// The target property of a property-value rule; null for other rules.
        /// </summary>
        public string PropertyName {
            get {
                IRulePropertyValueProperties properties = Rule.Properties as IRulePropertyValueProperties;
                return properties != null ? properties.TargetPropertyName : null;
            }
        }

        public static ValidationRule CreateValidationRule(IRule rule) {
            if(rule is RuleCriteria) {
                return new ValidationRuleCriteria(rule);
            }
            if(rule is RuleRequiredField) {
                return new ValidationRuleRequiredField(rule);
            }
            return new ValidationRule(rule);
        }
    }
}
