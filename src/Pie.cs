/*
 * Defines a WPF shape that draws either a pie wedge or a full disc from a centre point, a radius,
 * a start angle and a wedge angle, each of which is a dependency property. Changing any of them
 * invalidates the element's measure so that the geometry is rebuilt. Angles are in degrees,
 * measured clockwise from the top, and are turned into points on the circle by GetPoint, which
 * PieChart also uses to place its labels.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;

namespace PCSpeedUp
{
    internal class Pie : Shape
    {
        /// <summary>
        /// Registers Radius with a default of 0 and a change callback; the other three properties
        /// below follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = 
                                DependencyProperty.Register("Radius",
                                             typeof (double), typeof(Pie),
                                             new PropertyMetadata(0.0, RadiusProperty_Changed));
        /// <summary>
        /// The same callback shape is used for every property: any change asks WPF to lay out and
        /// rebuild the shape's geometry again.
        /// </summary>
        private static void RadiusProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).InvalidateMeasure();
        }
        public double Radius
        {
            set { SetValue(RadiusProperty, value); }
            get { return (double)GetValue(RadiusProperty); }
        }

        public static readonly DependencyProperty StartAngleProperty =
                                DependencyProperty.Register("StartAngle",
                                             typeof(double), typeof(Pie),
                                             new PropertyMetadata(0.0, StartAngleProperty_Changed));
        private static void StartAngleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).InvalidateMeasure();
        }
        public double StartAngle
        {
            set { SetValue(StartAngleProperty, value); }
            get { return (double)GetValue(StartAngleProperty); }
        }

        public static readonly DependencyProperty WedgeAngleProperty =
                                DependencyProperty.Register("WedgeAngle",
                                             typeof(double), typeof(Pie),
                                             new PropertyMetadata(0.0, WedgeAngleProperty_Changed));
        private static void WedgeAngleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).InvalidateMeasure();
        }
        public double WedgeAngle
        {
            set { SetValue(WedgeAngleProperty, value); }
            get { return (double)GetValue(WedgeAngleProperty); }
        }

        public static readonly DependencyProperty CenterProperty =
                                DependencyProperty.Register("Center",
                                             typeof(Point), typeof(Pie),
                                             new PropertyMetadata(new Point(0,0), CenterProperty_Changed));
        private static void CenterProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).InvalidateMeasure();
        }
        public Point Center
        {
            set { SetValue(CenterProperty, value); }
            get { return (Point)GetValue(CenterProperty); }
        }




        /// <summary>
        /// Returns an offset from the centre, not an absolute point. Subtracting 90 moves 0° to the
        /// top, and because WPF's y axis points down, angles grow clockwise. Example: angle 0 gives
        /// (0, -radius), straight up, and angle 90 gives (radius, 0), to the right.
        /// </summary>
        public static Point GetPoint(double angle, double radius)
        {
            double rad = (angle - 90) * Math.PI / 180;
            double x = radius * Math.Cos(rad);
            double y = radius * Math.Sin(rad);
            return new Point(x, y);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Geometry geometry = null;
                // A full circle cannot be drawn as a single arc, so 360 is handled as an ellipse.
                // Any other angle is a wedge: from the centre out to the start angle, along the
                // arc to the end angle, and back.
                if (WedgeAngle == 360)
                {
                    // The 360 case needs an exact value; a total that is only close to 360 goes
                    // through the arc path below.
                    geometry = new EllipseGeometry
                    {
                        Center = Center,
                        RadiusX = Radius,
                        RadiusY = Radius
                    };
                }
                else
                {
                    // Both points are offsets from the centre, which is added to them when the
                    // segments are built.
                    Point start = GetPoint(StartAngle, Radius);
                    Point end = GetPoint(StartAngle + WedgeAngle, Radius);
                    PathFigure figure = new PathFigure { StartPoint = Center, IsClosed = true };
                    figure.Segments.Add(new LineSegment(new Point(Center.X + start.X, Center.Y + start.Y), true));
                    // The large-arc flag must be set for wedges over 180°, or the arc would take
                    // the short way round. Example: a 270° wedge sets it, and a 90° wedge does
                    // not.
                    figure.Segments.Add(new ArcSegment(new Point(Center.X + end.X, Center.Y + end.Y), new Size(Radius, Radius), 0, WedgeAngle > 180, SweepDirection.Clockwise, true));
                    geometry = new PathGeometry(new[] { figure });
                }
                return geometry;
            }
        }
    }

}
