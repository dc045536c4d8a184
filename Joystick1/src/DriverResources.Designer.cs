/// <summary> A strongly-typed resource class, for looking up localized strings, etc. </summary>
/// <remarks> Auto-generated class. </remarks>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed partial class DriverResources {
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    /// <summary> Initializes a new instance of the <strong>DriverResources</strong> class. </summary>
    internal DriverResources() {
    }
    
    /// <summary> Returns the cached ResourceManager instance used by this class. </summary>
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                resourceMan = new global::System.Resources.ResourceManager("DriverResources", typeof(DriverResources).Assembly);
            }
            return resourceMan;
        }
    }
    
    internal static global::System.Drawing.Icon circuitIcon {
        get {
            return ((global::System.Drawing.Icon)(ResourceManager.GetObject("circuitIcon", resourceCulture)));
        }
    }
}
