/*
 * Extends the WPF slider with a bubbling routed event that fires once when the user lets go of the
 * thumb, carrying the slider's value at that moment. The OnThumbDragCompleted override runs the
 * base handling, reads Value and raises the event through the nested args type. The CLR event
 * wrapper lets code attach handlers with += and XAML attach them by attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZALVINIA
{
    public class GardavanSlider : Slider
	{

        /// <summary>
        /// Registered as bubbling, so an ancestor element can handle the drag end of any
        /// GardavanSlider inside it without attaching to each slider.
        /// </summary>
        public static readonly RoutedEvent ThumbDragCompletedEvent = EventManager.RegisterRoutedEvent(
            "ThumbDragCompleted", RoutingStrategy.Bubble, typeof(ThumbDragCompletedEventHandler), typeof(GardavanSlider));

        static GardavanSlider()
        {
            // Makes the control look for a style keyed to GardavanSlider instead of the Slider style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GardavanSlider), new FrameworkPropertyMetadata(typeof(GardavanSlider)));
        }

        public event ThumbDragCompletedEventHandler ThumbDragCompleted
        {
            add { AddHandler(ThumbDragCompletedEvent, value); }
            remove { RemoveHandler(ThumbDragCompletedEvent, value); }
        }

       /// <summary>
       /// The base call comes first so the slider finishes its own drag handling before listeners
       /// are told.
       /// </summary>
       protected override void OnThumbDragCompleted(System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            // Read after the base call, this is the value the thumb settled on at release.
            double value = (double)GetValue(RangeBase.ValueProperty);
            RaiseEvent(new ThumbDragCompletedEventArgs(value, ThumbDragCompletedEvent));
        }

        public class ThumbDragCompletedEventArgs : RoutedEventArgs
        {
            /// <summary>
            /// Public field set once by the constructor; handlers read the final value from here.
            /// </summary>
            public double Value;

            public ThumbDragCompletedEventArgs(double value, RoutedEvent routedEvent) :
                base(routedEvent)
            {
                Value = value;
            }
        }

        public delegate void ThumbDragCompletedEventHandler(object sender, ThumbDragCompletedEventArgs e);
    }
}
