using System;

namespace FACons_Torritix
{
    /// <summary>
    /// Shows the camera's property sheet; ShowCameraPropsDialog is the ThreadStart of its thread.
    /// </summary>
    public class ShowCameraProps
    {
        private IntPtr owner;

        public ShowCameraProps(IntPtr owner)
        {
            this.owner = owner;
        }

        public void ShowCameraPropsDialog()
        {
            svifNS.svif.ShowCameraPropertiesDialog(owner);
        }
    }
}
