/*
 * Holds a normal and a hover image Uri for a templated image control. When the template is
 * applied, whichever of the two is set is copied into the other if that one is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalroVel
{
    public class TImage : UserControl
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource",
            typeof(Uri), typeof(TImage));

        public static readonly DependencyProperty ImageMoveOverSourceProperty = DependencyProperty.Register("ImageMoveOverSource",
            typeof(Uri), typeof(TImage));

        public TImage()
        {
            DefaultStyleKey = typeof(TImage);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs once per template application. If both are null they stay null, and later
            // assignments to either property are not mirrored.
            if (ImageMoveOverSource == null && ImageSource !=null)
            {
                ImageMoveOverSource = ImageSource;
            }

            if (ImageSource == null && ImageMoveOverSource!=null)
            {
                ImageSource = ImageMoveOverSource;
            }
        }

        public Uri ImageSource
        {
            get { return (Uri)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public Uri ImageMoveOverSource
        {
            get { return (Uri)GetValue(ImageMoveOverSourceProperty); }
            set { SetValue(ImageMoveOverSourceProperty, value); }
        }
    }
}
