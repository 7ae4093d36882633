/*
 * User control that plots AxisX data against AxisY titles, either as a red line drawn into a
 * WriteableBitmap or as gradient bars placed on MainCanvas. Both draw paths rebuild the X labels
 * in BottomCanvas. SetYTitlesContent puts the Y labels in LeftCanvas and one horizontal grid line
 * per title on MainCanvas. Loading and resizing MainCanvas trigger drawing; otherwise callers fill
 * AxisX.Datas and AxisY.Titles and then call RefreshXData or RefreshYData. Bars and grid lines are
 * kept in lists so each draw removes exactly what the previous one added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace DM65DeskTop.UserDefineControls
{
    /// <summary>
    /// Interaction logic for WpfChart.xaml
    /// </summary>
    public partial class WpfChart : UserControl
    {
        /// <summary>
        /// Uses the same names as Control's border properties and pairs them with the 'new'
        /// wrappers below. Values set on the chart are copied onto MainBorder when it loads, not
        /// drawn by the control itself.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(WpfChart), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// The default border has no top edge: 1 left, 0 top, 1 right, 1 bottom.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(WpfChart), new PropertyMetadata(new Thickness(1, 0, 1, 1)));

        /// <summary>
        /// The default model here, and the AxisX one below, is one object for every chart, so the
        /// constructor gives each chart models of its own.
        /// </summary>
        public static readonly DependencyProperty AxisYProperty =
            DependencyProperty.Register("AxisY", typeof(AxisYModel), typeof(WpfChart), new PropertyMetadata(new AxisYModel()));

        public static readonly DependencyProperty AxisXProperty =
            DependencyProperty.Register("AxisX", typeof(AxisXModel), typeof(WpfChart), new PropertyMetadata(new AxisXModel()));

        public new Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public new Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public AxisYModel AxisY
        {
            get { return (AxisYModel)GetValue(AxisYProperty); }
            set { SetValue(AxisYProperty, value); }
        }

        public AxisXModel AxisX
        {
            get { return (AxisXModel)GetValue(AxisXProperty); }
            set { SetValue(AxisXProperty, value); }
        }

        /// <summary>
        /// Public backing field. Writing it directly skips the setter's bar removal and image
        /// visibility switch.
        /// </summary>
        public ChartType mChartType;
        public ChartType chartType
        {
            set
            {
                mChartType = value;
                // Switching to LineChart takes the bars off the canvas and shows the bitmap.
                // Switching to ColumnChart only hides the image; no bars appear until the next
                // load or RefreshXData.
                if (value == ChartType.LineChart)
                {
                    foreach (var stackPanel in oldBarList)
                    {
                        MainCanvas.Children.Remove(stackPanel);
                    }
                    displayImage.Visibility = Visibility.Visible;
                }
                else
                {
                    displayImage.Visibility = Visibility.Hidden;
                }
            }
            get
            {
                return mChartType;
            }
        }

        /// <summary>
        /// Plot size in pixels. MainCanvas's actual size replaces these values on each resize; the
        /// 400×200 start values stand until the first SizeChanged.
        /// </summary>
        int mainWidth = 400;
        int mainHeight = 200;

        WriteableBitmap wBitmap;
        /// <summary>
        /// Bars and grid lines added by the previous draw. Each draw removes only these, so
        /// MainCanvas's other children stay.
        /// </summary>
        List<StackPanel> oldBarList = new List<StackPanel>();
        List<Path> oldGridLineList = new List<Path>();
        public WpfChart()
        {
            InitializeComponent();
            AxisY = new AxisYModel();
            AxisX = new AxisXModel();
        }

        /// <summary>
        /// Copies the border settings onto MainBorder, then draws the Y labels and grid lines and
        /// after them the data.
        /// </summary>
        private void BarChartControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainBorder.BorderBrush = this.BorderBrush;
            MainBorder.BorderThickness = this.BorderThickness;
            SetYTitlesContent();
            SetXDatasContent();
        }

        /// <summary>
        /// The axis lists are plain Lists with no change notice, so callers must use these methods
        /// after editing Datas or Titles.
        /// </summary>
        public void RefreshXData()
        {
            SetXDatasContent();
        }
        public void RefreshYData()
        {
            SetYTitlesContent();
        }

        /// <summary>
        /// Empties both lists and the X labels. The bitmap, bars, Y labels and grid lines stay
        /// until the next draw.
        /// </summary>
        public void Clear()
        {
            BottomCanvas.Children.Clear();
            AxisX.Datas.Clear();
            AxisY.Titles.Clear();
        }
        /// <summary>
        /// Picks the draw path by chartType. DrawLine returns early with fewer than two points;
        /// DrawBar does nothing with none.
        /// </summary>
        private void SetXDatasContent()
        {
            if (chartType == ChartType.LineChart)
            {
                DrawLine();
            }
            else
            {
                DrawBar();
            }
        }

        /// <summary>
        /// The plot is MainCanvas, which shrinks when the axis labels take their room, so the
        /// bitmap, the Y labels and the grid lines follow its size rather than the control's.
        /// </summary>
        private void MainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChange();
            SetYTitlesContent();
        }

        private void OnSizeChange()
        {
            // The casts truncate, so a width of 399.7 becomes 399.
            mainWidth = (int)MainCanvas.ActualWidth;
            mainHeight = (int)MainCanvas.ActualHeight;
            // A zero size skips the bitmap, and DrawLine needs one. Each resize makes a blank
            // bitmap, so the line is drawn again at the new size.
            if (mainWidth > 0 && mainHeight > 0)
            {
                displayImage.Width = mainWidth;
                displayImage.Height = mainHeight;
                wBitmap = null;
                wBitmap = new WriteableBitmap(mainWidth, mainHeight, 72, 72, PixelFormats.Bgr24, null);
                displayImage.Source = wBitmap;
                // Only the line chart is redrawn here. Bars keep their old positions until the
                // next RefreshXData.
                if (chartType == ChartType.LineChart)
                {
                    DrawLine();
                }
            }
        }

        private void DrawLine()
        {
            int size = AxisX.Datas.Count;
            // Fewer than two points, no titles or titles all of one value would divide by zero
            // below; the previous image and labels stay.
            if (size < 2 || AxisY.Titles.Count == 0 || AxisY.Titles.Max(o => o.Value) == AxisY.Titles.Min(o => o.Value))
            {
                return;
            }

            // Lock exposes the back buffer, and the GDI+ Bitmap wraps that same memory, so GDI+
            // drawing lands directly in the WPF bitmap. GDI+'s 24bppRgb byte order is
            // blue-green-red, which matches Bgr24.
            wBitmap.Lock();
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(mainWidth, mainHeight, wBitmap.BackBufferStride,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb, wBitmap.BackBuffer);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            g.Clear(System.Drawing.Color.Black);

            System.Drawing.Pen flatPen = System.Drawing.Pens.Red;
            System.Drawing.PointF[] points = new System.Drawing.PointF[size];

            // Caps the labels at about ten. With 25 points, eachDivStep = 24/10 + 1 = 3, so points
            // 0, 3, …, 24 get a name: 9 labels.
            int XUnitSum = 10;
            int eachDivStep = (size - 1) / XUnitSum + 1;
            // With 5 points on a 400-wide plot, xEach = 100, so points sit at x = 0, 100, …, 400.
            float xEach = (float)mainWidth / (size - 1);

            // The Y scale comes from the title values, not the data.
            double max = AxisY.Titles.Max(o => o.Value);
            double min = AxisY.Titles.Min(o => o.Value);
            // Example: titles from 0 to 10 on a 200-high plot give yEach = 20. A value of 2.5 maps
            // to y = 200 − 50 = 150, counted from the top.
            double yEach = mainHeight / (max - min);

            List<TextBlock> bottomNameList = new List<TextBlock>();
            for (int i = 0; i < size; i++)
            {
                var data = AxisX.Datas[i];
                float x = xEach * i;
                double yValue = mainHeight - yEach * (data.Value - min);
                // Values outside the title range are clamped to the top or bottom edge rather than
                // drawn off the bitmap.
                if (yValue < 0)
                {
                    yValue = 0;
                }
                if (yValue > mainHeight)
                {
                    yValue = mainHeight;
                }
                var point = new System.Drawing.PointF(x, (float)yValue);
                points[i] = point;
                if (i % eachDivStep == 0)
                {
                    var axisXModel = this.AxisX;
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = data.Name;
                    textBlock.Foreground = axisXModel.ForeGround;
                    textBlock.TextAlignment = TextAlignment.Center;
                    double width = axisXModel.LabelWidth;
                    textBlock.Width = width;
                    // Centres each label on its point, so the first label starts half a label
                    // width left of the plot.
                    double margin = xEach * i - width / 2;
                    Canvas.SetLeft(textBlock, margin);
                    bottomNameList.Add(textBlock);
                }
            }

            BottomCanvas.Height = AxisX.Height;
            // The X labels are replaced as a whole set on each draw.
            BottomCanvas.Children.Clear();
            foreach (var textBlock in bottomNameList)
            {
                BottomCanvas.Children.Add(textBlock);
            }

            g.DrawLines(flatPen, points);
            g.Flush();
            g.Dispose();
            g = null;
            bitmap.Dispose();
            bitmap = null;

            // Marks the whole bitmap as changed so WPF renders the new pixels after Unlock.
            wBitmap.AddDirtyRect(new Int32Rect(0, 0, mainWidth, mainHeight));
            wBitmap.Unlock();
        }

        /// <summary>
        /// Places one bar per data point. Each bar is a StackPanel holding an empty 15-high
        /// TextBlock with a 5 bottom margin above the rectangle.
        /// </summary>
        private void DrawBar()
        {
            var axisXModel = this.AxisX;
            if (axisXModel.Datas.Count > 0)
            {
                BottomCanvas.Height = axisXModel.Height;
                double width = MainBorder.ActualWidth;
                // Bar heights scale to the largest title value, not to the data. AxisY.Titles must
                // be non-empty here, since Max on an empty list throws.
                double maxHeight = AxisY.Titles.Max(i => i.Value);
                int size = axisXModel.Datas.Count;
                int j = 1;
                // Bar width. With 4 bars across 440, eachStep = 440 / 7 ≈ 62.9, and bar centres
                // fall at 440·j/5 = 88, 176, 264, 352.
                double eachStep = (width) / (size * 1.5 + 1);
                int XUnitSum = 10;
                int eachDivStep = (size - 1) / XUnitSum + 1;

                List<TextBlock> bottomNameList = new List<TextBlock>();
                List<StackPanel> curentBarList = new List<StackPanel>();
                foreach (var model in axisXModel.Datas)
                {
                    // j counts from 1, so bar 1 always gets a label, then every eachDivStep-th
                    // bar. With 25 bars (step 3), bars 1, 3, 6, …, 24 are labelled.
                    if (j % eachDivStep == 0 || j == 1)
                    {
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = model.Name;
                        textBlock.Foreground = axisXModel.ForeGround;
                        textBlock.TextAlignment = TextAlignment.Center;
                        double labelWidth = axisXModel.LabelWidth;
                        textBlock.Width = labelWidth;
                        // Labels and bars share the centre x = width·j/(size+1), which leaves one
                        // empty slot at each end.
                        var labelMargin = width * Convert.ToDouble(j) / (size + 1) - labelWidth / 2;
                        Canvas.SetLeft(textBlock, labelMargin);
                        bottomNameList.Add(textBlock);
                    }

                    var barStackPanel = new StackPanel();
                    barStackPanel.Orientation = Orientation.Vertical;
                    TextBlock textBlockEmpty = new TextBlock();
                    textBlockEmpty.Height = 15;
                    textBlockEmpty.Margin = new Thickness(0, 0, 0, 5);
                    barStackPanel.Children.Add(textBlockEmpty);
                    Rectangle rectangle = new Rectangle();
                    rectangle.Width = eachStep;
                    // A value equal to the largest title fills the full canvas height.
                    rectangle.Height = (model.Value / maxHeight) * MainCanvas.ActualHeight;
                    var linearBrush = new LinearGradientBrush
                    {
                        StartPoint = new Point(1, 0),
                        EndPoint = new Point(1, 1),
                        GradientStops = new GradientStopCollection()
                        {
                            new GradientStop()
                            {
                                Color = model.FillBrush,
                                Offset = 0
                            },
                            new GradientStop()
                            {
                                Color = model.FillEndBrush,
                                Offset = 1d
                            }
                        }
                    };
                    rectangle.Fill = linearBrush;
                    barStackPanel.Children.Add(rectangle);
                    var marginLeft = width * j / (size + 1) - eachStep / 2;
                    Canvas.SetLeft(barStackPanel, marginLeft);
                    // Subtracting 20 covers the 15-high spacer and its 5 margin, so the
                    // rectangle's bottom meets the canvas bottom.
                    Canvas.SetTop(barStackPanel, MainCanvas.ActualHeight - (rectangle.Height + 20));
                    curentBarList.Add(barStackPanel);
                    j++;
                }

                BottomCanvas.Children.Clear();
                foreach (var textBlock in bottomNameList)
                {
                    BottomCanvas.Children.Add(textBlock);
                }

                // The old bars are removed only after the new set is built, and the new list then
                // becomes oldBarList for the next call.
                foreach (var stackPanel in oldBarList)
                {
                    MainCanvas.Children.Remove(stackPanel);
                }
                foreach (var stackPanel in curentBarList)
                {
                    MainCanvas.Children.Add(stackPanel);
                }
                oldBarList = curentBarList;

            }
        }
        /// <summary>
        /// Lays out the titles bottom to top in list order: index 0 at the bottom, the last at the
        /// top.
        /// </summary>
        private void SetYTitlesContent()
        {
            LeftCanvas.Children.Clear();
            // The previous grid lines go first, as DrawBar does with its bars.
            foreach (var gridLine in oldGridLineList)
            {
                MainCanvas.Children.Remove(gridLine);
            }
            oldGridLineList.Clear();
            var axisYModel = this.AxisY;
            if (axisYModel.Titles.Count > 0)
            {
                LeftCanvas.Width = axisYModel.Width;
                double height = MainBorder.ActualHeight;
                int index = 0;
                int size = axisYModel.Titles.Count;
                foreach (var model in axisYModel.Titles)
                {
                    var label = new TextBlock();
                    label.Text = model.Name;
                    label.Foreground = axisYModel.ForeGround;
                    label.TextAlignment = TextAlignment.Right;
                    label.Width = axisYModel.Width;
                    double eachStep = 18;
                    label.Height = eachStep;
                    label.Padding = new Thickness(0, 0, 2, 0);
                    // Example: 5 titles on a 200-high border put lines at y = 200, 150, 100, 50,
                    // 0, with each 18-high label moved up 9 to centre on its line. With one title,
                    // size − 1 is 0, so index 0 gives 0/0 = NaN.
                    var marginTop = height - height * Convert.ToDouble(index) / (size - 1) - eachStep / 2;
                    Canvas.SetTop(label, marginTop);
                    LeftCanvas.Children.Add(label);

                    //画横向参考线
                    Path dataPath = new Path();
                    dataPath.Stroke = Brushes.DodgerBlue;
                    dataPath.StrokeThickness = 0.5;
                    // Grid lines take their y from MainBorder's height but run the full width of
                    // MainCanvas.
                    Point startPoint = new Point(0, height - height * Convert.ToDouble(index) / (size - 1));
                    Point endPoint = new Point(MainCanvas.ActualWidth, height - height * Convert.ToDouble(index) / (size - 1));
                    dataPath.Data = new PathGeometry()
                    {
                        Figures = new PathFigureCollection()
                        {
                            new PathFigure()
                            {
                                IsClosed = true,
                                StartPoint = startPoint,
                                Segments = new PathSegmentCollection()
                                {
                                    new LineSegment() { Point =  endPoint}
                                }
                            }
                        }
                    };
                    MainCanvas.Children.Add(dataPath);
                    // Tracked so the next call removes this line.
                    oldGridLineList.Add(dataPath);
                    index++;
                }

            }
        }
    }

    /// <summary>
    /// X axis settings: Height sizes BottomCanvas, LabelWidth (default 50) sets each label's width
    /// and centring offset, and Datas holds the points in drawing order.
    /// </summary>
    public class AxisXModel
    {
        public double Height { get; set; }
        public List<DataModel> Datas { get; set; } = new List<DataModel>();
        public Brush ForeGround { get; set; }
        public double LabelWidth { get; set; } = 50;
    }
    /// <summary>
    /// Width sizes LeftCanvas and every Y label. Titles both label the axis and set the scale:
    /// their min and max for the line, their max for bars.
    /// </summary>
    public class AxisYModel
    {
        public double Width { get; set; }
        public List<DataModel> Titles { get; set; } = new List<DataModel>();
        public Brush ForeGround { get; set; }
    }
    /// <summary>
    /// Name is the label text and Value the plotted or axis value. The two colours are the top and
    /// bottom of a bar's gradient and are used only by DrawBar.
    /// </summary>
    public class DataModel
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public Color FillBrush { get; set; }
        public Color FillEndBrush { get; set; }
    }
}
