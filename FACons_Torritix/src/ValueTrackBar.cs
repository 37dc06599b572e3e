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

        public ValueTrackBar()
        {
            // Mono raises the base event without calling OnValueChanged.
            base.ValueChanged += delegate(object sender, EventArgs e)
            {
                if (ValueChanged != null)
                    ValueChanged(this, Value);
            };
        }
    }
}
