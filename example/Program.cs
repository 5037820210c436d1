// Plays the host's part: loads the validation module into a mobile application, shows a contact in
// edit mode, customizes its Save method, validates a save and prints what the module made.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Mobile;
using DevExpress.ExpressApp.Mobile.MobileModel;
using DevExpress.ExpressApp.Validation.Mobile;
using DevExpress.Persistent.Validation;

public class Contact {
    public string Name { get; set; }
    public int Age { get; set; }
}

public static class Program {
    public static int Main(string[] args) {
        // Exactly two arguments are needed, and the second must parse as an int, for example "Ann
        // 30"; anything else prints the usage line and exits with 2 before any setup runs.
        if(args.Length != 2 || !int.TryParse(args[1], out int age)) {
            Console.Error.WriteLine("usage: dotnet run --project example -- NAME AGE");
            return 2;
        }
        Contact contact = new Contact() { Name = args[0], Age = age };
        // Both rules are in the "Save" context, the name that the action's ValidationContexts and
        // the Validate call below also use, so both pick these rules up; with Name "" and Age 15,
        // both rules break.
        Validator.RuleSet.RegisterRule(new RuleRequiredField(typeof(Contact), "Name", "Save", "Name is required."));
        Validator.RuleSet.RegisterRule(new RuleCriteria(typeof(Contact), c => ((Contact)c).Age >= 18, new[] { "Age" }, "Save", "Age must be at least 18."));

        MobileApplication application = new MobileApplication();
        application.Modules.Add(new ValidationMobileModule());
        // Setup adds the modules that ValidationMobileModule requires and runs each module's
        // Setup. It has to come before CreateWindow, which creates and activates the modules'
        // declared controllers.
        application.Setup();
        MobileWindow window = (MobileWindow)application.CreateWindow();
        // Edit mode is set before the window gets the view, because the View setter raises
        // ViewChanged at once; the tests show that a view in View mode leaves the Save method as
        // it was.
        DetailView view = new DetailView(typeof(Contact), "Name", "Age") { ViewEditMode = ViewEditMode.Edit };
        window.View = view;
        // The action's frame must be this window: the tests show that a method customized for an
        // action of another window stays unchanged.
        ActionBase save = new ActionBase(new WindowController() { Frame = window });
        save.Model.SetValue("ValidationContexts", "Save");
        // The predefined Save method holds only the uf_SaveObject call. CustomizeActionMethod
        // hands it to the module, which, for an Edit view with a client-side rule, adds variables
        // and wraps the original calls in a switch on validView.
        Method method = new Method() { Logic = new Logic() { Calls = new LogicCall[] {
            new LogicFunctionCall() { FunctionName = "uf_SaveObject", Params = new LogicFunctionParameter[0] } } } };
        application.FunctionsManager.CustomizeActionMethod(save, method);
        // Controls are created after customizing, because each item's TitledComponent exists only
        // from here on, and only then can it get its IsValid and ValidationError bindings.
        view.CreateControls();

        Console.WriteLine("Save method variables:");
        foreach(LogicVariable variable in method.Logic.Variables) {
            Console.WriteLine("  {0} = {1}", variable.Name, Format(variable.Value));
        }
        Console.WriteLine("Save method calls:");
        PrintCalls(method.Logic.Calls, "  ");
        Console.WriteLine("View model properties:");
        foreach(ModelProperty property in window.ViewModelManager.Properties.Values) {
            Console.WriteLine("  {0}, default {1}", property.Name, Format(property.DefaultValue));
        }
        Console.WriteLine("Fields:");
        foreach(string name in new[] { "Name", "Age" }) {
            TitledComponent component = (TitledComponent)view.FindItem(name).Control;
            Console.WriteLine("  {0}: IsValid {1}, ValidationError {2}", name, component.IsValid, component.ValidationError);
        }
        try {
            Validator.RuleSet.Validate(contact, (ContextIdentifiers)"Save");
            Console.WriteLine("Save passed.");
        } catch(ValidationException e) {
            Console.WriteLine("Save failed: " + e.Message);
        }
        // Setting Template raises TemplateChanged. Only then are the broken rules of the Validate
        // run above written into ValidationRules, so this line must come after that call.
        window.Template = "DetailViewTemplate";
        Console.WriteLine("ValidationRules:");
        foreach(KeyValuePair<string, object> value in (IDictionary<string, object>)window.ViewModelManager.Values["ValidationRules"]) {
            Console.WriteLine("  {0} = {1}", value.Key, Format(value.Value));
        }
        Console.WriteLine("Logon window controllers:");
        // Each logon window gets its controllers through the CreateCustomLogonWindowControllers
        // event, and it shares none of them with the main window.
        foreach(Controller controller in application.CreateLogonWindow().Controllers) {
            Console.WriteLine("  " + controller.GetType().Name);
        }
        return 0;
    }

    /// <summary>
    /// Walks the calls depth first and indents each switch case's calls two spaces past the case
    /// line; calls of any other kind print nothing.
    /// </summary>
    private static void PrintCalls(IEnumerable<LogicCall> calls, string indent) {
        foreach(LogicCall call in calls) {
            if(call is LogicSetValue setValue) {
                Console.WriteLine(indent + setValue.LeftExpr + " = " + setValue.ValueExpr);
            } else if(call is LogicEval eval) {
                Console.WriteLine(indent + eval.Expr);
            } else if(call is LogicFunctionCall functionCall) {
                Console.WriteLine(indent + functionCall.FunctionName + "(" + string.Join(", ", functionCall.Params.Select(p => p.Name + ": " + p.Expr)) + ")");
            } else if(call is LogicSwitch logicSwitch) {
                Console.WriteLine(indent + "switch " + logicSwitch.Expr);
                foreach(LogicCase logicCase in logicSwitch.Cases) {
                    Console.WriteLine(indent + "  case " + logicCase.ValueExpr + ":");
                    PrintCalls(logicCase.Calls, indent + "    ");
                }
            }
        }
    }

    /// <summary>
    /// Dictionaries print as nested member lists, strings in quotes and null as null; for example,
    /// a member isValid = true prints as { isValid = True }.
    /// </summary>
    private static string Format(object value) {
        if(value is IDictionary<string, object> members) {
            return "{ " + string.Join(", ", members.Select(m => m.Key + " = " + Format(m.Value))) + " }";
        }
        return value == null ? "null" : value is string ? "\"" + value + "\"" : value.ToString();
    }
}
