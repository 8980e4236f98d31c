// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices), written from AcMrUi's
// callers: only the product's registry key.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class HostApplicationServices
    {
        private static HostApplicationServices m_current = new HostApplicationServices();

        private HostApplicationServices() { }

        public static HostApplicationServices Current { get { return m_current; } }

        /// <summary>
        /// The product's key under HKEY_CURRENT_USER
        /// </summary>
        public string RegistryProductRootKey { get { return @"Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409"; } }
    }
}
