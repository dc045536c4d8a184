using System.Collections;
using System.Drawing;

namespace Lorrerix.IHMIControl
{
    /// <summary>
    /// A plug-in control for the HMI screens: the designer and the runtimes place it by name and
    /// keep its settings as the property list it hands out.
    /// </summary>
    public interface IHMIControl
    {
        string NameId { get; set; }
        Icon ControlIcon { get; }
        ArrayList GetControlProperties();
        void SetControlProperties(ArrayList lista);
    }
}
