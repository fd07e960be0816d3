/*
 * Shows a three-slice pie chart on a canvas, for counts of running, delayed and paused processes.
 * Setting Data redraws the chart from scratch: a null value shows a gold placeholder disc with "?"
 * and "No Data". An array of exactly three values gives each slice an angle in proportion to its
 * share of the total, and any other length draws three equal slices. Each slice is a Pie laid end
 * to end after the one before it. Each label is placed at the slice's middle angle, three fifths
 * of the way out from the centre.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PCSpeedUp
{
    public partial class PieChart : UserControl
    {
        public PieChart()
        {
            InitializeComponent();
            // Data is still null at this point, so the placeholder chart is what first appears.
            DrawPieChart();
        }


        private void DrawPieLabel(string text, double radius, double startAngle, double wedgeAngle)
        {
            TextBlock txt = new TextBlock();
            txt.Text = text;
            txt.Foreground = new SolidColorBrush(Colors.Black);
            txt.FontSize = 12d;
            txt.FontWeight = FontWeights.ExtraBlack;
            txt.TextWrapping = TextWrapping.Wrap;
            txt.TextAlignment = TextAlignment.Left;
            txt.Width = 60;

            //角度为中间角度即 startAngle + wedgeAngle / 2
            Point p = Pie.GetPoint(startAngle + wedgeAngle / 2, radius * 3 / 5);
            // Adding the radius turns the centre-relative point into canvas coordinates for the
            // 180×180 area centred at (90,90). Subtracting 30 centres the 60-wide text, and
            // subtracting 12 raises it; the example above gives left 60 and top 132.
            Canvas.SetLeft(txt, p.X + radius - 30);
            Canvas.SetTop(txt, p.Y + radius - 12);

            canvas.Children.Add(txt);
        }

        private void DrawPieChart()
        {
            // Clearing first ensures that each Data assignment replaces, rather than stacks on,
            // the slices and labels from earlier draws.
            canvas.Children.Clear();
     
            double radius = 90;
            //no data to inform the user
            if (Data == null)
            {                
                Pie pie0 = new Pie();
                pie0.Radius = radius;
                pie0.Center = new Point(90, 90);
                pie0.WedgeAngle = 360;
                pie0.StartAngle = 0;
                pie0.Fill = CreateRadialGradientBrush(Colors.Yellow, 0d,
                    Color.FromArgb(128, 246, 188, 12),   //GOLD
                    1.0d);
                pie0.Stroke = new SolidColorBrush(Colors.Transparent);
                canvas.Children.Add(pie0);

                TextBlock txt = new TextBlock();
                txt.Text = "?";
                txt.Foreground = new SolidColorBrush(Colors.Black);
                txt.FontSize = 64d;
                txt.FontWeight = FontWeights.ExtraBlack;
                txt.TextWrapping = TextWrapping.Wrap;
                txt.TextAlignment = TextAlignment.Left;
                txt.Width = 60;
                Canvas.SetLeft(txt, 60);
                Canvas.SetTop(txt, 40);
                canvas.Children.Add(txt);

                DrawPieLabel("No Data", radius, 90, 180);
                return;
            }


            double runningNum,delayedNum,pausedNum;
            runningNum = delayedNum = pausedNum = 1.0d;
            // Any length other than 3 keeps all three values at 1.0, which gives equal 120°
            // slices.
            if (Data.Length == 3)
            {
                runningNum = Data[0];
                delayedNum = Data[1];
                pausedNum = Data[2];
            }

            // The angle and the percentage use the same share of the total. Example: Data {6,3,3}
            // gives a total of 12, so running is 180° and 50%, delayed is 90° and 25%, and paused
            // is 90° and 25%.
            double processRunningPercent = runningNum * 360 / (runningNum + delayedNum + pausedNum);
            double processRunningPercentNumber = runningNum * 100 / (runningNum + delayedNum + pausedNum);
            //graph running
            Pie pie1 = new Pie();
            pie1.Radius = radius;
            pie1.Center = new Point(90, 90);
            pie1.WedgeAngle = processRunningPercent;
            pie1.StartAngle = 0;
            pie1.Fill = CreateRadialGradientBrush(Colors.Green, 0d,
                Color.FromArgb(128, 42, 188, 44),  //DarkGreen
                1.0d);
            pie1.Stroke = new SolidColorBrush(Colors.Transparent);
            canvas.Children.Add(pie1);

            double processDelayedPercent = delayedNum * 360 / (runningNum + delayedNum + pausedNum);
            double processDelayedPercentNumber = delayedNum * 100 / (runningNum + delayedNum + pausedNum);
            //graph delayed
            Pie pie2 = new Pie();
            pie2.Radius = radius;
            pie2.Center = new Point(90, 90);
            pie2.WedgeAngle = processDelayedPercent;
            pie2.StartAngle = processRunningPercent;
            pie2.Fill = CreateRadialGradientBrush(Colors.Yellow, 0d,
                Color.FromArgb(128, 246, 188, 12),   //GOLD
                1.0d);
            pie2.Stroke = new SolidColorBrush(Colors.Transparent);
            canvas.Children.Add(pie2);


            double processPausedPercent = pausedNum * 360 / (runningNum + delayedNum + pausedNum);
            double processPausedPercentNumber = pausedNum * 100 / (runningNum + delayedNum + pausedNum);
            //graph paused
            Pie pie3 = new Pie();
            pie3.Radius = radius;
            pie3.Center = new Point(90, 90);
            pie3.WedgeAngle = processPausedPercent;
            // Each slice starts where the one before it ended, so the three slices tile the circle
            // clockwise from the top; in the example above, paused starts at 270.
            pie3.StartAngle = processRunningPercent + processDelayedPercent;
            pie3.Fill = CreateRadialGradientBrush(Colors.Red, 0d,
                Color.FromArgb(128, 188, 40, 40),   //DarkRed
                1.0d);
            pie3.Stroke = new SolidColorBrush(Colors.Transparent);
            canvas.Children.Add(pie3);

            //Draw the label
            DrawPieLabel("Running " + processRunningPercentNumber.ToString("0.##") + "%", radius, 0, processRunningPercent);
            DrawPieLabel("Delayed " + processDelayedPercentNumber.ToString("0.##") + "%", radius, processRunningPercent, processDelayedPercent);
            DrawPieLabel("Paused " + processPausedPercentNumber.ToString("0.##") + "%", radius, processRunningPercent + processDelayedPercent, processPausedPercent);
        }
        /// <summary>
        /// Colour 1 sits at the centre (offset 0) and blends into colour 2 at the edge (offset 1);
        /// every caller passes a half-transparent second colour (alpha 128).
        /// </summary>
        private RadialGradientBrush CreateRadialGradientBrush(Color color1, double offset1, Color color2, double offset2)
        {
            RadialGradientBrush brush = new RadialGradientBrush();
            
            GradientStop gsFirst = new GradientStop();
            gsFirst.Color = color1;
            gsFirst.Offset = offset1;
            brush.GradientStops.Add(gsFirst);

            GradientStop gsSecond = new GradientStop();
            gsSecond.Color = color2;
            gsSecond.Offset = offset2;
            brush.GradientStops.Add(gsSecond);
            return brush;
        }

        private double[] _data;

        public double[] Data
        {
            get { return this._data; }
            // Every assignment triggers a full redraw, including setting the same array again or
            // setting null.
            set
            {
                this._data = value;
                this.DrawPieChart();
            }
        }


    }
}
