namespace DevExpress.ExpressApp.Validation.Mobile {
    /// <summary>
    /// A rule that can also run in the client.
    /// </summary>
    public interface IClientSideRule {
        /// <summary>
        /// The rule as a JavaScript object literal for the client's validation engine.
        /// </summary>
        string GetClientRule();
    }
}
