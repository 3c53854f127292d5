namespace Com.HP.EVRARIA.InstanceFinderUI.Properties
{
    /// <summary>
    /// The dialog's images, embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap hplogo
        {
            get { return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Com.HP.EVRARIA.InstanceFinderUI.Properties.hplogo.png")); }
        }
    }
}
