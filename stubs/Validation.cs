// Stand-in for the host's validation engine: a rule set that holds registered rules, runs those of
// an object's type and contexts on it, and reports each run to its listeners.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Persistent.Validation {
    public static class Validator {
        public static RuleSet RuleSet { get; set; } = new RuleSet();
    }

    /// <summary>
    /// Context names, made from a string of names joined by ';'.
    /// </summary>
    public class ContextIdentifiers : ReadOnlyCollection<string> {
        private ContextIdentifiers(string contexts) : base(contexts.Split(';').Select(c => c.Trim()).ToList()) {
        }

        public static explicit operator ContextIdentifiers(string contexts) { return new ContextIdentifiers(contexts); }
    }

    public class RuleProperties {
        public Type TargetType { get; set; }
        public ContextIdentifiers TargetContextIDs { get; set; }
        public string Message { get; set; }
    }

    public interface IRulePropertyValueProperties {
        string TargetPropertyName { get; }
    }

    public class RulePropertyValueProperties : RuleProperties, IRulePropertyValueProperties {
        public string TargetPropertyName { get; set; }
    }

    public interface IRule {
        RuleProperties Properties { get; }
        IList<string> UsedProperties { get; }
        bool IsValid(object target);
    }

    /// <summary>
    /// Broken when the target's property is null or an empty string.
    /// </summary>
    public class RuleRequiredField : IRule {
        private RulePropertyValueProperties properties;

        public RuleRequiredField(Type targetType, string propertyName, string contexts, string message) {
            properties = new RulePropertyValueProperties() { TargetType = targetType, TargetPropertyName = propertyName,
                TargetContextIDs = (ContextIdentifiers)contexts, Message = message };
        }

        public RuleProperties Properties { get { return properties; } }
        public IList<string> UsedProperties { get { return new[] { properties.TargetPropertyName }; } }

        public bool IsValid(object target) {
            object value = target.GetType().GetProperty(properties.TargetPropertyName).GetValue(target);
            return value != null && !"".Equals(value);
        }
    }

    /// <summary>
    /// Broken when its condition over the target is false.
    /// </summary>
    public class RuleCriteria : IRule {
        private Func<object, bool> criteria;

        public RuleCriteria(Type targetType, Func<object, bool> criteria, string[] usedProperties, string contexts, string message) {
            this.criteria = criteria;
            UsedProperties = usedProperties;
            Properties = new RuleProperties() { TargetType = targetType, TargetContextIDs = (ContextIdentifiers)contexts, Message = message };
        }

        public RuleProperties Properties { get; }
        public IList<string> UsedProperties { get; }

        public bool IsValid(object target) { return criteria(target); }
    }

    public enum ValidationOutcome { Valid, Error }

    public class RuleSetValidationResultItem {
        public IRule Rule { get; set; }
        public string ErrorMessage { get; set; }
        public ValidationOutcome ValidationOutcome { get; set; }
    }

    public class RuleSetValidationResult {
        public List<RuleSetValidationResultItem> Results { get; } = new List<RuleSetValidationResultItem>();
    }

    public class ValidationCompletedEventArgs : EventArgs {
        public RuleSetValidationResult Result { get; set; }
        public bool Successful { get; set; }
        public Exception Exception { get; set; }
    }

    public class ValidationException : Exception {
        public ValidationException(string message, RuleSetValidationResult result) : base(message) { Result = result; }
        public RuleSetValidationResult Result { get; }
    }

    public class RuleSet {
        private List<IRule> rules = new List<IRule>();
        public event EventHandler<ValidationCompletedEventArgs> ValidationCompleted;

        public void RegisterRule(IRule rule) { rules.Add(rule); }

        public IEnumerable<IRule> GetRules(Type type, ContextIdentifiers contexts) {
            return rules.Where(r => r.Properties.TargetType.IsAssignableFrom(type) && r.Properties.TargetContextIDs.Intersect(contexts).Any());
        }

        /// <summary>
        /// Runs the rules, raises ValidationCompleted, then throws its Exception where a rule broke.
        /// </summary>
        public void Validate(object target, ContextIdentifiers contexts) {
            RuleSetValidationResult result = new RuleSetValidationResult();
            foreach(IRule rule in GetRules(target.GetType(), contexts)) {
                bool valid = rule.IsValid(target);
                result.Results.Add(new RuleSetValidationResultItem() { Rule = rule, ErrorMessage = valid ? null : rule.Properties.Message,
                    ValidationOutcome = valid ? ValidationOutcome.Valid : ValidationOutcome.Error });
            }
            string[] messages = result.Results.Where(r => r.ValidationOutcome == ValidationOutcome.Error).Select(r => r.ErrorMessage).ToArray();
            ValidationCompletedEventArgs args = new ValidationCompletedEventArgs() { Result = result, Successful = messages.Length == 0 };
            if(!args.Successful) {
                // Unless a ValidationCompleted handler replaces args.Exception, a failed run
                // throws a plain Exception here, whereas XAF's RuleSet.Validate throws a
                // ValidationException.
                args.Exception = new Exception(string.Join(" ", messages));
            }
            ValidationCompleted?.Invoke(this, args);
            if(!args.Successful) {
                throw args.Exception;
            }
        }
    }
}
