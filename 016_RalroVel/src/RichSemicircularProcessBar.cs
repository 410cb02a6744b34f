/*
 * Holds the settings for an annotated semicircular gauge as dependency properties: head, left,
 * right and bottom texts, centre, hover and status images, two Uris, a gauge brush, a value and a
 * font size. It has no drawing code and no change callbacks. Anything shown comes from the default
 * style chosen in the constructor binding to these properties, so they can be set or bound in any
 * order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalroVel
{
    public class RichSemicircularProcessBar : UserControl
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RichSemicircularProcessBar"/> class.
        /// </summary>
        public RichSemicircularProcessBar()
        {
            // Makes WPF look up the default style keyed by this type; its template does all of the
            // rendering.
            DefaultStyleKey = typeof(RichSemicircularProcessBar);
        }

        /// <summary>
        /// 上部文字
        /// </summary>
        public static readonly DependencyProperty HeadTextProperty =
         DependencyProperty.Register("HeadText", typeof(string), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// 左文字
        /// </summary>
        public static readonly DependencyProperty LeftTextProperty =
     DependencyProperty.Register("LeftText", typeof(string), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// 右文字
        /// </summary>
        public static readonly DependencyProperty RightTextProperty =
     DependencyProperty.Register("RightText", typeof(string), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// 中央画像
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
   DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// Has no default and no fallback in this class, so it stays null until set; it is not
        /// filled in from ImageSource.
        /// </summary>
        public static readonly DependencyProperty ImageMoveOverSourceProperty =
  DependencyProperty.Register("ImageMoveOverSource", typeof(ImageSource), typeof(RichSemicircularProcessBar));


        /// <summary>
        /// ゲージ色
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(RichSemicircularProcessBar),
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// 下部文字
        /// </summary>
        public static readonly DependencyProperty BottomTextProperty =
         DependencyProperty.Register("BottomText", typeof(string), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// A third image property, independent of ImageSource and ImageMoveOverSource; no default
        /// is registered, so it reads null until set.
        /// </summary>
        public static readonly DependencyProperty StatusImageSourceProperty =
   DependencyProperty.Register("StatusImageSource", typeof(ImageSource), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// 値
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RichSemicircularProcessBar),
            new PropertyMetadata());

        /// <summary>
        /// 文字サイズ
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize",
            typeof(double), typeof(RichSemicircularProcessBar), new PropertyMetadata((double)8));


        /// <summary>
        /// 描画【円形】
        /// </summary>
        public static readonly DependencyProperty IsDrawProperty = DependencyProperty.Register("IsDraw",
            typeof(bool), typeof(RichSemicircularProcessBar), new PropertyMetadata(false));

        /// <summary>
        /// Holds a Uri rather than an ImageSource; no default is registered, so it reads null until
        /// set.
        /// </summary>
        public static readonly DependencyProperty SelectSourceProperty = DependencyProperty.Register("SelectSource",
     typeof(Uri), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// Also a Uri with a null default; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty StatusSourceProperty = DependencyProperty.Register("StatusSource",
     typeof(Uri), typeof(RichSemicircularProcessBar));

        /// <summary>
        /// Defaults to false; this class never reads it, so any effect comes from the template.
        /// </summary>
        public bool IsDraw
        {
            get { return (bool)GetValue(IsDrawProperty); }
            set { SetValue(IsDrawProperty, value); }
        }

        public string HeadText
        {
            get { return (string)GetValue(HeadTextProperty); }
            set { SetValue(HeadTextProperty, value); }
        }

        public string LeftText
        {
            get { return (string)GetValue(LeftTextProperty); }
            set { SetValue(LeftTextProperty, value); }
        }

        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        public string BottomText
        {
            get { return (string)GetValue(BottomTextProperty); }
            set { SetValue(BottomTextProperty, value); }
        }

        public Uri SelectSource
        {
            get { return (Uri)GetValue(SelectSourceProperty); }
            set { SetValue(SelectSourceProperty, value); }
        }

        public Uri StatusSource
        {
            get { return (Uri)GetValue(StatusSourceProperty); }
            set { SetValue(StatusSourceProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public ImageSource ImageMoveOverSource
        {
            get { return (ImageSource)GetValue(ImageMoveOverSourceProperty); }
            set { SetValue(ImageMoveOverSourceProperty, value); }
        }

        public ImageSource StatusImageSource
        {
            get { return (ImageSource)GetValue(StatusImageSourceProperty); }
            set { SetValue(StatusImageSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to the shared frozen Brushes.Black, so every instance starts with the same
        /// brush object.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Registered with empty metadata, so it defaults to 0.0; no callback or coercion limits
        /// its range here.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Registered under the same name as the inherited FontSize but as a new property of this
        /// class with default 8, so setting it through this class leaves Control.FontSize unchanged
        /// and is not inherited by child elements.
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
    }
}
