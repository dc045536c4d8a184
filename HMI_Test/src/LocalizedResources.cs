/// <summary>
/// Holds a static ResourceManager and CultureInfo that all uses of this class share.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;

    /// <summary>
    /// Internal, so only code in this assembly can create instances.
    /// </summary>
    internal LocalizedResources() {
    }
}
