namespace jalvivik.client.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("jalvivik.client.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon orders
        {
            get
            {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("orders")));
            }
        }

        internal static System.Drawing.Bitmap reg_bk
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("reg_bk")));
            }
        }

        internal static System.Drawing.Icon reserved
        {
            get
            {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("reserved")));
            }
        }
    }
}
