/// <summary> A strongly-typed resource class, for looking up localized strings, etc. </summary>
/// <remarks> Auto-generated class. </remarks>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed partial class DriverResources {
    private static global::System.Resources.ResourceManager e;
    
    private static global::System.Globalization.CultureInfo f;
    
    /// <summary> Initializes a new instance of the <strong>DriverResources</strong> class. </summary>
    internal DriverResources() {
    }
    
    /// <summary> Returns the cached ResourceManager instance used by this class. </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(e, null)) {
                e = new global::System.Resources.ResourceManager("DriverResources", typeof(DriverResources).Assembly);
            }
            return e;
        }
    }
    
    internal static global::System.Drawing.Icon circuitIcon {
        get {
            return ((global::System.Drawing.Icon)(ResourceManager.GetObject("circuitIcon", f)));
        }
    }
}
