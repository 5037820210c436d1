/*
 * Turns a required-field rule into a client rule literal, passing its message through
 * HttpUtility.JavaScriptStringEncode so that quotes in it cannot end the JavaScript string.
 */
using System.Web;
using DevExpress.Persistent.Validation;

namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// A required-field rule, which the client checks too.
    /// </summary>
    public class ValidationRuleRequiredField : ValidationRule, IClientSideRule {
        public ValidationRuleRequiredField(IRule rule) : base(rule) {
        }

        public string GetClientRule() {
            return string.Format("{{ type: 'required', message: '{0}' }}", HttpUtility.JavaScriptStringEncode(Rule.Properties.Message));
        }
    }
}
