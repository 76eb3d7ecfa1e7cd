/*
 * Draws color-gamut triangles on a chart and a matching legend. The reference triangle comes from
 * a static vertex set, and one triangle is added for each measured entry in the GamutVertices
 * collection. Setting the dependency property or changing the collection's contents calls
 * DrawTriangles. DrawTriangles rebuilds both GamutCanvas and ColorTable from scratch on every
 * call, so nothing from an earlier draw remains.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// Interaction logic for CIEChart.xaml
    /// </summary>
    public partial class CIEChart : UserControl
    {
        /// <summary>
        /// Replacing this collection triggers a redraw through OnGamutVerticesPropertyChanged, and
        /// so does adding or removing items in it.
        /// </summary>
        public ObservableCollection<GamutVertices> GamutVertices
        {
            get { return (ObservableCollection<GamutVertices>)GetValue(GamutVerticesListProperty); }
            set { SetValue(GamutVerticesListProperty, value); }
        }

        public CIEChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property is registered with a default empty collection and a change callback, so a
        /// redraw happens only when a new value is assigned.
        /// </summary>
        private static readonly DependencyProperty GamutVerticesListProperty =
        DependencyProperty.Register("GamutVertices", typeof(ObservableCollection<GamutVertices>), typeof(CIEChart),
                                    new PropertyMetadata(new ObservableCollection<GamutVertices>(), new PropertyChangedCallback(OnGamutVerticesPropertyChanged)));

        /// <summary>
        /// Runs only when the target is a CIEChart. It hooks the new collection for later changes
        /// and then draws once at once.
        /// </summary>
        private static void OnGamutVerticesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CIEChart triangleCanvas)
            {
                if (e.NewValue is ObservableCollection<GamutVertices> newCollection)
                {
                    // Each add, remove or reset in the collection redraws the whole chart from
                    // that collection.
                    newCollection.CollectionChanged += (sender, args) => triangleCanvas.DrawTriangles(newCollection);
                }
                triangleCanvas.DrawTriangles((ObservableCollection<GamutVertices>)e.NewValue);
            }
        }

        /// <summary>
        /// Clears both panels, adds the reference triangle and legend row, and then adds a triangle
        /// and legend row for each complete entry. Layering follows list order.
        /// </summary>
        public void DrawTriangles(ObservableCollection<GamutVertices> newVertices)
        {
            GamutCanvas.Children.Clear();
            ColorTable.Children.Clear();

            // The chart is square and sized by the shorter canvas side, truncated to an integer.
            // If the canvas has not been laid out yet, the unit is 0 and every point lands at the
            // origin.
            int unit = (int)Math.Min(GamutCanvas.ActualWidth, GamutCanvas.ActualHeight);

            var redXY = _sRGBStandard.Red.CIExy.Value;
            var greenXY = _sRGBStandard.Green.CIExy.Value;
            var blueXY = _sRGBStandard.Blue.CIExy.Value;

            // Maps chromaticity to canvas pixels and flips y because canvas y grows downward. For
            // example, with unit 400 and xy (0.5, 0.25), the point is at (200, 300).
            var redPoint = new Point(redXY.X * unit, (1 - redXY.Y) * unit);
            var greenPoint = new Point(greenXY.X * unit, (1 - greenXY.Y) * unit);
            var bluePoint = new Point(blueXY.X * unit, (1 - blueXY.Y) * unit);

            var trianglePolygon = new Polygon
            {
                Stroke = new SolidColorBrush(Colors.White),
                Points = new PointCollection { redPoint, greenPoint, bluePoint }
            };
            // Each legend row holds a fixed-width text label beside a color swatch.
            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            stackPanel.Children.Add(new Label()
            {
                Content = "sRGB Standard",
                Foreground = new SolidColorBrush(Colors.White),
                Width = 100,
            });
            stackPanel.Children.Add(new Rectangle()
            {
                Width = 50,
                Height = 20,
                Fill = new SolidColorBrush(Colors.White)
            });
            this.ColorTable.Children.Add(stackPanel);

            GamutCanvas.Children.Add(trianglePolygon);

            foreach (var vertices in newVertices)
            {
                // An entry is skipped, with no triangle and no legend row, unless all three
                // primaries have xy values.
                if (vertices.Red.CIExy.HasValue && vertices.Green.CIExy.HasValue && vertices.Blue.CIExy.HasValue)
                {
                    var redXYMeasured = vertices.Red.CIExy.Value;
                    var greenXYMeasured = vertices.Green.CIExy.Value;
                    var blueXYMeasured = vertices.Blue.CIExy.Value;

                    var redPointMeasured = new Point(redXYMeasured.X * unit, (1 - redXYMeasured.Y) * unit);
                    var greenPointMeasured = new Point(greenXYMeasured.X * unit, (1 - greenXYMeasured.Y) * unit);
                    var bluePointMeasured = new Point(blueXYMeasured.X * unit, (1 - blueXYMeasured.Y) * unit);

                    // The outline uses the entry's BrushColor, the same color as its legend
                    // swatch, so the two stay visually paired.
                    var trianglePolygonMeasured = new Polygon
                    {
                        Stroke = new SolidColorBrush(vertices.BrushColor),
                        Points = new PointCollection { redPointMeasured, greenPointMeasured, bluePointMeasured }
                    };

                    var stackPanelMeasure = new StackPanel { Orientation = Orientation.Horizontal };
                    stackPanelMeasure.Children.Add(new Label()
                    {
                        Content = vertices.Text,
                        Foreground = new SolidColorBrush(Colors.White),
                        Width = 100,
                    });
                    stackPanelMeasure.Children.Add(new Rectangle()
                    {
                        Width = 50,
                        Height = 20,
                        Fill = new SolidColorBrush(vertices.BrushColor)
                    });
                    this.ColorTable.Children.Add(stackPanelMeasure);

                    GamutCanvas.Children.Add(trianglePolygonMeasured);
                }
            }
        }

        /// <summary>
        /// sRGBのguide線
        /// </summary>
        private static GamutVertices _sRGBStandard = new GamutVertices(new double[]
        {
            32.99700164794922, 17.013999938964844, 1.5470000505447388,
            28.606000900268555, 57.21200180053711, 9.53499984741211,
            14.4350004196167, 5.77400016784668, 76.02400207519531,
        });
    }
}
