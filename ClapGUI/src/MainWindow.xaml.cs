/*
 * Hosts an audio control panel's main window, which mostly stays hidden behind a system tray icon
 * and shows one of two or three settings pages: playback and recording, plus effects when any
 * endpoint has effects. The constructor takes the endpoint collection and its view from XAML
 * resources, subscribes to default-device changes, reads the swipe threshold from the registry,
 * builds the tray icon, hooks the jack-retask and progress-popup notifications, then hides the
 * window. Window_Loaded builds the pages. Clicks, touches on the navigation LEDs and text blocks,
 * and horizontal mouse swipes all end in ShowPage, which records _currentPage. Exiting from the
 * tray disposes the pages, powers down the L20 through SendVerbs and closes the window, whose
 * Closed handler stops the jack-retask thread.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;

using CoreAudioApi;
using RalreTra;

using WpfPageTransitions;
using H.NotifyIcon;
using System.Diagnostics;

using System.Media;
using System.Security;
using System.Security.Policy;
using System.Runtime.ConstrainedExecution;

namespace ClapGUI
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window
	{
		#region Members

		#region public members
		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string name)
		{
			// The handler is copied to a local first, so a subscriber removed between the null
			// check and the call cannot leave a null delegate to invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(name);
				handler(this, e);
			}
		}

		/// <summary>
		/// Indexed by ClapDefines.Pages cast to int: 0 playback, 1 recording, and 2 effects only
		/// when the array has three slots. It is null until Window_Loaded runs, and it is set back
		/// to null when there are no endpoints or page building throws.
		/// </summary>
		public UserControl[] _pages;

		public DraneVia.MicBoostController m_micBoostController = new DraneVia.MicBoostController();
		#endregion public members

		#region private members
		/// <summary>
		/// Only X is used: it is stored on mouse down outside the title area and compared with the
		/// mouse-up position to detect a swipe.
		/// </summary>
		private Point _originalClickPos = new Point(0, 0);
		/// <summary>
		/// Written only by ShowPage, and read by every navigation handler so that it does not
		/// re-request the page already shown.
		/// </summary>
		private int _currentPage;
		/// <summary>
		/// Starts from the ClapDefines default and is replaced by the registry value when
		/// InitializeRegKeys finds one.
		/// </summary>
		private int _scrollSensitivityPixels = ClapDefines.cPageTransitionSwipeSensitivityPixels;

		/// <summary>
		/// Chooses whether SetCurrentEndpointToDD queues its work on the dispatcher. It starts
		/// true, so even the constructor's call is queued.
		/// </summary>
		private bool _hasInit = true;

		private CoreAudioApi.MMDeviceEnumerator _mmDeviceEnumerator = new CoreAudioApi.MMDeviceEnumerator();
		private bool m_showWindow = false;
		/// <summary>
		/// True between a qualifying mouse down and the next mouse up; while it is set, a second
		/// mouse down does not move the stored start point.
		/// </summary>
		private bool _pageTransitionArmed = false;

		private CollectionViewSource _myMainCVS;
		private ICollectionView _view;
		private AudioEndpoints _allEndpoints;

		/// <summary>
		/// Set when Window_Loaded found no endpoints and stopped jack retask, so that a later load
		/// with endpoints restarts it with the codec.
		/// </summary>
		private bool _jackRetaskExited = false;

		/// <summary>
		/// Both DestroyGUI and Window_Closed remove the tray icon; this flag makes sure the icon is
		/// disposed only once.
		/// </summary>
		private bool _bIconRemoved = false;
		#endregion private members

		#endregion Members

		#region Construction
		public MainWindow()
		{
			InitializeComponent();

            // Both resources must exist in the XAML: a missing myMainCVS makes the next line throw
            // in the constructor.
            _allEndpoints        = this.FindResource("allEndpoints") as AudioEndpoints;   
			_myMainCVS           = this.FindResource("myMainCVS") as CollectionViewSource;
			_view                = _myMainCVS.View;

			// Keeps the selected endpoint in step with the Windows default device after startup;
			// see DefaultDeviceChangedNotificationHandler.
			_mmDeviceEnumerator.OnDefaultDeviceChangedNotification += new CoreAudioApi.AudioDefaultDeviceChangedDelegate(DefaultDeviceChangedNotificationHandler);
		
			// Runs after _view is assigned, because the endpoint lookup walks that view's source
			// collection.
			SetCurrentEndpointToDD();
			InitializeRegKeys();
			// The tray icon is created before the window hides itself just below, so the user can
			// always reopen it.
			InitializeSystemTrayIcon();
			RegisterJackRetaskPopupEventHandler();
			RegisterProgressIndicatorPopupEventHandlers();

			// make window invisible as soon as possible while still having a way of making it visible
			this.WindowCloseButton_Click(null, null);

			_hasInit = true;
		}
		#endregion Construction

		#region Button Event Handlers

		/// <summary>
		/// Hides the window; it never closes it. When a real sender is passed and pages exist, each
		/// page is disposed first. The constructor passes a null sender, so at startup it only
		/// hides. The effects page is checked by count because the array has just two slots without
		/// effects.
		/// </summary>
		private void WindowCloseButton_Click(object sender, RoutedEventArgs e)
		{ 
			if (null != sender && null != _pages)
			{
				if (null != _pages[0])
                    ((PlaybackPage)_pages[0]).Dispose();

				if (null != _pages[1])
                    ((RecordingPage)_pages[1]).Dispose();

                if (_pages.Count() > 2 &&  null != _pages[2])
                    ((EffectsPage)_pages[2]).Dispose();
			}

			ShowWindow = false;
		}

		/// <summary>
		/// Order matters: the L20 is powered down, then the mic boost controller is disposed, then
		/// the tray icon is removed, and only then is the window closed.
		/// </summary>
		private void DestroyGUI()
		{
            if (_allEndpoints != null && _allEndpoints.SendVerbs != null && _allEndpoints.SendVerbs.Enabled)
            {
                // The L20 is powered down while SendVerbs is still usable, before
                // m_micBoostController is disposed and the window closes.
                _allEndpoints.SendVerbs.PowerDownL20();
            }

			m_micBoostController.Dispose();

			// The flag is set before Close so that Window_Closed, which Close raises, does not
			// dispose the tray icon a second time.
			_bIconRemoved = true;
			RemoveTrayIcon();
			Close();
		}



		/// <summary>
		/// Builds the pages once the endpoints are known. Any exception falls through to the same
		/// no-audio state as an empty endpoint list.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_allEndpoints.NumEndpoints > 0)
				{

					// Without effects, the LED strip is shifted left by 100 and the third LED,
					// radio button and label are collapsed, leaving only two reachable pages.
					if (!_allEndpoints.AnyEffects)
					{
						Thickness navLEDMargin = NavLEDStackPanel.Margin;
						navLEDMargin.Left = 100;
						this.NavLEDStackPanel.Margin = navLEDMargin;
						PageIndicatorLEDRectangle_Right.Visibility = Visibility.Collapsed;
						NavigationLED_Effects.Visibility = Visibility.Collapsed;
						EffectsNavTextBlock.Visibility = Visibility.Collapsed;
					}
					InitializePages(_allEndpoints.AnyEffects);
					ShowPage(ClapDefines.Pages.Playback);

					// Restarts jack retask only if a previous load with no endpoints had shut it
					// down.
					if (_jackRetaskExited)
						_allEndpoints.JackRetask.InitializeJackRetaskClass(_allEndpoints.Codec);
				}
				else
				{
					// No eligible endpoints
					_pages                             = null;

					this.tbNoAudioServiceWarning.Visibility = System.Windows.Visibility.Visible;

					this.NavLEDStackPanel.Visibility         = System.Windows.Visibility.Collapsed;

					// shut down Jack Retask secondary thread 
					if (_allEndpoints != null && _allEndpoints.JackRetask != null)
					{
						// Stops the jack-retask secondary thread, since no page will use it.
						_allEndpoints.JackRetask.ExitJackRetask();
						_jackRetaskExited = true;
					}
				}
			}
			catch (System.Exception)
			{
				// The pages could not be built: as with no endpoints, the warning shows and swipes
				// are skipped.
				_pages = null;
				this.tbNoAudioServiceWarning.Visibility = System.Windows.Visibility.Visible;
				this.NavLEDStackPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Removes the tray icon here unless DestroyGUI already did, and stops the jack-retask
		/// thread on every close.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			if (!_bIconRemoved)
            {
				RemoveTrayIcon();
                _bIconRemoved = true;
            }

			// shut down Jack Retask secondary thread if it was spun up
			if (_allEndpoints != null && _allEndpoints.JackRetask != null)
			{
                _allEndpoints.JackRetask.ExitJackRetask();
			}
		}

		private void WindowMinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState  = WindowState.Minimized;
						
		}

		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			// The hook can only be added once the native window handle exists, which is why it is
			// done here and not in the constructor.
			HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WndProc));
		}


		//
		// Added 7/2/2012 for mouse navigation to change audio settings pages
		//
		private void MouseLeftButtonUp_PageNavigationLEDRectangle(object sender, MouseButtonEventArgs e)
		{
			// Maps the clicked LED rectangle to a page by a substring of its name. Checking the
			// matching radio button raises OnChecked_PageNavContentRadioButton, which shows the
			// page.
			Rectangle pageRect = (Rectangle)sender;
			string pageRectName = pageRect.Name;

			// page nav 1?
			if (pageRectName.Contains("PageIndicatorLEDRectangle_Left"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Playback)
                    NavigationLED_Playback.IsChecked = true;
			}
			else if (pageRectName.Contains("PageIndicatorLEDRectangle_Center"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Recording)
				{
					NavigationLED_Recording.IsChecked = true;
				}

			}
			else if (pageRectName.Contains("PageIndicatorLEDRectangle_Right"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Effects)
				{
					NavigationLED_Effects.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// The page change itself happens here. ShowPage sets _currentPage before checking the
		/// radio button, so the checked event it raises fails the guard below and does not recurse.
		/// </summary>
		private void OnChecked_PageNavContentRadioButton(object sender, RoutedEventArgs e)
		{
			RadioButton pageButton = (RadioButton)sender;
			string pageButtonName = pageButton.Name;

			// page nav 1?
			if (pageButtonName.Contains("NavigationLED_Playback"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Playback)
					ShowPage(ClapDefines.Pages.Playback);
			}
			else if (pageButtonName.Contains("NavigationLED_Recording"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Recording)
				{
					ShowPage(ClapDefines.Pages.Recording);
				}
			}
			else if (pageButtonName.Contains("NavigationLED_Effects"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Effects)
				{
					ShowPage(ClapDefines.Pages.Effects);
				}
			}
		}



		//
		// Added 8/28/2012 for touch navigation to change audio settings pages
		//
		private void OnTouchDown_PageNavTextBlock(object sender, System.Windows.Input.TouchEventArgs e)
		{
			// Touch counterpart of the text-block click handler; it also works only by checking
			// the radio button.
			TextBlock textBlock = (TextBlock)sender;
			string textBlockName = textBlock.Name;

			// page nav 1?
			if (textBlockName.Contains("PlaybackNavTextBlock"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Playback)
                    NavigationLED_Playback.IsChecked = true;
			}
			else if (textBlockName.Contains("RecordingNavTextBlock"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Recording)
                    NavigationLED_Recording.IsChecked = true;
			}
			else if (textBlockName.Contains("EffectsNavTextBlock"))
			{
                if (_currentPage != (int)ClapDefines.Pages.Effects)
                    NavigationLED_Effects.IsChecked = true;
			}
		}

		//
		// Added 8/28/2012 for mouse navigation to change audio settings pages
		//
		private void OnPreviewMouseLeftButtonUp_PageNavTextBlock(object sender, MouseButtonEventArgs e)
		{
			// The preview event is used, so the label reacts even if a child element marks the
			// mouse-up as handled.
			TextBlock textBlock = (TextBlock)sender;
			string textBlockName = textBlock.Name;

			// which page did  was pressed?
			if (textBlockName.Contains("PlaybackNavTextBlock"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Playback)
					// update radio button which changes page
                    NavigationLED_Playback.IsChecked = true;
			}
			else if (textBlockName.Contains("RecordingNavTextBlock"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Recording)
					// update radio button and page
                    NavigationLED_Recording.IsChecked = true;
			}
			else if (textBlockName.Contains("EffectsNavTextBlock"))
			{
                if (_currentPage != (int)ClapDefines.Pages.Effects)
					// update radio button and page
                    NavigationLED_Effects.IsChecked = true;
			}

		} 

		//
		// Added 7/2/2012 for touch mouse navigation to change audio settings pages
		//
		private void OnTouchDown_PageNavRectangle(object sender, System.Windows.Input.TouchEventArgs e)
		{
			// Touch counterpart of MouseLeftButtonUp_PageNavigationLEDRectangle, with the same
			// name-to-page mapping.
			Rectangle pageRect = (Rectangle)sender;
			string pageRectName = pageRect.Name;

			// page nav 1?
			if (pageRectName.Contains("PageIndicatorLEDRectangle_Left"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Playback)
				{
					NavigationLED_Playback.IsChecked = true;
				}
			}
			else if (pageRectName.Contains("PageIndicatorLEDRectangle_Center"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Recording)
				{
					NavigationLED_Recording.IsChecked = true;
				}

			}
			else if (pageRectName.Contains("PageIndicatorLEDRectangle_Right"))
			{
				if (_currentPage != (int)ClapDefines.Pages.Effects)
				{
					NavigationLED_Effects.IsChecked = true;
				}
			}
		}


		private void OnKeyUpMainWindowRectangle(object sender, KeyEventArgs e)
		{
			// F1 opens the About popup and fills it with the executing assembly's version string.
			if (e.Key == Key.F1)
			{
				AboutPopup.IsOpen = true;
				AboutTextBlock2.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		private void AboutPopupCloseButton_Click(object sender, RoutedEventArgs e)
		{
			AboutPopup.IsOpen = false;
		}
		#endregion Button Event Handlers

		#region System Tray Area

		private void InitializeSystemTrayIcon()
		{
			// Assign an action to the double-click event and
			// also set up a custom popup that appears on left-click.
			// NOTE: Menus appear on right-click by default
			_taskbarIcon.DoubleClickCommand   = new DoubleClickHandler(this);
			// Left-clicking the icon shows this popup. Double-clicking goes through
			// DoubleClickHandler, which receives this window.
			_taskbarIcon.TrayPopup              = new TrayIconPopupControl();
			// The window hides itself before it loads, so the icon is made here.
			_taskbarIcon.ForceCreate(false);
		}

		/// <summary>
		/// Encodes the WPF bitmap as PNG into a memory stream, loads that stream as a GDI+ bitmap,
		/// and wraps the bitmap's HICON as a System.Drawing.Icon.
		/// </summary>
		private static System.Drawing.Icon ConvertImage(BitmapImage bitmapImage)
		{
			MemoryStream ms = new MemoryStream();
			PngBitmapEncoder encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
			encoder.Save(ms);

			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ms);
			return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
		}

		public void TrayIcon_OpenClick(object sender, RoutedEventArgs e)
		{
			ShowWindow = true;
		}

		/// <summary>
		/// The tray sender is passed on, so when it is non-null the pages are disposed before
		/// DestroyGUI shuts everything down.
		/// </summary>
		public void TrayIcon_ExitClick(object sender, RoutedEventArgs e)
		{
			// close GUI
            WindowCloseButton_Click(sender, null);
			DestroyGUI();
		}

		public void TrayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ShowWindow = true;
		}

		public void RestoreClick(object sender, EventArgs e)
		{
		}

		protected void RemoveTrayIcon()
		{
			_taskbarIcon.Dispose();
		}

		/// <summary>
		/// Shows or hides Application.Current.MainWindow rather than this instance directly; the
		/// stored flag only records the last request.
		/// </summary>
		public bool ShowWindow
		{
			get
			{
				return m_showWindow;
			}
			set
			{
				m_showWindow = value;

				if (m_showWindow == true)
				{
					Application.Current.MainWindow.Show();
				}
				else
				{
                    Application.Current.MainWindow.Hide();
				}
			}
		}


		#endregion System Tray Area

		#region Private Methods

		/// <summary>
		/// Select the current audio endpoint so that it matches Windows Default Device.
		/// </summary>
		private void SetCurrentEndpointToDD()
		{
			// Both branches do the same lookup. The first queues it on the window's dispatcher at
			// Normal priority, so it runs later on the UI thread.
			if (_hasInit)
			{
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate() {

					AudioEndpoint DDEndpoint = _allEndpoints.GetDefaultDevice(EDataFlow.eRender);

					if (_view != null)
					{
						foreach (AudioEndpoint endpoint in _view.SourceCollection)
						{
							// Compares each view item with the default render endpoint using ==.
							// When nothing matches, the view's current item is left unchanged.
							if (endpoint == DDEndpoint)
							{
								_view.MoveCurrentTo(endpoint);
								break;
							}
						}
					}
				});
			}
			else
			{
				AudioEndpoint DDEndpoint = _allEndpoints.GetDefaultDevice(EDataFlow.eRender);

				if (_view != null)
				{
					foreach (AudioEndpoint endpoint in _view.SourceCollection)
					{
						if (endpoint == DDEndpoint)
						{
							_view.MoveCurrentTo(endpoint);
							break;
						}
					}
				}
			}
		}

		private void InitializeRegKeys()
		{
            bool bResult;
            object keyValue;

            // On a successful read, the value is unboxed to int, so the stored registry value must
            // be an integer.
            bResult = TelneRia.CRegistryIO.ReadKey(ClapRegKeys.pageTransitionSwipeSensitivityPixels, out keyValue);
            if (bResult)
                _scrollSensitivityPixels = (int)keyValue;

		}

		/// <summary>
		/// Pages are built in enum order, so each index matches ClapDefines.Pages. Every page
		/// receives the shared endpoint collection by ref, along with this window.
		/// </summary>
		private void InitializePages(bool bAnyEffects)
		{
			if (bAnyEffects)
				_pages = new UserControl[3];
			else
				_pages = new UserControl[2];

			_pages[0] = new PlaybackPage(ref _allEndpoints, this);
			_pages[1] = new RecordingPage(ref _allEndpoints, this);

			if (bAnyEffects)
				_pages[2] = new EffectsPage(ref _allEndpoints, this);
		}

		protected void ShowPage(ClapDefines.Pages desiredPage)
		{
			// remember layout
			_currentPage = ((int)desiredPage);

			// desiredPage must index into _pages. For example, Effects (2) needs the three-slot
			// array that exists only when some endpoint has effects.
			_pageTransitionControl.ShowPage(_pages[_currentPage]);

			// Keeps the radio buttons in step when the page was changed by a swipe rather than by
			// the buttons.
			if (_currentPage == (int)ClapDefines.Pages.Playback)
			{
				NavigationLED_Playback.IsChecked = true;
			}
			else if (_currentPage == (int)ClapDefines.Pages.Recording)
			{
				NavigationLED_Recording.IsChecked = true;
			}
			else if (_currentPage == (int)ClapDefines.Pages.Effects)
			{
				NavigationLED_Effects.IsChecked = true;
			}
		}

        //the bug is about left and right neighbors getting wrong array index accuracy
        //updated this function to get the check name from the 12th char to match it properly on both the indicators
        //The function finds the page number after the physical swipe
		public void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Rectangle rec = sender as Rectangle;

			// The page number is parsed from the rectangle's name starting at index 11. Whatever
			// follows the first eleven characters must be an integer, or Convert throws.
			int desiredPage = Convert.ToInt32(rec.Name.Substring(11));

			// neither pane should ever request its current page, but check anyway
			if (_currentPage == desiredPage)
			{
				// do nothing
				Focus();
				return;
			}

			// Moving to a lower page uses Slide and moving to a higher one uses Push, the same
			// mapping as the swipe handling in OnMouseLeftButtonUp.
			if (_currentPage > desiredPage)
			{
				_pageTransitionControl.TransitionType = PageTransitionType.Slide;
			}
			else if (_currentPage < desiredPage)
			{
				_pageTransitionControl.TransitionType = PageTransitionType.Push;
			}

			ShowPage((ClapDefines.Pages)desiredPage);

			Focus();
		}

		/// <summary>
		/// Scans from the last page down and returns the highest-index page that is visible, or -1
		/// when _pages is null or no page is visible.
		/// </summary>
		protected int FindVisiblePageNum()
		{
			int pageNum = -1;

			if (_pages != null)
			{
				for (int i = _pages.Count()-1; i>=0; --i)
				{
					if (null != _pages[i] && _pages[i].IsVisible)
					{
						pageNum = i;
						break;
					}
				}
			}
			return pageNum;
		}

		/// <summary>
		/// A rightward drag of at least the threshold gives Slide (previous page), and a leftward
		/// drag gives Push (next page). With a threshold of 50 and a start at X=200: release at 260
		/// gives 210 &gt;= 200, so Slide; release at 140 gives 190 &lt;= 200, so Push; release at
		/// 220 gives None.
		/// </summary>
		protected PageTransitionType DetermineSwipeDirection(MouseEventArgs e)
		{
			if (!IsInPageTransitionArea(e))
			{
				return PageTransitionType.None;
			}

			Point currentPos = e.GetPosition(this);

			if (currentPos.X - _scrollSensitivityPixels >= _originalClickPos.X)
				return PageTransitionType.Slide;
			else if (e.GetPosition(this).X + _scrollSensitivityPixels <= _originalClickPos.X)
				return PageTransitionType.Push;

			return PageTransitionType.None;
		}

		/// <summary>
		/// Excludes the grid's last row, the LED navigation strip. For example, with a grid 400
		/// high and a last row 60 high, any Y above 340 is outside the swipe area.
		/// </summary>
		protected bool IsInPageTransitionArea(MouseEventArgs e)
		{
			int NumberOfRows  = this.MainGrid.RowDefinitions.Count;
			double LEDNavigationPageHeight = this.MainGrid.RowDefinitions[NumberOfRows-1].ActualHeight;

			if (e.GetPosition(this).Y > MainGrid.ActualHeight-LEDNavigationPageHeight)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The first grid row is the title area. A press there drags the window instead of arming a
		/// swipe.
		/// </summary>
		protected bool IsInPageTitleArea(MouseEventArgs e)
		{
			if (e.GetPosition(this).Y < MainGrid.RowDefinitions[0].ActualHeight)
			{
				return true;
			}

			return false;
		}

		#endregion

		#region Event Handlers

		protected void RegisterJackRetaskPopupEventHandler()
		{
			if (_allEndpoints != null && _allEndpoints.JackRetask != null)
			{
				_allEndpoints.JackRetask.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPopupIsOpenPropertyChanged);
			}
		}

		private void OnPopupIsOpenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only the PopupIsOpen change matters, and a balloon shows only when the value becomes
			// true. It is a device-detect balloon that stays for 5000 ms.
			if (e.PropertyName == "PopupIsOpen")
			{
				JackRetask jackRetask = sender as JackRetask;
				bool popupisopen = jackRetask.PopupIsOpen;
				if (popupisopen)
				{
					DeviceDetectPopupControl deviceDetectPopupControl = new DeviceDetectPopupControl();
					_taskbarIcon.ShowCustomBalloon(deviceDetectPopupControl, System.Windows.Controls.Primitives.PopupAnimation.Slide, 5000);
				}
			}
		}

		protected void RegisterProgressIndicatorPopupEventHandlers()
		{			
			if (_allEndpoints != null && _allEndpoints.SendVerbs != null)
			{
				// The power-mode subscription is tied to SendVerbs because the only power event
				// acted on, resume, re-sends its verbs.
				_allEndpoints.SendVerbs.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnOpenProgressPopupPropertyChanged);
				Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerChange);
			}
		}
	
		private void OnOpenProgressPopupPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "OpenProgressPopup")
			{
				RalreTra.SendVerbsForL20 sendVerbs = sender as RalreTra.SendVerbsForL20;
				
				if (sendVerbs.OpenProgressPopup)
				{
					if (_allEndpoints != null && _allEndpoints.SendVerbs != null && _allEndpoints.SendVerbs.Enabled)
					{
						// show only if the boot up model on L20 is on

						// set IsAppStartup to true so that bootup sentinel is ignored for any M7/M8 SystemLoad call created from GUI app
						_allEndpoints.SendVerbs.IsAppStartUp = true;

						// create the send verbs sentinel wait progress popup bar
						SendVerbsProgress sendVerbsProgress = new SendVerbsProgress();

						_taskbarIcon.ShowCustomBalloon(sendVerbsProgress, System.Windows.Controls.Primitives.PopupAnimation.Slide, 30000);
					}
				}
			}
		}

		/// <summary>
		/// Method to handle suspend and resume events.
		/// </summary>
		/// <param name="sender">Object sending event.</param>
		/// <param name="e">Event data.</param>
		private void OnPowerChange(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			// Only Resume acts. It sets OpenProgressPopup, the property that
			// OnOpenProgressPopupPropertyChanged listens for.
			if (_allEndpoints != null && _allEndpoints.SendVerbs != null)
			{
				switch (e.Mode)
				{
					case Microsoft.Win32.PowerModes.Resume:
						// upon suspend, audio system goes away due to power state transition
						// upon wake up, need to re-send vendor verbs
						_allEndpoints.SendVerbs.OpenProgressPopup = true;
						break;
					case Microsoft.Win32.PowerModes.StatusChange:
						break;
					case Microsoft.Win32.PowerModes.Suspend:
						break;
					default:
						break;
				}
			}
		}
		#endregion Event Handlers

		#region Overrides

		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Arms a swipe and stores its start X unless the press is in the title area or a swipe
			// is already armed. The event is always marked handled.
			if (!IsInPageTitleArea(e) && !_pageTransitionArmed)
			{
				_originalClickPos.X = e.GetPosition(this).X;
				_pageTransitionArmed = true;
			}
			e.Handled = true;
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Swipes do nothing while there are no pages. A swipe is disarmed on every mouse-up,
			// whether or not it moves to another page.
			if (_pages != null)
			{
				// if arming, then determine which dir swipe was made, calculate next page and show that page
				if (_pageTransitionArmed)
				{
					_pageTransitionArmed = false;

					PageTransitionType transitionType = DetermineSwipeDirection(e);

					if (transitionType == PageTransitionType.Slide)
					{
						_pageTransitionControl.TransitionType = PageTransitionType.Slide;

						int previousPageNum = 0;
						int visiblePageNum = FindVisiblePageNum();
						// Wraps backwards. With three pages, sliding from page 0 gives page 2. If
						// no page is visible (-1), -2 is below zero, so the last page is shown.
						if (visiblePageNum - 1 < 0)
						{
							previousPageNum = _pages.Count() - 1;
						}
						else
						{
							previousPageNum = visiblePageNum - 1;
						}
						ShowPage((ClapDefines.Pages)previousPageNum);
						e.Handled = true;
					}
					else if (transitionType == PageTransitionType.Push)
					{
						_pageTransitionControl.TransitionType = PageTransitionType.Push;

						int nextPageNum = 0;
						int visiblePageNum = FindVisiblePageNum();
						// Wraps forwards. With three pages, pushing from page 2 reaches Count and
						// gives page 0. If no page is visible (-1), the next page is 0.
						if (visiblePageNum + 1 == _pages.Count())
						{
							nextPageNum = 0;
						}
						else
						{
							nextPageNum = visiblePageNum + 1;
						}
						ShowPage((ClapDefines.Pages)nextPageNum);
						e.Handled = true;
					}
				}
			}

			base.OnMouseLeftButtonUp(e);
		}

		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (IsInPageTitleArea(e))
				{
					// DragMove is only started while the left button is down in the title row,
					// which lets the window be moved from there.
					this.DragMove();
				}
			}
			base.OnMouseMove(e);
		}
		#endregion
		#region Device Changed Event Handlers
		/// <summary>
		/// Called in response to OnDefaultDeviceChangedNotification
		/// </summary>
		/// <param name="data"></param>
		public void DefaultDeviceChangedNotificationHandler(CoreAudioApi.AudioDefaultDeviceChangedData data)
		{
			// Only render changes are handled, because SetCurrentEndpointToDD looks up the default
			// eRender endpoint.
			if (data.DataFlow == EDataFlow.eRender)
			{
				SetCurrentEndpointToDD();
			}
		}

		#endregion Device Changed Event Handlers

		#region Helper Methods
		private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case ClapDefines.WM_SIZING:
					// The proposed sizing rectangle is overwritten with the window's current
					// bounds, so dragging an edge leaves the size unchanged.
					RECT rect = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
					rect.Left = (int)this.Left;
					rect.Right = (int)(this.Left + this.Width);
					rect.Top = (int)this.Top;
					rect.Bottom = (int)(this.Top + this.Height);
					Marshal.StructureToPtr(rect, lParam, true);
					handled = true;
					break;
				case ClapDefines.WM_DWMCOMPOSITIONCHANGED:
					// Composition changes remove the extended glass frame, so it is reapplied with
					// a -1 thickness across the whole window.
					RenviRel.GlassHelper.ExtendGlassFrame(this, new Thickness(-1));
					handled = true;
					break;
			}

			return IntPtr.Zero;
		}
		#endregion

		#region tests
		/// <summary>
		/// Calls to this method are removed unless the DEBUG symbol is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugTests()
		{
		}
		#endregion tests
	}
}
