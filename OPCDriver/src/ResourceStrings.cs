/*
 * Loads the OPC driver's category and driver icons from the assembly's embedded resources named
 * Lorrerix.ExternalDriver.ResourceStrings. It builds the ResourceManager once on first access and
 * casts each looked-up object to Icon.
 */
using System.Drawing;
using System.Resources;

namespace Lorrerix.ExternalDriver
{
    /// <summary>
    /// Ícones do driver OPC (ResourceStrings.resx).
    /// </summary>
    internal class ResourceStrings
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Lorrerix.ExternalDriver.ResourceStrings", typeof(ResourceStrings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon CategoryIcon()
        {
            // A missing resource name makes GetObject return null, so the method returns null
            // rather than throwing.
            return (Icon)ResourceManager.GetObject("CategoryIcon");
        }

        internal static Icon DriverIcon()
        {
            return (Icon)ResourceManager.GetObject("DriverIcon");
        }
    }
}
