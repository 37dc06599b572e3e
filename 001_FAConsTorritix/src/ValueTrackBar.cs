using System;
using System.Windows.Forms;

namespace FACons_Torritix
{
    public delegate void ValueChangedEventHandler(object sender, decimal value);

    /// <summary>
    /// A slider whose ValueChanged event also passes the new value.
    /// </summary>
    public class ValueTrackBar : TrackBar
    {
        public new event ValueChangedEventHandler ValueChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (ValueChanged != null)
                ValueChanged(this, Value);
        }
    }
}
