/*
 * Serves a localized string: one shared ResourceManager reads the "My.Resources" set in this
 * assembly and looks the entry up by name on every get.
 */
namespace My.Resources
{
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan = new global::System.Resources.ResourceManager("My.Resources", typeof(Resources).Assembly);

        internal static string IDS_CASHDRAWER_DEVICE_DESCRIPTION
        {
            get
            {
                return resourceMan.GetString("IDS_CASHDRAWER_DEVICE_DESCRIPTION");
            }
        }
    }
}
