/*
 * Builds a host around the validation module and checks what the module produces. This covers the
 * Save method that it rewrites for the client, the bindings on each field's component, the view
 * model properties and ValidationRules values, the server results copied in when the template
 * changes, and the controllers it gives logon windows. Host takes the host's steps in the same
 * order as the example program, each time on a fresh static rule set.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Validation.Mobile;
using DevExpress.Persistent.Validation;
using Xunit;

public class Contact {
    public string Name { get; set; }
    public int Age { get; set; }
}

public class ValidationMobileTests {
    /// <summary>
    /// Both helpers make rules in the "Save" context, which Customize names as the action's
    /// ValidationContexts; only the required-field rule has a client form.
    /// </summary>
    private static IRule NameRequired() { return new RuleRequiredField(typeof(Contact), "Name", "Save", "Name is required."); }
    private static IRule AgeCriteria() { return new RuleCriteria(typeof(Contact), c => ((Contact)c).Age >= 18, new[] { "Age" }, "Save", "Too young."); }

    /// <summary>
    /// The host's part: a set-up application, a window with a contact's detail view, the Save
    /// method of an action of that window customized, then the view's controls created.
    /// </summary>
    private class Host {
        public MobileApplication Application = new MobileApplication();
        public MobileWindow Window;
        public DetailView View = new DetailView(typeof(Contact), "Name", "Age");
        /// <summary>
        /// Field initializers run before the constructor, so each Host has its own application, its
        /// own view and an untouched copy of the predefined method.
        /// </summary>
        public Method Method = NewMethod();

        public Host(ViewEditMode mode, params IRule[] rules) {
            // Replacing the static rule set keeps rules registered by an earlier Host out of this
            // one's checks and server runs.
            Validator.RuleSet = new RuleSet();
            foreach(IRule rule in rules) {
                Validator.RuleSet.RegisterRule(rule);
            }
            Application.Modules.Add(new ValidationMobileModule());
            Application.Setup();
            Window = (MobileWindow)Application.CreateWindow();
            // The mode is set before the window gets the view, because assigning View raises
            // ViewChanged at once.
            View.ViewEditMode = mode;
            Window.View = View;
            Customize(Window, Method);
            View.CreateControls();
        }

        /// <summary>
        /// Taking the window as a parameter lets a test customize the action of a window other than
        /// Window.
        /// </summary>
        public void Customize(Window window, Method method) {
            ActionBase save = new ActionBase(new WindowController() { Frame = window });
            save.Model.SetValue("ValidationContexts", "Save");
            Application.FunctionsManager.CustomizeActionMethod(save, method);
        }

        public Dictionary<string, object> ValidationRules { get { return (Dictionary<string, object>)Window.ViewModelManager.Values["ValidationRules"]; } }
        public TitledComponent Field(string name) { return (TitledComponent)View.FindItem(name).Control; }
    }

    private static Method NewMethod() {
        return new Method() { Logic = new Logic() { Calls = new LogicCall[] { new LogicFunctionCall() { FunctionName = "uf_SaveObject" } } } };
    }

    /// <summary>
    /// An untouched method still holds its one function call and no variables.
    /// </summary>
    private static void AssertUnchanged(Method method) {
        Assert.IsType<LogicFunctionCall>(Assert.Single(method.Logic.Calls));
        Assert.Empty(method.Logic.Variables);
    }

    [Fact]
    public void LogonWindowGetsNewControllersOnlyWhileEnabled() {
        Host host = new Host(ViewEditMode.Edit);
        Window first = host.Application.CreateLogonWindow();
        Window second = host.Application.CreateLogonWindow();
        Assert.Equal(new[] { typeof(MobileValidationResultsShowingController), typeof(MobileValidationController) }, second.Controllers.Select(c => c.GetType()));
        Assert.Empty(first.Controllers.Intersect(second.Controllers.Concat(host.Window.Controllers)));
        ValidationMobileModule.EnableControllersOnLogonWindow = false;
        Assert.Empty(host.Application.CreateLogonWindow().Controllers);
    }

    [Fact]
    public void EditorsAreBoundToClientOrServerResults() {
        // Name has a client rule, so its component reads the client result under validName, which
        // starts as { isValid = True }. Age has only a criteria rule, so its component reads the
        // server-filled ValidationRules entry, which starts true with a null broken rule.
        Host host = new Host(ViewEditMode.Edit, NameRequired(), AgeCriteria());
        ViewModelManager viewModel = host.Window.ViewModelManager;
        Assert.Equal("{ isValid = True }", viewModel.Properties["validName"].DefaultValue.ToString());
        Assert.Contains("CurrentObject.Name", viewModel.BoundPaths);
        Assert.Equal("$model.validName.isValid", host.Field("Name").IsValid);
        Assert.Equal("$model.validName.brokenRule", host.Field("Name").ValidationError);
        Assert.Equal("$model.ValidationRules.validAgeIsValid", host.Field("Age").IsValid);
        Assert.Equal(true, host.ValidationRules["validAgeIsValid"]);
        Assert.Null(host.ValidationRules["validAgeBrokenRule"]);
    }

    [Fact]
    public void SaveMethodRunsClientChecksBeforeItsCalls() {
        // The four calls run in order: validName is set from the client engine, an eval appends
        // its broken rule's message to ErrorMessage, validView takes in validName.isValid, and the
        // switch runs uf_SaveObject when validView is true and uf_Notify otherwise.
        Method method = new Host(ViewEditMode.Edit, NameRequired(), AgeCriteria()).Method;
        LogicCall original = NewMethod().Logic.Calls[0];
        Assert.Equal(new[] { "validView", "ErrorMessage" }, method.Logic.Variables.Select(v => v.Name));
        LogicCall[] calls = method.Logic.Calls;
        Assert.Equal(4, calls.Length);
        Assert.Equal("$model.validName", ((LogicSetValue)calls[0]).LeftExpr);
        Assert.StartsWith("DevExpress.validationEngine.validate($model.CurrentObject.Name", ((LogicSetValue)calls[0]).ValueExpr);
        Assert.EndsWith("ErrorMessage+=$model.validName.brokenRule.message", ((LogicEval)calls[1]).Expr);
        Assert.Equal("validView && $model.validName.isValid", ((LogicSetValue)calls[2]).ValueExpr);
        LogicSwitch logicSwitch = (LogicSwitch)calls[3];
        Assert.Equal("validView", logicSwitch.Expr);
        Assert.Equal(new[] { "true", "false" }, logicSwitch.Cases.Select(c => c.ValueExpr));
        Assert.Equal("uf_SaveObject", ((LogicFunctionCall)Assert.Single(logicSwitch.Cases[0].Calls)).FunctionName);
        Assert.Equal("uf_Notify", ((LogicFunctionCall)Assert.Single(logicSwitch.Cases[1].Calls)).FunctionName);
        // A field's second rule is collected too: the required rule after a criteria rule on Name.
        IRule nameCriteria = new RuleCriteria(typeof(Contact), c => ((Contact)c).Name != "Bob", new[] { "Name" }, "Save", "Not Bob.");
        method = new Host(ViewEditMode.Edit, nameCriteria, NameRequired()).Method;
        // The client rule list holds only the required rule's literal, even though the criteria
        // rule on Name was registered first.
        Assert.Contains("[{ type: 'required', message: 'Name is required.' }]", ((LogicSetValue)method.Logic.Calls[0]).ValueExpr);
    }

    [Fact]
    public void SaveMethodStaysInViewModeForOtherWindowsAndWithoutClientRules() {
        // A view in View mode, and an Edit view whose only rule is a criteria rule, both leave the
        // method as it was.
        AssertUnchanged(new Host(ViewEditMode.View, NameRequired()).Method);
        AssertUnchanged(new Host(ViewEditMode.Edit, AgeCriteria()).Method);
        Host host = new Host(ViewEditMode.Edit, NameRequired());
        Method method = NewMethod();
        // The action here belongs to a newly created window, not the one that shows the view.
        host.Customize(host.Application.CreateWindow(), method);
        AssertUnchanged(method);
    }

    [Fact]
    public void EditorValidationHoldsTheClientRuleAsJavaScript() {
        ValidationProperty property = new ValidationProperty("Name");
        property.ValidationRules.Add(ValidationRule.CreateValidationRule(new RuleRequiredField(typeof(Contact), "Name", "Save", "Name isn't \"set\"")));
        Assert.Equal("$model.validName = DevExpress.validationEngine.validate($model.CurrentObject.Name, "
            + "[{ type: 'required', message: 'Name isn\\u0027t \\\"set\\\"' }], 'NameValidator');", new JSValidationGenerator().GetEditorValidation(property));
    }

    [Fact]
    public void ServerErrorsAreShownOnTheirFieldsAtTheNextTemplate() {
        Host host = new Host(ViewEditMode.Edit, NameRequired(), AgeCriteria());
        // An empty Name and Age 15 break both rules, yet ValidationRules keeps its initial true
        // for Age until the template is set.
        ValidationException exception = Assert.Throws<ValidationException>(() => Validator.RuleSet.Validate(new Contact() { Name = "", Age = 15 }, (ContextIdentifiers)"Save"));
        Assert.Equal(2, exception.Result.Results.Count(r => r.ValidationOutcome == ValidationOutcome.Error));
        Assert.Equal(true, host.ValidationRules["validAgeIsValid"]);
        host.Window.Template = "DetailViewTemplate";
        // After the template change, each field has IsValid false and a broken-rule object that
        // carries the rule's message and isValid false.
        foreach((string name, string message) in new[] { ("Name", "Name is required."), ("Age", "Too young.") }) {
            Assert.Equal(false, host.ValidationRules["valid" + name + "IsValid"]);
            dynamic error = host.ValidationRules["valid" + name + "BrokenRule"];
            Assert.Equal(message, error.message);
            Assert.False(error.isValid);
        }

        host = new Host(ViewEditMode.Edit, NameRequired(), AgeCriteria());
        Validator.RuleSet.Validate(new Contact() { Name = "Ann", Age = 30 }, (ContextIdentifiers)"Save");
        host.Window.Template = "DetailViewTemplate";
        // After a passing run, only Age's two keys are present and validAgeIsValid is true, so no
        // Name keys are written when nothing broke.
        Assert.Equal(new[] { "validAgeIsValid", "validAgeBrokenRule" }, host.ValidationRules.Keys);
        Assert.Equal(true, host.ValidationRules["validAgeIsValid"]);
    }

    [Fact]
    public void CriteriaOverTwoPropertiesMarksBothWithOneError() {
        // The criteria uses both Name and Age, and Bob at 15 breaks it, so both fields are marked
        // invalid and share one broken-rule object.
        Host host = new Host(ViewEditMode.Edit, new RuleCriteria(typeof(Contact), c => ((Contact)c).Name != "Bob" || ((Contact)c).Age >= 18,
            new[] { "Name", "Age" }, "Save", "Bob must be grown up."));
        Assert.Throws<ValidationException>(() => Validator.RuleSet.Validate(new Contact() { Name = "Bob", Age = 15 }, (ContextIdentifiers)"Save"));
        host.Window.Template = "DetailViewTemplate";
        Assert.Equal(false, host.ValidationRules["validNameIsValid"]);
        Assert.Equal(false, host.ValidationRules["validAgeIsValid"]);
        Assert.Same(host.ValidationRules["validNameBrokenRule"], host.ValidationRules["validAgeBrokenRule"]);
    }
}
