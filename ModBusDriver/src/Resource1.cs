/*
 * Loads the driver's icons from the assembly's embedded resources named driversExternos.Resource1.
 * It creates one ResourceManager on first use and casts each looked-up object to Icon.
 */
namespace driversExternos
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Ícones do driver (Resource1.resx).
    /// </summary>
    internal class Resource1
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("driversExternos.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon getPLC()
        {
            // GetObject returns null for an unknown name, so the cast then yields a null Icon.
            return (Icon)ResourceManager.GetObject("PLC");
        }

        internal static Icon getModbus()
        {
            return (Icon)ResourceManager.GetObject("Modbus");
        }
    }
}
