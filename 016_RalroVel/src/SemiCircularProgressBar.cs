/*
 * Draws a value from 0 to 100 as a coloured arc along a 270-degree circular track whose ends sit
 * 45 degrees below the horizontal on either side; the template supplies the canvas, the track arcs
 * and the tick lines. OnApplyTemplate sizes the control from the two radii, stores the track's end
 * points in shared fields and draws once. After that, Value and Stroke changes call DrawValue,
 * which gets an end point from ValueToPoint and replaces the previous arc. The arc runs midway
 * between the two radii, and the ticks are re-added after it each time so they stay on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RalroVel
{
    public class SemiCircularProgressBar : UserControl
    {
        /// <summary>
        /// 半径X
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX",
            typeof(double), typeof(SemiCircularProgressBar), new PropertyMetadata((double)50));

        /// <summary>
        /// 半径Y
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY",
            typeof(double), typeof(SemiCircularProgressBar), new PropertyMetadata((double)50));

        /// <summary>
        /// ライン色
        /// </summary>
        public static readonly DependencyProperty LineStrokeProperty = DependencyProperty.Register("LineStroke",
            typeof(Brush), typeof(SemiCircularProgressBar), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(Convert.ToByte(216), Convert.ToByte(216), Convert.ToByte(216)))));

        /// <summary>
        /// 階次長さの長さ
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
          DependencyProperty.Register("Thickness", typeof(double), typeof(SemiCircularProgressBar),
          new PropertyMetadata((double)15));

        /// <summary>
        /// 値
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(double), typeof(SemiCircularProgressBar),
          new PropertyMetadata((double)0, OnValueChanged));

        /// <summary>
        /// ゲージ色
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(SemiCircularProgressBar),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(Convert.ToByte(48), Convert.ToByte(118), Convert.ToByte(188))), OnStrokeChanged));

        /// <summary>
        /// 描画【円形】
        /// </summary>
        public static readonly DependencyProperty IsDrawProperty = DependencyProperty.Register("IsDraw",
            typeof(bool), typeof(SemiCircularProgressBar), new PropertyMetadata(false));

        /// <summary>
        /// 色区別
        /// </summary>
        public static readonly DependencyProperty IsDifStrokeProperty = DependencyProperty.Register("IsDifStroke",
            typeof(bool), typeof(SemiCircularProgressBar), new PropertyMetadata(false));

        /// <summary>
        /// Read by DrawValue: a new value arc is drawn only while this is false.
        /// </summary>
        public bool IsDifStroke
        {
            get { return (bool)GetValue(IsDifStrokeProperty); }
            set { SetValue(IsDifStrokeProperty, value); }
        }

        /// <summary>
        /// Shrinks the value range from the full 270-degree track to its first 251.1 degrees, and
        /// makes OnApplyTemplate paint the remaining 18.9 degrees in a fixed colour. There is no
        /// change callback, so a later change shows only at the next Value or Stroke change.
        /// </summary>
        public bool IsDraw
        {
            get { return (bool)GetValue(IsDrawProperty); }
            set { SetValue(IsDrawProperty, value); }
        }

        /// <summary>
        /// Not clamped here; ValueToPoint treats anything at or above 100 as the track's end and
        /// anything at or below 0 as its start. Every change runs OnValueChanged, which redraws.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Subtracted from the gap between the two radii to give the value arc's stroke width: with
        /// RadiusX 100, RadiusY 70 and Thickness 15 the stroke is 30 - 15 = 15 wide, centred on
        /// radius 85.
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public Brush LineStroke
        {
            get { return (Brush)GetValue(LineStrokeProperty); }
            set { SetValue(LineStrokeProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// The larger of RadiusX and RadiusY sets the square size and centre of the control. The
        /// two radii bound the track band, and their average is the radius the value arc is drawn
        /// on. They are read only during template application and drawing, with no change callback.
        /// </summary>
        public double RadiusX
        {
            get { return (double)GetValue(RadiusXProperty); }
            set { SetValue(RadiusXProperty, value); }
        }

        public double RadiusY
        {
            get { return (double)GetValue(RadiusYProperty); }
            set { SetValue(RadiusYProperty, value); }
        }

        /// <summary>
        /// Track end points 45 degrees below the horizontal: startx and starty on the left at
        /// RadiusX and RadiusY, endx and endy on the right. The midpoint of each pair lies on the
        /// value arc's radius. endx and endy are set only when the template has the ax and ay
        /// segments.
        /// </summary>
        internal Point startx, starty, endx, endy;
        /// <summary>
        /// Larger of the two radii; the canvas is a square of side 2 * radius, so this is also the
        /// X and Y of its centre.
        /// </summary>
        internal double radius;
        /// <summary>
        /// Template canvas; it is null until OnApplyTemplate, so draws made earlier build a path
        /// that is never added.
        /// </summary>
        internal Canvas canvas;
        /// <summary>
        /// Last value passed to OnValueChanged; OnStrokeChanged redraws with it rather than reading
        /// Value.
        /// </summary>
        internal double value;
        /// <summary>
        /// Used both as the large-arc threshold in degrees and, in Math.PI / SemiCircular_Angle, to
        /// turn degrees into radians.
        /// </summary>
        internal const double SemiCircular_Angle = 180;
        internal const double Circular_Angle = 360;
        internal const double MaxValue = 100;
        internal const double MinValue = 0;
        /// <summary>
        /// Angle of each track end below the horizontal. With y pointing down, the track starts at
        /// screen angle 135 degrees (lower left) and sweeps clockwise through the top to 405
        /// degrees.
        /// </summary>
        internal const double Angle = 45;
        internal const double Draw_Angle = 93;
        /// <summary>
        /// Holds at most the current value arc: DrawValue removes and clears it before
        /// DrawStrokeColor adds the new one.
        /// </summary>
        internal List<Path> pathList = new List<Path>();
        /// <summary>
        /// Tick paths from the template. They are removed and re-added on every draw so that they
        /// come after the value arc among the canvas children and render over it.
        /// </summary>
        internal List<Path> pathLineList = new List<Path>();

        public SemiCircularProgressBar()
        {
            // Selects the default style keyed by this type, which must supply the canvas and the
            // named figures, segments and paths looked up below.
            DefaultStyleKey = typeof(SemiCircularProgressBar);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            canvas = GetTemplateChild("canvas") as Canvas;

            // A square twice the larger radius wide, so (radius, radius) is its centre and all
            // points below are computed around it.
            canvas.Width = Math.Max(RadiusX, RadiusY) * 2;
            canvas.Height = Math.Max(RadiusX, RadiusY) * 2;

            #region レイアウト

            if (RadiusX > RadiusY)
            {
                this.Width = RadiusX * 2;
                this.Height = RadiusX * 2;
                radius = RadiusX;
            }
            else
            {
                this.Width = RadiusY * 2;
                this.Height = RadiusY * 2;
                radius = RadiusY;
            }

            // Width was just set to twice the larger radius, so this holds whenever the radii are
            // not negative.
            if (this.Width >= RadiusX && this.Width >= RadiusY)
            {
                // cos 45 and sin 45 are both about 0.7071: with RadiusX 100 and RadiusY 70, radius
                // is 100, startx is (29.29, 170.71) and starty is (50.50, 149.50).
                double x1 = radius - Math.Cos(45 * Math.PI / 180) * RadiusX;
                double y1 = radius + Math.Sin(45 * Math.PI / 180) * RadiusX;
                startx = new Point(x1, y1);

                var xCircular = GetTemplateChild("xcircular") as PathFigure;

                if (xCircular != null)
                {
                    xCircular.StartPoint = startx;
                }

                double x2 = radius - Math.Cos(45 * Math.PI / 180) * RadiusY;
                double y2 = radius + Math.Sin(45 * Math.PI / 180) * RadiusY;
                starty = new Point(x2, y2);

                var yCircular = GetTemplateChild("ycircular") as PathFigure;

                if (yCircular != null)
                {
                    yCircular.StartPoint = starty;
                }

                // Places the tick figures from the lower-left tick's two ends.
                DrawLine(startx, starty);

                // Each end arc takes its own radius as size and ends at the mirror image of its
                // start point across the vertical centre line, e.g. endx (170.71, 170.71) for the
                // example above.
                var axSegment = GetTemplateChild("ax") as ArcSegment;

                if (axSegment != null)
                {
                    double x3 = radius + Math.Cos(45 * Math.PI / 180) * RadiusX;
                    double y3 = radius + Math.Sin(45 * Math.PI / 180) * RadiusX;
                    endx = new Point(x3, y3);
                    axSegment.Size = new Size(RadiusX, RadiusX);
                    axSegment.Point = endx;
                }
                var aySegment = GetTemplateChild("ay") as ArcSegment;

                if (aySegment != null)
                {
                    double x4 = radius + Math.Cos(45 * Math.PI / 180) * RadiusY;
                    double y4 = radius + Math.Sin(45 * Math.PI / 180) * RadiusY;
                    endy = new Point(x4, y4);
                    aySegment.Size = new Size(RadiusY, RadiusY);
                    aySegment.Point = endy;
                }

                var pathLeftBottom = GetTemplateChild("pathleftbottom") as Path;
                var pathLeft = GetTemplateChild("pathleft") as Path;
                var pathLeftTop = GetTemplateChild("pathlefttop") as Path;
                var pathTop = GetTemplateChild("pathtop") as Path;
                var pathTopRight = GetTemplateChild("pathtopright") as Path;
                var pathRight = GetTemplateChild("pathright") as Path;
                var pathRightBottom = GetTemplateChild("pathrightbottom") as Path;

                pathLineList.Clear();
                pathLineList.Add(pathLeftBottom);
                pathLineList.Add(pathLeft);
                pathLineList.Add(pathLeftTop);
                pathLineList.Add(pathTopRight);
                pathLineList.Add(pathRight);
                pathLineList.Add(pathRightBottom);

                // Added last, so pathTop is re-added last on each draw and renders above the other
                // ticks.
                pathLineList.Add(pathTop);

            #endregion

                // First draw once the end points exist; draws triggered by OnValueChanged before
                // this point had no canvas to add to.
                DrawValue(Stroke, ValueToPoint(Value), Value);

                if (IsDraw)
                {
                    // Adds a fixed-colour arc over the last 18.9 degrees of the track. It runs
                    // from the track end (midpoint of endx and endy) counterclockwise back to the
                    // point 251.1 degrees past the start, where the IsDraw value range stops.
                    double semiradius = (RadiusX + RadiusY) / 2;
                    Point endEllipsePoint = new Point();
                    // 251.1 - 225 = 26.1, so the point sits 26.1 degrees below the horizontal on
                    // the right: with radius 100 and semiradius 85 it is about (176.3, 137.4).
                    endEllipsePoint.X = radius + Math.Cos((251.1 - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * semiradius;
                    endEllipsePoint.Y = radius + Math.Sin((251.1 - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * semiradius;

                    Size size = new Size((RadiusX + RadiusY) / 2, (RadiusX + RadiusY) / 2);

                    var innerpath = new Path()
                    {
                        Fill = Brushes.Transparent,
                        Stroke = new SolidColorBrush(Color.FromRgb(Convert.ToByte(223), Convert.ToByte(172), Convert.ToByte(172))),
                        StrokeThickness = Math.Abs(RadiusX - RadiusY) - Thickness,
                        Data = new PathGeometry()
                        {
                            Figures = new PathFigureCollection()
                            {
                                new PathFigure(){StartPoint = new Point((endx.X+endy.X)/2 ,(endx.Y+endy.Y)/2 ),IsClosed = false,Segments = new  PathSegmentCollection()
                                    {
                                     new ArcSegment(endEllipsePoint,size,0,false,SweepDirection.Counterclockwise,true)
                                    }
                                }
                            }
                        }
                    };

                    // This path is not kept in pathList, so later redraws never remove it.
                    canvas.Children.Add(innerpath);
                }
            }
        }

        /// <summary>
        /// Places the named tick figures of the template. px and py are taken as the two ends of
        /// the lower-left tick, and the other diagonal ticks reuse or swap their coordinates.
        /// Because the canvas is a square centred on (radius, radius), px (29.29, 170.71) maps to
        /// (29.29, 29.29) upper left, (170.71, 29.29) upper right and (170.71, 170.71) lower right.
        /// </summary>
        private void DrawLine(Point px, Point py)
        {

            #region 線描画

            var leftbottom = GetTemplateChild("leftbottom") as PathFigure;

            if (leftbottom != null)
            {
                leftbottom.StartPoint = px;

                var line = GetTemplateChild("leftbottomline") as LineSegment;

                if (line != null)
                {
                    line.Point = py;
                }
            }

            var left = GetTemplateChild("left") as PathFigure;

            if (left != null)
            {
                double x = 0;
                double y;

                if (RadiusX > RadiusY)
                {
                    y = RadiusX;
                }
                else
                {
                    y = RadiusY;
                }

                left.StartPoint = new Point(x, y);

                var line = GetTemplateChild("leftline") as LineSegment;

                if (line != null)
                {
                    // The left, top and right ticks run inwards from the outer edge by |RadiusX -
                    // RadiusY|, the band width: with radii 100 and 70 the left tick goes from (0,
                    // 100) to (30, 100).
                    double d = Math.Abs(RadiusX - RadiusY);
                    line.Point = new Point(d, y);
                }
            }

            var lefttop = GetTemplateChild("lefttop") as PathFigure;

            if (lefttop != null)
            {
                lefttop.StartPoint = new Point(px.X, px.X);

                var line = GetTemplateChild("lefttopline") as LineSegment;

                if (line != null)
                {
                    line.Point = new Point(py.X, py.X);
                }
            }

            var top = GetTemplateChild("top") as PathFigure;

            if (top != null)
            {
                double x;

                if (RadiusX > RadiusY)
                {
                    x = RadiusX;
                }
                else
                {
                    x = RadiusY;
                }

                top.StartPoint = new Point(x, 0);

                var line = GetTemplateChild("topline") as LineSegment;

                if (line != null)
                {
                    double d = Math.Abs(RadiusX - RadiusY);
                    line.Point = new Point(x, d);
                }
            }

            var topright = GetTemplateChild("topright") as PathFigure;

            if (topright != null)
            {
                topright.StartPoint = new Point(px.Y, px.X);

                var line = GetTemplateChild("toprightline") as LineSegment;

                if (line != null)
                {
                    line.Point = new Point(py.Y, py.X);
                }
            }

            var right = GetTemplateChild("right") as PathFigure;

            if (right != null)
            {
                double y;

                if (RadiusX > RadiusY)
                {
                    y = RadiusX;
                }
                else
                {
                    y = RadiusY;
                }

                // Starts at the canvas's right edge, x = 2 * radius, and ends the band width
                // inside it.
                right.StartPoint = new Point(y * 2, y);

                var line = GetTemplateChild("rightline") as LineSegment;

                if (line != null)
                {
                    double d = y * 2 - Math.Abs(RadiusX - RadiusY);
                    line.Point = new Point(d, y);
                }
            }

            var rightbottom = GetTemplateChild("rightbottom") as PathFigure;

            if (rightbottom != null)
            {
                rightbottom.StartPoint = new Point(px.Y, px.Y);

                var line = GetTemplateChild("rightbottomline") as LineSegment;

                if (line != null)
                {
                    line.Point = new Point(py.Y, py.Y);
                }
            }
            #endregion
        }

        /// <summary>
        /// Replaces the drawn value arc. It removes the ticks and the previous arc from the canvas
        /// and picks the large-arc flag from how far the value reaches. It then passes the start
        /// point and the given end point to DrawStrokeColor, which adds the new arc and puts the
        /// ticks back.
        /// </summary>
        private void DrawValue(Brush color, Point endPoint, double value)
        {
            if (canvas != null)
            {
                // The ticks must leave the canvas before DrawStrokeColor adds them again, since an
                // element can be a child of only one panel at a time.
                if (pathLineList.Count > 0 && !IsDifStroke)
                {
                    foreach (var line in pathLineList)
                    {
                        canvas.Children.Remove(line);
                    }
                }

                if (pathList.Count > 0)
                {
                    canvas.Children.Remove(pathList[0]);
                    pathList.Clear();
                }
            }

            if (!IsDifStroke)
            {
                bool flag = false;

                if (!IsDraw)
                {
                    // ArcSegment needs IsLargeArc once the sweep passes 180 degrees. Over the
                    // 270-degree track that happens above 100 * 180 / 270 = 66.67, so value 80
                    // (216 degrees) sets the flag while 60 (162 degrees) does not.
                    double limit = MaxValue * SemiCircular_Angle / (SemiCircular_Angle + (SemiCircular_Angle / 2));

                    if (value <= limit)
                    {
                        flag = false;
                    }
                    else
                    {
                        flag = true;
                    }
                }
                else
                {
                    // With IsDraw the full range spans 251.1 degrees, so the threshold becomes 100
                    // * 180 / 251.1, about 71.68.
                    double limit = MaxValue * SemiCircular_Angle / 251.1;

                    if (value <= limit)
                    {
                        flag = false;
                    }
                    else
                    {
                        flag = true;
                    }
                }

                // Midpoint of the outer and inner start points, which lies on the average radius
                // the arc is drawn on, e.g. (39.90, 160.10) for radii 100 and 70.
                var startPoint = new Point((startx.X + starty.X) / 2, (startx.Y + starty.Y) / 2);

                DrawStrokeColor(startPoint, endPoint, flag, color);
            }
        }

        /// <summary>
        /// Builds one open arc path of radius (RadiusX + RadiusY) / 2 that runs clockwise from
        /// startPoint to endPoint with the given brush, adds it to the canvas and pathList, and
        /// then re-adds the ticks after it.
        /// </summary>
        private void DrawStrokeColor(Point startPoint, Point endPoint, bool flag, Brush color)
        {
            Size size = new Size((RadiusX + RadiusY) / 2, (RadiusX + RadiusY) / 2);

            var ellipsePath = new Path()
            {
                Fill = Brushes.Transparent,
                Stroke = color,
                StrokeThickness = Math.Abs(RadiusX - RadiusY) - Thickness,
                Data = new PathGeometry()
                {
                    Figures = new PathFigureCollection()
                    {
                        new PathFigure(){StartPoint = startPoint,IsClosed = false,Segments = new  PathSegmentCollection()
                            {
                             new ArcSegment(endPoint,size,0,flag,SweepDirection.Clockwise,true)
                            }
                        }
                    }
                }
            };

            // With no canvas yet, the new path is dropped and pathList stays empty.
            if (canvas != null)
            {
                canvas.Children.Add(ellipsePath);
                pathList.Add(ellipsePath);

                foreach (var line in pathLineList)
                {
                    canvas.Children.Add(line);
                }
            }
        }

        /// <summary>
        /// Maps a value to the point on the circle of average radius around (radius, radius) that
        /// lies the matching share of the track past the start. The swept angle is value * 270 /
        /// 100 degrees, or value * 251.1 / 100 with IsDraw, measured from screen angle 135 degrees
        /// with y pointing down. Values at or beyond 0 and 100 snap to the track's ends.
        /// </summary>
        private Point ValueToPoint(double value)
        {
            Point point = new Point();

            if (!IsDraw)
            {
                // e.g. RadiusX 100 and RadiusY 70 give radius 100 and ellipseradius 85.
                double ellipseradius = (RadiusX + RadiusY) / 2;

                if (value >= MaxValue)
                {
                    point.X = (endx.X + endy.X) / 2;
                    point.Y = (endx.Y + endy.Y) / 2;
                }
                else if (value <= MinValue)
                {
                    point.X = (startx.X + starty.X) / 2;
                    point.Y = (startx.Y + starty.Y) / 2;
                }
                else
                {
                    // About 16.67 and 83.33 are where the 270-degree sweep reaches the left
                    // horizontal (45 degrees) and the right horizontal (225 degrees); 50 is the
                    // top.
                    double limitX = 33.333332061767580 / 2;
                    double limitY = 83.33333587646484;

                    // Each branch writes the same point, screen angle 135 plus the swept degrees,
                    // in a different trig form, so overlapping bounds such as 16 versus 16.67 do
                    // not change the result. For value 60 the third branch gives 162 - 135 = 27
                    // degrees and the point (100 + sin 27 * 85, 100 - cos 27 * 85), about (138.6,
                    // 24.3).
                    if (value > 0 && value <= limitX)
                    {
                        point.X = radius - Math.Cos((Angle - (value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius + Math.Sin((Angle - (value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else if (value > 16 && value <= 50)
                    {
                        point.X = radius - Math.Cos(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - Angle) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius - Math.Sin(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - Angle) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else if ((value > 50) && (value <= limitY))
                    {
                        point.X = radius + Math.Sin(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - (SemiCircular_Angle - Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius - Math.Cos(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - (SemiCircular_Angle - Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else
                    {
                        point.X = radius + Math.Cos(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius + Math.Sin(((value * (SemiCircular_Angle + (SemiCircular_Angle / 2))) / MaxValue - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                }
            }
            else
            {
                double ellipseradius = (RadiusX + RadiusY) / 2;

                // With IsDraw the top of the range is the point 251.1 degrees past the start, the
                // same point where OnApplyTemplate ends the fixed-colour arc.
                if (value >= MaxValue)
                {
                    point.X = radius + Math.Cos((251.1 - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    point.Y = radius + Math.Sin((251.1 - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                }
                else if (value <= MinValue)
                {
                    point.X = (startx.X + starty.X) / 2;
                    point.Y = (startx.Y + starty.Y) / 2;
                }
                else
                {
                    double limitX = 33.333332061767580 / 2;
                    double limitY = 83.33333587646484;

                    // Same bounds as above. On the 251.1-degree scale they no longer fall on the
                    // quadrant edges, but since every branch yields the same point the choice does
                    // not matter.
                    if (value > 0 && value <= limitX)
                    {
                        point.X = radius - Math.Cos((Angle - (value * 251.1) / MaxValue) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius + Math.Sin((Angle - (value * 251.1) / MaxValue) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else if (value > 16 && value <= 50)
                    {
                        point.X = radius - Math.Cos(((value * 251.1) / MaxValue - Angle) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius - Math.Sin(((value * 251.1) / MaxValue - Angle) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else if ((value > 50) && (value <= limitY))
                    {
                        point.X = radius + Math.Sin(((value * 251.1) / MaxValue - (SemiCircular_Angle - Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius - Math.Cos(((value * 251.1) / MaxValue - (SemiCircular_Angle - Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                    else
                    {
                        point.X = radius + Math.Cos(((value * 251.1) / MaxValue - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                        point.Y = radius + Math.Sin(((value * 251.1) / MaxValue - (SemiCircular_Angle + Angle)) * Math.PI / SemiCircular_Angle) * ellipseradius;
                    }
                }
            }

            // A result exactly at the canvas origin falls back to the track start.
            if (point.X == 0 && point.Y == 0)
            {
                point.X = (startx.X + starty.X) / 2;
                point.Y = (startx.Y + starty.Y) / 2;
            }

            return point;
        }

        /// <summary>
        /// Property callbacks are static, so this one casts the sender and forwards to the instance
        /// handler.
        /// </summary>
        private static void OnStrokeChanged(DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            ((SemiCircularProgressBar)o).OnStrokeChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnStrokeChanged(Brush oldvalue, Brush newvalue)
        {
            if (oldvalue != newvalue)
            {
                // Uses the cached value field, so a Stroke change redraws at the last value seen
                // by OnValueChanged.
                DrawValue(Stroke, ValueToPoint(value), value);
            }
        }

        private static void OnValueChanged(DependencyObject o,
    DependencyPropertyChangedEventArgs e)
        {
            ((SemiCircularProgressBar)o).OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Caches the new value before redrawing so that OnStrokeChanged can reuse it.
        /// </summary>
        private void OnValueChanged(double oldvalue, double newvalue)
        {
            if (oldvalue == newvalue)
            {
                return;
            }

            value = newvalue;
            DrawValue(Stroke, ValueToPoint(newvalue), newvalue);
        }
    }
}
