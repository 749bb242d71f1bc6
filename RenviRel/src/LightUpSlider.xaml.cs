using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.ComponentModel;

namespace RenviRel
{
	[TemplatePart(Name = "Part_Track", Type = typeof(Track))]
	public partial class LightUpSlider : UserControl, INotifyPropertyChanged
	{
		// Dependency Properties
		public static readonly DependencyProperty SliderThumbStyleProperty = DependencyProperty.Register("SliderThumbStyle", typeof(Style), typeof(LightUpSlider) ,
				new PropertyMetadata(new PropertyChangedCallback(SliderThumbStylePropertyChanged)));

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Single), typeof(LightUpSlider) ,
				new PropertyMetadata(new PropertyChangedCallback(ValuePropertyChanged)));
		
		public static readonly DependencyProperty RoundedRadiusXProperty = DependencyProperty.Register("RoundedRadiusX", typeof(Double), typeof(LightUpSlider) ,
				new PropertyMetadata(10.0, new PropertyChangedCallback(RoundedRadiusXPropertyChanged)));

		public static readonly DependencyProperty RoundedRadiusYProperty = DependencyProperty.Register("RoundedRadiusY", typeof(Double), typeof(LightUpSlider) ,
				new PropertyMetadata(10.0, new PropertyChangedCallback(RoundedRadiusYPropertyChanged)));

		// Internal Variables
		private Color _topColor = Color.FromArgb(255, 0x94, 0xFF, 0x00);
		private Color _bottomColor = Color.FromArgb(255, 0x10, 0xC1, 0xD8);
		private bool _useDropShadowEffect = true;
		private bool _useGlossyShapes = true;
		private int _numRows = 5;
		private int _numCols = 1;
		private bool _readOnly = false;
		private double _glossyShapeOpacity = 0.25;
		private double _shapeHeightToUnitHeightRatio = 0.5;
		private double _shapeHeightToWidthRatio = 1.0;
		private double _canvasPaddingPixels;
		private double _sliderThumbOpacity = 0.2;
		private double _sliderMin = 0;
		private double _sliderMax = 10;
		private double _unitHorizontalPaddingPixels = 0.0;
		private double _unitVerticalPaddingPixels = 0.0;
		private Orientation _orientation = Orientation.Vertical;
		private ShapeType _shapeType = ShapeType.eEllipse;
		private Slider _slider;
		private Canvas _hostCanvas;
		private bool _isReadyToDraw = false;
		private double _sliderToCanvasSlope;
		private double _canvasToThumbSlope;
		private double _thumbHeight;
		// Converters
		private OpacityMaskStartConverter _opacityMaskStartConverter = new OpacityMaskStartConverter(5);
		private OpacityMaskStopConverter _opacityMaskStopConverter = new OpacityMaskStopConverter(5);

		// CLR Properties
		#region CLR Properties
		public Style SliderThumbStyle
		{
			get { return (Style)GetValue(SliderThumbStyleProperty); }
			set { SetValue(SliderThumbStyleProperty, value); }
		}

		static void SliderThumbStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public Single Value
		{
			get { return (Single)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LightUpSlider theSlider = d as LightUpSlider;
			if (theSlider != null)
			{
				theSlider.OnValueChanged(ref e);
			}
		}

		protected void OnValueChanged(ref DependencyPropertyChangedEventArgs e)
		{
			RoutedPropertyChangedEventHandler<double> handler = ValueChanged;

			// ValueChanged carries the Single values widened to double.
			if (handler != null)
				handler(this, new RoutedPropertyChangedEventArgs<double>(Convert.ToDouble(e.OldValue), Convert.ToDouble(e.NewValue)));
		}
		
		public double ThumbHeight { 
			get { return _thumbHeight; }
			// _thumbHeight accepts any value, but SetThumbHeight ignores negatives and only edits
			// a resource keyed "SliderThumbStyle". The next rebuild overwrites _thumbHeight with
			// the thumb's Height.
			set { _thumbHeight = value; SetThumbHeight("SliderThumbStyle", value); OnPropertyChanged("ThumbHeight"); }
		}

		public double Minimum
		{
			get { return _sliderMin; }
			// Minimum and Maximum do not trigger a rebuild. The bound inner slider follows them,
			// but the click slopes keep their old values until the next rebuild.
			set { _sliderMin = value; OnPropertyChanged("Minimum"); }
		}

		public double Maximum
		{
			get { return _sliderMax; }
			set { _sliderMax = value; OnPropertyChanged("Maximum"); }
		}

		public Color TopColor
		{
			get { return _topColor; }
			// Colours and opacities are bound where they are used, so their setters do not
			// rebuild.
			set { _topColor = value; OnPropertyChanged("TopColor"); }
		}

		public Color BottomColor
		{
			get { return _bottomColor; }
			set { _bottomColor = value; OnPropertyChanged("BottomColor"); }
		}

		public Orientation Orientation
		{
			get { return _orientation; }
			set { _orientation = value; CreateLightUpSlider(); OnPropertyChanged("Orientation"); }
		}

		public bool UseGlossyShapes
		{
			get { return _useGlossyShapes; }
			set { _useGlossyShapes = value; CreateLightUpSlider(); OnPropertyChanged("UseGlossyShapes"); }
		}

		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; OnPropertyChanged("ReadOnly"); }
		}

		public bool IsReadOnly
		{
			// Mirrors ReadOnly and raises no notification of its own.
			get { return _readOnly; }
		}

		public double GlossyShapeOpacity
		{
			get { return _glossyShapeOpacity; }
			set { _glossyShapeOpacity = value; OnPropertyChanged("GlossyShapeOpacity"); }
		}

		public double ThumbOpacity
		{
			get { return _sliderThumbOpacity; }
			set { _sliderThumbOpacity = value; OnPropertyChanged("ThumbOpacity"); }
		}

		public bool UseDropShadowEffect
		{
			get { return _useDropShadowEffect; }
			set { _useDropShadowEffect = value; CreateLightUpSlider(); OnPropertyChanged("UseDropShadowEffect"); }
		}

		public string ShapeTypeString
		{
			get { return ConvShapeTypeToString(_shapeType); }
			set
			{
				ShapeType newShapeType = ConvStringToShapeType(value);
				// An unknown, null or unchanged name leaves the shape as it is and skips the
				// rebuild, but PropertyChanged is still raised.
				if (newShapeType != ShapeType.eInvalid && newShapeType != _shapeType)
				{
					_shapeType = newShapeType;
					CreateLightUpSlider();
				}
				OnPropertyChanged("ShapeTypeString");
			}
		}

		public int NumRows
		{
			get { return _numRows; }
			set { _numRows = value; CreateLightUpSlider(); OnPropertyChanged("NumRows"); }
		}

		public int NumColumns
		{
			get { return _numCols; }
			set { _numCols = value; CreateLightUpSlider(); OnPropertyChanged("NumColumns"); }
		}

		public double UnitVerticalPaddingPixels
		{
			get { return _unitVerticalPaddingPixels; }
			set { _unitVerticalPaddingPixels = value; CreateLightUpSlider(); OnPropertyChanged("UnitVerticalPaddingPixels"); }
		}

		public double UnitHorizontalPaddingPixels
		{
			get { return _unitHorizontalPaddingPixels; }
			set { _unitHorizontalPaddingPixels = value; CreateLightUpSlider(); OnPropertyChanged("UnitHorizontalPaddingPixels"); }
		}

		/// <summary>
		/// A radius change rebuilds everything, even though the rectangle radii are also bound.
		/// </summary>
		static void RoundedRadiusXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LightUpSlider ThisControl = d as LightUpSlider;
			ThisControl.CreateLightUpSlider();
		}

		public double RoundedRadiusX
		{
			get { return (double)GetValue(RoundedRadiusXProperty); }
			set { SetValue(RoundedRadiusXProperty, value); }
		}

		static void RoundedRadiusYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LightUpSlider ThisControl = d as LightUpSlider;
			ThisControl.CreateLightUpSlider();
		}

		public double RoundedRadiusY
		{
			get { return (double)GetValue(RoundedRadiusYProperty); }
			set { SetValue(RoundedRadiusYProperty, value); }
		}

		public double ShapeHeightToUnitHeightRatio
		{
			get { return _shapeHeightToUnitHeightRatio; }
			set { _shapeHeightToUnitHeightRatio = value; CreateLightUpSlider(); OnPropertyChanged("ShapeHeightToUnitHeightRatio"); }
		}

		public double ShapeHeightToWidthRatio
		{
			get { return _shapeHeightToWidthRatio; }
			set { _shapeHeightToWidthRatio = value; CreateLightUpSlider(); OnPropertyChanged("ShapeHeightToWidthRatio"); }
		}

		#endregion CLR Properties

		public event PropertyChangedEventHandler PropertyChanged;
		public event RoutedPropertyChangedEventHandler<double> ValueChanged;

		public enum ShapeType { eRectangle = 0, eEllipse = 1, eCustomPath = 2, eInvalid = 3 };

		// Helper Function that converts a string into a ShapeType (case insensitive by default)
		protected ShapeType ConvStringToShapeType(string s) { return ConvStringToShapeType(s, false); }
		
		// Helper Function that converts a string into a ShapeType (has the caveat of being case sensitive or insensitive)
		protected ShapeType ConvStringToShapeType(string s, bool bCaseSensitive)
		{
			// The flag is passed as string.Compare's ignoreCase argument. True ignores case;
			// false, which the one-argument overload passes, requires an exact case match.
			if (string.Compare(s, "Ellipse", bCaseSensitive) == 0)
				return ShapeType.eEllipse;
			else if (string.Compare(s, "Rectangle", bCaseSensitive) == 0)
				return ShapeType.eRectangle;
			else if (string.Compare(s, "CustomPath", bCaseSensitive) == 0)
				return ShapeType.eCustomPath;
			else
				return ShapeType.eInvalid;
		}

		// Helper Function that converts a ShapeType into a string (case sensitive)
		protected string ConvShapeTypeToString(ShapeType st)
		{
			if (st == ShapeType.eEllipse)
				return "Ellipse";
			else if (st == ShapeType.eRectangle)
				return "Rectangle";
			else if (st == ShapeType.eCustomPath)
				return "CustomPath";
			else
				return "Invalid";
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			// InitializeComponent sets the grid as content once, when there is no previous
			// content, so any later replacement throws.
			if (oldContent != null)
				throw new InvalidOperationException("You can't change the Content of the LightUpSlider!");
		}

		protected void OnPropertyChanged(string info)
		{
			// Copying the delegate keeps an unsubscribe between the null check and the call from
			// causing a null reference.
			var handlers = PropertyChanged;
			if (handlers != null)
				handlers(this, new PropertyChangedEventArgs(info));
		}

		public LightUpSlider()
		{
			InitializeComponent();

			// Should catch the resizing events IF they aren't explicitly set
			this.SizeChanged += new SizeChangedEventHandler(LightUpSlider_SizeChanged);
		}

		void LightUpSlider_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Once set, this flag is never cleared, so every later setter that calls
			// CreateLightUpSlider rebuilds the whole tree, including all bindings.
			_isReadyToDraw = true;
			CreateLightUpSlider();
		}

		private void CreateLightUpSlider()
		{
			// Wait until the window is resized, because we need valid dimensions for the things we're drawing
			if (!_isReadyToDraw)
				return;

			// Precalculate the Ellipse parameters for uniform distribution
			double ellipseRadiusX, ellipseRadiusY, unitHeightInPixels, unitWidthInPixels;
			// All sizes come from the arranged size, so a control stretched by layout draws too.
			CalculateParametersForUniformDistribution(_numRows, _numCols, _canvasPaddingPixels,
					_unitVerticalPaddingPixels, _unitHorizontalPaddingPixels,
					out ellipseRadiusX, out ellipseRadiusY, out unitHeightInPixels, out unitWidthInPixels);

			// Clear the children because we are about to create all new children in this function
			gridRoot.Children.Clear();
			// The slider is created before the slopes and the mask bindings, because both read
			// _slider and the _thumbHeight it records. It is still added to the canvas last.
			_hostCanvas = new Canvas();
			_hostCanvas.Width = this.ActualWidth;
			_hostCanvas.Height = this.ActualHeight;
			_hostCanvas.Background = Brushes.Transparent;

			// Since we want the thumb to be always over top of our backgrounds and stuff,
			// we must be sure to add the Slider LAST (so it's rendered last)
			CreateSlider();

			// Then setup some variables for detecting clicks upon the thumb
			_sliderToCanvasSlope = CalculateSliderToCanvasSlope();
			_canvasToThumbSlope = CalculateCanvasToThumbSlope();

			// Then we can actually draw the shapes into their other shapes
			Path hostEllipsePath = CreateBackground(_numRows, _numCols, _canvasPaddingPixels, _unitVerticalPaddingPixels, _unitHorizontalPaddingPixels,
					ellipseRadiusX, ellipseRadiusY, unitHeightInPixels, unitWidthInPixels, true);

			// Then we need to add styling/properties
			SetupPathOpacityMaskBinding(ref hostEllipsePath);

			// Second copy of the same shapes without a fill. It carries the outline and the
			// optional drop shadow underneath the masked, filled copy.
			Path backgroundPath = CreateBackground(_numRows, _numCols, _canvasPaddingPixels, _unitVerticalPaddingPixels, _unitHorizontalPaddingPixels,
					ellipseRadiusX, ellipseRadiusY, unitHeightInPixels, unitWidthInPixels, false);

			// Add the drop shadow to the empty ellipse background
			if (_useDropShadowEffect)
			{
				DropShadowEffect dropShadow = new DropShadowEffect();
				dropShadow.ShadowDepth = 2.0;
				dropShadow.Color = Colors.Black;
				backgroundPath.Effect = dropShadow;
			}

			// The add order sets the z-order: shadowed outline, then the filled copy, then the
			// gloss, then the slider on top.
			_hostCanvas.Children.Add(backgroundPath);

			_hostCanvas.Children.Add(hostEllipsePath);

			if (_useGlossyShapes)
			{
				Path[] glossyShapes = CreateGlossyShapes(_numRows, _numCols, _canvasPaddingPixels,
							_unitVerticalPaddingPixels, _unitHorizontalPaddingPixels,
							ellipseRadiusX, ellipseRadiusY, unitHeightInPixels, unitWidthInPixels);

				foreach (Path glossyShape in glossyShapes)
				{
					_hostCanvas.Children.Add(glossyShape);
				}
			}

			_hostCanvas.Children.Add(_slider);

			// Draw the host canvas into the Overall Grid
			gridRoot.Children.Add(_hostCanvas);

			// Apply a rotation transform so that we are making a rotated horizontal light up slider
			double degrees = 0;
			// The inner slider is always vertical. Horizontal is produced by rotating the whole
			// control by 90 degrees.
			if (this.Orientation == Orientation.Horizontal)
			{
				degrees = 90;
			}
			ApplyRotation(degrees);
		}

		private Slider CreateSlider()
		{
			_slider = new Slider();
			_slider.Orientation = Orientation.Vertical;
			_slider.Height = this.ActualHeight - _canvasPaddingPixels;
			_slider.Width = this.ActualWidth;
			_slider.MinWidth = this.ActualWidth;

			// Bind to the Minimum
			Binding sliderBinding2 = new Binding("Minimum");
			sliderBinding2.Source = this;
			BindingOperations.SetBinding(_slider, Slider.MinimumProperty, sliderBinding2);

			// Bind to the Maximum
			Binding sliderBinding3 = new Binding("Maximum");
			sliderBinding3.Source = this;
			BindingOperations.SetBinding(_slider, Slider.MaximumProperty, sliderBinding3);

			// Bind our own "Value" to the slider's "Value"
			Binding sliderBinding4 = new Binding("Value");
			sliderBinding4.Source = this;
			BindingOperations.SetBinding(_slider, Slider.ValueProperty, sliderBinding4);

			_slider.PreviewMouseMove += new MouseEventHandler(slide_PreviewMouseMove);

			// Apparently we have to neufang all this shit here
			_slider.Style = this.Resources["SliderStyle"] as Style;
			// The template must be applied before FindName can see its parts. If no thumb named
			// PART_tomThumb is found, _thumbHeight keeps its earlier value and ThumbOpacity is not
			// bound.
			_slider.ApplyTemplate();

			Thumb sliderThumb = _slider.Template.FindName("PART_tomThumb", this._slider) as Thumb;
			if (sliderThumb != null)
			{
				// We have to override the default thumb style if the user has specified one
				if (SliderThumbStyle != null)
				{
					sliderThumb.Style = SliderThumbStyle;
				}

				// This reads Height, not ActualHeight, so only a height set on the thumb or in its
				// style counts. An unset Height is NaN.
				_thumbHeight = sliderThumb.Height;

				// Bind our "Thumb Transparency" to the actual thumb's opacity
				Binding thumbOpacityBinding = new Binding("ThumbOpacity");
				thumbOpacityBinding.Source = this;
				BindingOperations.SetBinding(sliderThumb, OpacityProperty, thumbOpacityBinding);
			}

			return _slider;
		}

		void slide_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// If we are pointing at the slider thumb then change the cursor to a hand so we dont have the goofy cursor flashing UI bug afterwards
			Point p = e.GetPosition(this);
			if (IsInsideThumb(p))
			{
				// Checking first avoids reassigning Cursor on every mouse move.
				if (this.Cursor != Cursors.Hand)
					this.Cursor = Cursors.Hand;
			}
			else if (this.Cursor != Cursors.Arrow)
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		protected void ApplyRotation(double angle)
		{
			RotateTransform rTransform = new RotateTransform(angle);
			// The rotation is about the arranged centre. A render transform does not change
			// layout, so a rotated control keeps the slot of its unrotated width and height.
			rTransform.CenterX = this.ActualWidth / 2;
			rTransform.CenterY = this.ActualHeight / 2;
			this.RenderTransform = rTransform;
		}

		private void CalculateParametersForUniformDistribution(int numShapeRows, int numShapeCols, double canvasPadding,
			double unitVerticalPaddingPixels, double unitHorizontalPaddingPixels,
			out double radiusX, out double radiusY, out double unitHeightInPixels, out double unitWidthInPixels)
		{
			// Space left for shapes after the outer padding on both sides and one gap between each
			// pair of neighbours. Example: Height 200, no padding, 5 rows and 10 pixel gaps leave
			// 160, so each unit is 32 high. With ratios 0.5 and 1.0, radiusY and radiusX are both
			// 8. Zero rows or columns divide by zero and give non-finite sizes rather than an
			// exception.
			double ellipseHostHeight = this.ActualHeight - (2.0 * canvasPadding) - ( (numShapeRows - 1) * unitVerticalPaddingPixels );
			double ellipseHostWidth = this.ActualWidth - (2.0 * canvasPadding) - ( (numShapeCols - 1) * unitHorizontalPaddingPixels );

			// Calculate the height and width of each unit, based on the geometry we are creating
			unitHeightInPixels = ellipseHostHeight / (1.0 * numShapeRows);
			unitWidthInPixels = ellipseHostWidth / (1.0 * numShapeCols);

			// Calculate the ellipse radius X and Y
			radiusY = (this.ShapeHeightToUnitHeightRatio * unitHeightInPixels) / 2.0;
			// A ShapeHeightToWidthRatio of 0 makes radiusX infinite.
			radiusX = radiusY / (this.ShapeHeightToWidthRatio);
		}

		private Path CreateBackground(int numShapeRows, int numShapeCols, double canvasPaddingPixels,
				double shapeVerticalPaddingPixels, double shapeHorizontalPaddingPixels, double radiusX,
				double radiusY, double unitHeightPixels, double unitWidthPixels, bool bSetFill)
		{
			Path pathEllipseHost = new Path();
			pathEllipseHost.Name = "DynamicEllipseHostPath";
			pathEllipseHost.Stroke = Brushes.Black;
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
			linearGradientBrush.StartPoint = new Point(0.5, 0.0);
			linearGradientBrush.EndPoint = new Point(0.5, 1.0);

			// Bind this LinearGradientBrush to the control's properties
			GradientStop gradientStop1 = new GradientStop(this._topColor, 0.0);
			Binding binding = new Binding("TopColor");
			binding.Source = this;
			// Stops are seeded with the current colours and then bound, so TopColor and
			// BottomColor apply without a rebuild.
			BindingOperations.SetBinding(gradientStop1, GradientStop.ColorProperty, binding);
			GradientStop gradientStop2 = new GradientStop(this._bottomColor, 1.0);
			Binding binding2 = new Binding("BottomColor");
			binding2.Source = this;
			BindingOperations.SetBinding(gradientStop2, GradientStop.ColorProperty, binding2);

			linearGradientBrush.GradientStops.Add(gradientStop1);
			linearGradientBrush.GradientStops.Add(gradientStop2);

			// Only the copy built with true gets the gradient. The other copy keeps just its black
			// stroke.
			if (bSetFill)
				pathEllipseHost.Fill = linearGradientBrush;

			// Draw the shapes
			GeometryGroup pathGroup = new GeometryGroup();
			for (int xVal = 0; xVal < numShapeCols; ++xVal)
			{
				for (int yVal = 0; yVal < numShapeRows; ++yVal)
				{
					// Unit centre = padding + (unit + gap) * index + half a unit. Example: unit
					// 32, gap 10, row 2 gives 84 + 16 = 100.
					double centerX = canvasPaddingPixels + (unitWidthPixels + shapeHorizontalPaddingPixels) * xVal + (unitWidthPixels / 2.0);
					double centerY = canvasPaddingPixels + (unitHeightPixels + shapeVerticalPaddingPixels) * yVal + (unitHeightPixels / 2.0);
					Geometry geomObj = CreateGeometry(_shapeType, new Point(centerX, centerY), radiusX, radiusY);
					// Add empty ellipse
					pathGroup.Children.Add(geomObj);
				}
			}
			pathEllipseHost.Data = pathGroup;
			return pathEllipseHost;
		}

		private Path CreateEmptyBackground(int numShapeRows, int numShapeCols, double canvasPaddingPixels,
				double shapeVerticalPaddingPixels, double shapeHorizontalPaddingPixels, double radiusX,
				double radiusY, double unitHeightPixels, double unitWidthPixels)
		{
			Path pathEllipseHost = new Path();
			pathEllipseHost.Name = "DynamicEllipseHostPath";
			pathEllipseHost.Stroke = Brushes.Black;
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
			linearGradientBrush.StartPoint = new Point(0.5, 0.0);
			linearGradientBrush.EndPoint = new Point(0.5, 1.0);

			GradientStop gradientStop1 = new GradientStop(this._topColor, 0.0);
			Binding binding = new Binding("TopColor");
			binding.Source = this;
			GradientStop gradientStop2 = new GradientStop(this._bottomColor, 1.0);
			Binding binding2 = new Binding("BottomColor");
			binding2.Source = this;

			linearGradientBrush.GradientStops.Add(gradientStop1);
			linearGradientBrush.GradientStops.Add(gradientStop2);

			// Draw the shapes
			GeometryGroup pathGroup = new GeometryGroup();
			for (int xVal = 0; xVal < numShapeCols; ++xVal)
			{
				for (int yVal = 0; yVal < numShapeRows; ++yVal)
				{
					double centerX = canvasPaddingPixels + (unitWidthPixels + shapeHorizontalPaddingPixels) * xVal + (unitWidthPixels / 2.0);
					double centerY = canvasPaddingPixels + (unitHeightPixels + shapeVerticalPaddingPixels) * yVal + (unitHeightPixels / 2.0);
					Geometry geomObj = CreateGeometry(_shapeType, new Point(centerX, centerY), radiusX, radiusY);
					// Add empty ellipse
					pathGroup.Children.Add(geomObj);
				}
			}
			pathEllipseHost.Data = pathGroup;
			return pathEllipseHost;
		}

		private Geometry CreateGeometry(ShapeType desiredShape, Point centerPoint, double radiusX, double radiusY)
		{
			// _shapeType is never eInvalid, because the ShapeTypeString setter rejects it. Only
			// that value returns null.
			if (desiredShape == ShapeType.eEllipse)
			{
				EllipseGeometry ellipseGeom = new EllipseGeometry();
				ellipseGeom.Center = centerPoint;
				ellipseGeom.RadiusX = radiusX;
				ellipseGeom.RadiusY = radiusY;
				return ellipseGeom;
			}
			else if (desiredShape == ShapeType.eRectangle)
			{
				Point a = new Point(centerPoint.X - radiusX, centerPoint.Y - radiusY);
				Size b = new Size(2.0 * radiusX, 2.0 * radiusY);
				Rect rect = new Rect(a, b);
				// Corner radii start at RoundedRadiusX and RoundedRadiusY and stay bound to them.
				// Example: centre (16, 100) with radii 8 gives a rectangle at (8, 92) sized 16 by
				// 16.
				RectangleGeometry rGeom = new RectangleGeometry(rect, this.RoundedRadiusX, this.RoundedRadiusY);
				
				// Bind its rounded corner radius X and Y to our local properties
				Binding xBinding = new Binding("RoundedRadiusX");
				xBinding.Source = this;
				BindingOperations.SetBinding(rGeom, RectangleGeometry.RadiusXProperty, xBinding);
				Binding yBinding = new Binding("RoundedRadiusY");
				yBinding.Source = this;
				BindingOperations.SetBinding(rGeom, RectangleGeometry.RadiusYProperty, yBinding);

				return rGeom;
			}
			else if (desiredShape == ShapeType.eCustomPath)
			{
				// Sample/demo geomtery, meant to be adapted by you.. :-)
				PathGeometry pGeom = new PathGeometry();

				// These points ignore centerPoint and the radii, so every unit gets this same
				// fixed figure.
				PolyLineSegment polylineSeg = new PolyLineSegment();
				polylineSeg.Points.Add(new Point(0.5, 0.5));
				polylineSeg.Points.Add(new Point(187.5, 0.5));
				polylineSeg.Points.Add(new Point(187.5, 94.5));
				polylineSeg.Points.Add(new Point(0.5, 94.5));

				PathFigure pFigure = new PathFigure();
				pFigure.Segments.Add(polylineSeg);
				pGeom.Figures.Add(pFigure);

				return pGeom;
			}
			else
				return null;
		}

		private Path[] CreateGlossyShapes(int numShapeRows, int numShapeCols, double canvasPaddingPixels,
				double shapeVerticalPaddingPixels, double shapeHorizontalPaddingPixels, double radiusX,
				double radiusY, double unitHeightPixels, double unitWidthPixels)
		{
			Path[] glossyShapes = new Path[numShapeRows * numShapeCols];

			for (int xVal = 0; xVal < numShapeCols; ++xVal)
			{
				for (int yVal = 0; yVal < numShapeRows; ++yVal)
				{
					double centerX = canvasPaddingPixels + (unitWidthPixels + shapeHorizontalPaddingPixels) * xVal + (unitWidthPixels / 2.0);
					double centerY = canvasPaddingPixels + (unitHeightPixels + shapeVerticalPaddingPixels) * yVal + (unitHeightPixels / 2.0);
					Path glossyShape = CreateGlossyShape(_shapeType, new Point(centerX, centerY), radiusX, radiusY, yVal);
			
					// Column-major order: all rows of column 0 come first, so with 5 rows, column
					// 1 row 2 lands at index 7. Every slot of the rows * columns array is filled.
					int idx = (xVal * numShapeRows) + yVal;
					glossyShapes[idx] = glossyShape;
				}
			}

			return glossyShapes;
		}

		private Path CreateGlossyShape(ShapeType desiredShape, Point centerPoint, double radiusX, double radiusY, int shapeNum)
		{
			Path glossyShapePath = new Path();
			// Only the row index goes into the name, so shapes in different columns share a name.
			glossyShapePath.Name = "GlossyEllipse" + shapeNum;
			glossyShapePath.Stroke = Brushes.Black;
			glossyShapePath.StrokeThickness = 1.0;

			Binding opacityBinding = new Binding("GlossyShapeOpacity");
			opacityBinding.Source = this;
			// Opacity is bound, so GlossyShapeOpacity applies without a rebuild. The gradient
			// itself is fixed.
			BindingOperations.SetBinding(glossyShapePath, OpacityProperty, opacityBinding);

			LinearGradientBrush fillBrush = new LinearGradientBrush();
			fillBrush.StartPoint = new Point(0.5, 0.0);
			fillBrush.EndPoint = new Point(0.5, 1.0);
			// Setup static colors to start ('white' at top, mostly transparent at bottom)
			fillBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0.0));
			fillBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF7C7C7C"), 0.333));
			fillBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF606060"), 0.371));
			fillBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#00000000"), 1.0));
			glossyShapePath.Fill = fillBrush;

			// Create the input ellipse
			GeometryGroup pathGroup = new GeometryGroup();
			Geometry glossyGeometry = CreateGeometry(desiredShape, centerPoint, radiusX, radiusY);
			pathGroup.Children.Add(glossyGeometry);

			glossyShapePath.Data = glossyGeometry;

			return glossyShapePath;
		}

		private void SetupShapeOpacityMaskBinding(ref Path glossyPath, ref LinearGradientBrush fillBrush)
		{
			// Trigger the 'value changed' when the slider value changes
			// Capture the slider and the path names as bindings
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = _opacityMaskStartConverter;
			multiBinding.ConverterParameter = this;
			MultiBinding multiBindingStop = new MultiBinding();
			multiBindingStop.Converter = _opacityMaskStopConverter;
			multiBindingStop.ConverterParameter = this;

			Binding pathNameBinding = new Binding("Name");
			pathNameBinding.Source = glossyPath;
			Binding thumbVal = new Binding("Value");
			thumbVal.Source = _slider;
			Binding sliderMax = new Binding("Maximum");
			sliderMax.Source = _slider;
			
			multiBinding.Bindings.Add(pathNameBinding);
			multiBinding.Bindings.Add(thumbVal);
			multiBinding.Bindings.Add(sliderMax);
			multiBindingStop.Bindings.Add(pathNameBinding);
			multiBindingStop.Bindings.Add(thumbVal);
			multiBindingStop.Bindings.Add(sliderMax);

			// Apply the conv bindings
			GradientStop offVals = fillBrush.GradientStops[1];
			System.Windows.Data.BindingOperations.SetBinding(offVals, GradientStop.OffsetProperty, multiBinding);
			GradientStop offValsA = fillBrush.GradientStops[2];
			System.Windows.Data.BindingOperations.SetBinding(offValsA, GradientStop.OffsetProperty, multiBindingStop);
		}

		private void SetupPathOpacityMaskBinding(ref Path thePath)
		{
			// Trigger the 'value changed' when the slider value changes
			// Capture the slider and the path names as bindings
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = _opacityMaskStartConverter;
			multiBinding.ConverterParameter = this;
			MultiBinding multiBindingStop = new MultiBinding();
			multiBindingStop.Converter = _opacityMaskStopConverter;
			multiBindingStop.ConverterParameter = this;

			// Capture the "Name" (so we know which slider/path is changing OR?)
			// Capture the "Value" because thats what the slider value is (the thumb's current position's value)
			Binding pathNameBinding = new Binding("Name");
			pathNameBinding.Source = thePath;
			Binding thumbVal = new Binding("Value");
			thumbVal.Source = _slider;
			Binding sliderMax = new Binding("Maximum");
			sliderMax.Source = _slider;
			Binding sliderMin = new Binding("Minimum");
			sliderMin.Source = _slider;

			multiBinding.Bindings.Add(pathNameBinding);
			multiBinding.Bindings.Add(thumbVal);
			multiBinding.Bindings.Add(sliderMax);
			multiBinding.Bindings.Add(sliderMin);
			multiBindingStop.Bindings.Add(pathNameBinding);
			multiBindingStop.Bindings.Add(thumbVal);
			multiBindingStop.Bindings.Add(sliderMax);
			multiBindingStop.Bindings.Add(sliderMin);

			// Setup OpacityMask
			GradientStopCollection gsc = new GradientStopCollection(4);
			
			// Stops render by offset, not by the order they are added. The mask is transparent
			// from 0 up to offMost and opaque toward 1.0, so the filled copy shows only below the
			// two bound stops. 0.2 and 0.25 are just starting offsets. The bindings recompute them
			// whenever the slider's Value, Maximum or Minimum changes, since those are the binding
			// sources.
			GradientStop gs_bottomMost = new GradientStop(Colors.Black, 1.0);
			GradientStop gs_onMost = new GradientStop(ConvToColor("#FF4B4B4B"), 0.25);
			GradientStop gs_offMost = new GradientStop(ConvToColor("#005D5D5D"), 0.2);
			GradientStop gs_alpha0 = new GradientStop(ConvToColor("#00000000"), 0.0);
			gsc.Add(gs_bottomMost);
			gsc.Add(gs_onMost);
			gsc.Add(gs_offMost);
			gsc.Add(gs_alpha0);
			LinearGradientBrush mask = new LinearGradientBrush(gsc);
			mask.StartPoint = new Point(0.5, 0.0);
			mask.EndPoint = new Point(0.5, 1.0);
			
			thePath.OpacityMask = mask;

			// Apply the conv bindings
			System.Windows.Data.BindingOperations.SetBinding(gs_onMost, GradientStop.OffsetProperty, multiBinding);
			System.Windows.Data.BindingOperations.SetBinding(gs_offMost, GradientStop.OffsetProperty, multiBindingStop);
		}

		private Color ConvToColor(string s)
		{
			// Accepts "#AARRGGBB" or "AARRGGBB". Any other length, including "#RRGGBB", gives
			// Transparent. Non-hex digits make Convert.ToUInt16 throw FormatException. Example:
			// "#80FF0000" gives alpha 128 and red 255.
			if (s.Length != 9 && s.Length != 8)
				return Colors.Transparent;

			s = s.Replace("#", string.Empty);
			uint Alpha, Red, Green, Blue;
			Alpha = Convert.ToUInt16(s.Substring(0, 2), 16);
			Red =   Convert.ToUInt16(s.Substring(2, 2), 16);
			Green = Convert.ToUInt16(s.Substring(4, 2), 16);
			Blue =  Convert.ToUInt16(s.Substring(6, 2), 16);

			return Color.FromArgb((byte)Alpha, (byte)Red, (byte)Green, (byte)Blue);
		}

		private void LightUpSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// NOTE: If we are ReadOnly then we will fake it out with this function
			LightUpSlider theSlider = sender as LightUpSlider;
			// This tunnelling handler runs before the inner Slider sees the press, so handling it
			// here blocks mouse input. LightUpSlider_PreviewKeyDown blocks the keys.
			if (IsReadOnly)
			{
				e.Handled = true;
				return;
			}

			// Figure out where the user clicked in the Y value
			Point p = e.GetPosition(theSlider);

			// Clicks on the thumb are left unhandled so the Slider's own thumb drag still works.
			if (IsInsideThumb(p))
				return;

			// normalize from 0...1 to Max...Min
			double mouseY = p.Y;
			// Maps the click linearly over the full ActualHeight, ignoring padding and thumb size.
			// Example: ActualHeight 200, y 50, range 0 to 10 gives normMouseY 0.25, normY 0.75
			// and value 7.5. GetPosition returns coordinates in the control's own space, so Y
			// stays along the slider axis even when the control is rotated for Horizontal.
			double normMouseY = mouseY / theSlider.ActualHeight;
			double normY = 1.0 - normMouseY;

			// get the diff between slider max and min
			double sliderRangeVal = _slider.Maximum - _slider.Minimum;

			// scale by the norm factor and add back now many pixels the slider is offset by
			double sliderValY = (normY * sliderRangeVal) + _slider.Minimum;
			
			// Set the slider value
			theSlider._slider.Value = sliderValY;
			// Marking the event handled keeps the inner Slider from also reacting to this click.
			e.Handled = true;
		}

		private void LightUpSlider_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The inner slider's arrow, page, Home and End keys change the value as a click does,
			// so ReadOnly blocks them here too.
			if (IsReadOnly && (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right ||
			                   e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Home || e.Key == Key.End))
			{
				e.Handled = true;
			}
		}

		protected bool IsInsideThumb(Point clickedPoint)
		{
			// Calculate the current slider value
			double sliderVal = CalculateSliderVal(clickedPoint);

			// Calculate the "bot" and "top" of the thumb
			double thumbBottomScaled, thumbTopScaled;
			CalculateThumbBounds(out thumbBottomScaled, out thumbTopScaled);

			// Scale those bottoms up and top to the "Y coord implications for the current slider value"
			double thumbBottom = CalculateSliderVal(new Point(thumbBottomScaled, thumbBottomScaled));
			double thumbTop = CalculateSliderVal(new Point(thumbTopScaled, thumbTopScaled));

			// If the current slider value in terms of Y lies between "bot" and "top" then they clicked on it!
			return ((sliderVal >= thumbTop) && (sliderVal <= thumbBottom));
		}

		protected double CalculateSliderToCanvasSlope()
		{
			// Slope in value per pixel. It is negative because y grows downward while values grow
			// upward. Example: Maximum 10, Minimum 0, no padding and ActualHeight 200 give -0.05,
			// so y 0 maps to 10 and y 200 maps to 0. An ActualHeight equal to the padding divides
			// by zero and gives an infinite slope.
			return (_slider.Maximum - _slider.Minimum) / (_canvasPaddingPixels - ActualHeight);
		}

		protected double CalculateCanvasToThumbSlope()
		{
			// Same mapping over the distance the thumb can travel, which is the height less one
			// thumb. With a 20 pixel thumb the example becomes 10 / -180, about -0.0556. A Maximum
			// equal to Minimum makes this zero, and the thumb bounds then divide by zero.
			return (_slider.Maximum - _slider.Minimum) / (_canvasPaddingPixels - (ActualHeight - _thumbHeight));
		}

		// Given the slider value, return the canvas coordinate of the same thing
		protected double CalculateCanvasCoord(double sliderVal)
		{
			return ((sliderVal - _slider.Maximum) / _sliderToCanvasSlope);
		}

		// Given the equation Y = sTc*X + b
		// b = ysliderMax ("Y-intercept")
		// X = used to be Time
		// Y = same as the "slider value"
		protected double CalculateSliderVal(Point canvasCoord)
		{
			// Value = slope * (y - padding / 2) + Maximum. Only Y is read. Example: with slope
			// -0.05 and no padding, y 100 gives 5.
			return (_sliderToCanvasSlope * (canvasCoord.Y - (_canvasPaddingPixels/2.0))) + _slider.Maximum;
		}

		// Given the current position, calculate the thumb's bottom and top using our "CalculateCanvasToThumbSlope" function
		// Y = cTt*X + b
		protected void CalculateThumbBounds(out double thumbBottom, out double thumbTop)
		{
			// "thumbBottom" is the same as the "Y value" that was solved for
			// "b" is the same as "-sliderMax"
			thumbBottom = ((_slider.Value - (_slider.Maximum)) / _canvasToThumbSlope);
			thumbTop = thumbBottom + _thumbHeight;
		}

		// Returns the height value of the Thumb's Style
		protected double GetThumbHeight(string styleName)
		{
			// Returns -1 when the style or a Height setter is absent. Setters are matched by
			// property name only and the first match wins. A value that is not a double makes the
			// cast throw.
			double height = -1;

			Style theStyle = this.Resources[styleName] as Style;
			if (theStyle != null)
			{
				foreach (Setter setter in theStyle.Setters)
				{
					if (setter.Property.Name == "Height")
					{
						height = (double)setter.Value;
						break;
					}
				}
			}

			return height;
		}

		// Returns the height value of the Thumb's Style
		protected double GetThumbHeight(Style theThumbStyle)
		{
			double height = -1;

			if (theThumbStyle != null)
			{
				foreach (Setter setter in theThumbStyle.Setters)
				{
					if (setter.Property.Name == "Height")
					{
						height = (double)setter.Value;
						break;
					}
				}
			}

			return height;
		}

		// Set the height value of the Thumb's Style, also this is the same as setting the thumb height only usually
		protected void SetThumbHeight(string styleName, double thumbHeight)
		{
			if (thumbHeight < 0)
				return;

			Style theStyle = this.Resources[styleName] as Style;
			if (theStyle != null)
			{
				foreach (Setter setter in theStyle.Setters)
				{
					if (setter.Property.Name == "Height")
					{
						setter.Value = thumbHeight;
						break;
					}
				}
			}
		}
	}
}
