/*
 * Shows a paged grid of favorite buttons in one of three views: folder-by-folder (class), flat, or
 * a ranking by display count. It loads their thumbnails in the background, lets the user reorder
 * flat-view favorites by drag and drop, and returns the chosen URL through TargetUrl and
 * DialogResult. Each view handler picks a list and passes it to UpdatePage. UpdatePage fills the
 * buttons and page controls, caches thumbnail data by path and by URL, and queues image files to
 * ThumbnailLoader, whose progress events map file path to URL to every button sharing that URL.
 * UpdatePage only fills buttons after the Loaded handler sets m_initialized. Closing is postponed
 * until an in-flight thumbnail load has been cancelled. Window size comes from one scale factor,
 * m_ratio, applied to RootGrid, except when m_isRakuP keeps the window maximized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection.Emit;

using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Com.Pelvitia.PC.JALVOTIALauncher.Library;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// FavoritesWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FavoritesWindow : CustomMaximizationWindowBase
	{

		#region フィールド

		/// <summary>
		/// Gesture argument from the last applied zoom step; MainWindowGestureZoom resizes the
		/// detail window only when a new argument differs from this by more than 10.
		/// </summary>
		private ulong m_dwArguments;
		/// <summary>
		/// Set once a zoom gesture has opened the detail window, so later zoom steps of the same
		/// gesture only resize it instead of hit-testing the buttons again.
		/// </summary>
		private bool m_zooming;
		/// <summary>
		/// When true, the window stays maximized: no restore, no moving or resizing by mouse, and
		/// no Move item in the system menu.
		/// </summary>
		private bool m_isRakuP;
		private FavoriteDetailWindow m_favoriteDetailWindow;
		/// <summary>
		/// Thumbnail data per favorite path, compared case-insensitively. It is reused across page
		/// and view changes, so an image loaded once stays with that favorite.
		/// </summary>
		private Dictionary<string, FavoriteThumbnailData> m_pathThumbnailDataDictionary;
		/// <summary>
		/// Several favorites can share one URL, so each URL maps to every thumbnail data object
		/// that must receive the same image.
		/// </summary>
		private Dictionary<string, List<FavoriteThumbnailData>> m_urlThumbnailDataDictionary;
		/// <summary>
		/// List being paged. Drag-drop and deletion change it in place, so in flat view they change
		/// m_favoriteManager.Favorites itself.
		/// </summary>
		private IList<FavoriteDataBase> m_currentFavoriteList;
		private FavoriteFolderData m_currentFolderOnClassView;
		private int m_currentPageIndexOnClassView;
		private int m_currentPageIndexOnFlatView;
		/// <summary>
		/// Favorite buttons in cell order, indexed by column + row * column count.
		/// </summary>
		private Control[] m_favoriteButtons;
		private RadioButton[] m_pageNumberRadioButtons;
		/// <summary>
		/// Columns times rows of FavoriteButtonLayoutGrid, for example 5 x 3 = 15 buttons per page.
		/// </summary>
		private int m_favoriteItemCountInPage;
		private Point m_dragStartPoint;
		private bool m_favoriteButtonDragStarting;
		private BitmapSource m_loadingImage;
		private ThumbnailLoader m_thumbnailLoader;
		/// <summary>
		/// Maps each thumbnail file of the current load batch to its favorite URL; cleared whenever
		/// a batch is cancelled, so late progress events for old files find nothing.
		/// </summary>
		private Dictionary<string, string> m_thumbnailPathUrlDictionary;
		/// <summary>
		/// Set when a close was cancelled to wait for the thumbnail loader; the completion handler
		/// then finishes the close.
		/// </summary>
		private bool m_closing;
		/// <summary>
		/// Previous, next or page-number button currently under a drag; read by the page-change
		/// timer and by GiveFeedback.
		/// </summary>
		private ButtonBase m_dragOverPageControlButton;
		private DispatcherTimer m_pageChangeTimer;
		/// <summary>
		/// Set by a successful reorder drop; OnClosing then saves the favorites order.
		/// </summary>
		private bool m_favoriteOrderChanged;
		/// <summary>
		/// Becomes true in the Loaded handler; until then UpdatePage only records the list and page
		/// index.
		/// </summary>
		private bool m_initialized;
		private FavoriteDataManager m_favoriteManager;
		private System.Windows.Forms.Form m_waitWindow;
		private FavoriteWindowStringResources m_stringResources;
		private FavoriteDetailWindowStringResources m_detailWindowStringResources;
		private bool m_movingWindow;
		private Point m_moveWindowStartMousePosition;
		private Point m_moveWindowStartPosition;
		private DragingDataImageAdorner m_dragingDataImageAdorner;
		/// <summary>
		/// Scale of RootGrid in the normal window state; m_minRatio is its lower bound, half the
		/// work area.
		/// </summary>
		private double m_ratio;
		private double m_minRatio;
		/// <summary>
		/// Top-left position restored by OnNormalized.
		/// </summary>
		private Point m_prevLocation;
		private bool m_sizeChangingWindow;
		private Point m_startSizeChangingWindowMousePos;
		private Size m_changingWindowStartSize;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Opens in the normal, resizable mode.
		/// </summary>
		public FavoritesWindow(FavoriteDataManager favoriteManager, System.Windows.Forms.Form waitWindow)
			: this(favoriteManager, waitWindow, false)
		{
		}

		/// <summary>
		/// Kiosk：リアル表示対応
		/// パラメータ追加
		/// </summary>
		/// <param name="favoriteManager"></param>
		/// <param name="waitWindow"></param>
		/// <param name="isRakuP"></param>
		public FavoritesWindow(FavoriteDataManager favoriteManager, System.Windows.Forms.Form waitWindow, bool isRakuP)
		{
			// OnInitialized runs inside InitializeComponent and reads these fields, so they must
			// be set first.
			this.m_favoriteManager = favoriteManager;
			this.m_waitWindow = waitWindow;
			this.m_isRakuP = isRakuP;
			InitializeComponent();
			this.CanMinimize = false;
			// Removed again in OnClosed.
			SystemEventsWrapper.Instance.DisplaySettingsChanged += new EventHandler(SystemEventsWrapper_DisplaySettingsChanged);
			/// Kiosk：リアル表示対応
			if (this.m_isRakuP)
			{
				// Hides both maximize and restore controls and blocks normalizing, so this mode
				// stays maximized.
				this.MaximizePanel.Visibility = Visibility.Hidden;
				this.RestorePanel.Visibility = Visibility.Collapsed;
				this.CanNormalize = false;
			}
			
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// Set just before DialogResult is set to true, so the caller reads it only after a
		/// favorite was chosen.
		/// </summary>
		public string TargetUrl
		{
			get;
			private set;
		}

		public FavoriteViewMode ViewMode
		{
			// ClassView is the result whenever neither the flat nor the ranking radio is checked.
			get
			{
				FavoriteViewMode viewMode = FavoriteViewMode.ClassView;
				if (this.FlatViewRadioButton.IsChecked == true)
				{
					viewMode = FavoriteViewMode.FlatView;
				}
				else if (this.RankingViewRadioButton.IsChecked == true)
				{
					viewMode = FavoriteViewMode.RankingView;
				}
				return viewMode;
			}
			set
			{
				// Checking a radio raises its Checked handler, which repaints the page for that
				// view. Any value other than ClassView or FlatView selects the ranking.
				switch (value)
				{
					case FavoriteViewMode.ClassView:
						this.ClassViewRadioButton.IsChecked = true;
						break;
					case FavoriteViewMode.FlatView:
						this.FlatViewRadioButton.IsChecked = true;
						break;
					case FavoriteViewMode.RankingView:
					default:
						this.RankingViewRadioButton.IsChecked = true;
						break;
				}
			}
		}

		#endregion

		#region イベントハンドルメソッド

		protected override void OnInitialized(EventArgs e)
		{
			// The adorner needs the visual tree and its adorner layer, which exist only after
			// Loaded. If creating or adding it fails, m_dragingDataImageAdorner stays null and
			// dragging works without the floating image.
			this.Loaded += (sender, arg) =>
			{
				// DragDataImageAdornerの作成
				try
				{
					this.m_dragingDataImageAdorner = new DragingDataImageAdorner(this.RootGrid);
					this.m_dragingDataImageAdorner.Opacity = 0.7;
					this.m_dragingDataImageAdorner.Visibility = Visibility.Collapsed;
					this.m_dragingDataImageAdorner.IsHitTestVisible = false;
					this.m_dragingDataImageAdorner.ImageSize = new Size(118.5, 118.5);
					AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.RootGrid);
					layer.Add(this.m_dragingDataImageAdorner);
				}
				catch
				{
					this.m_dragingDataImageAdorner = null;
				}

				/// KIOSK対応[AG_LCD]ここから
				///	コンポーネント初期化完了フラグ
				this.m_initialized = true;

				// First call that actually fills the buttons. If no page radio is checked,
				// GetCurrentPageIndex gives -1, which UpdatePage clamps to 0.
				this.UpdatePage(this.m_currentFavoriteList, GetCurrentPageIndex());
				/// KIOSK対応[AG_LCD]ここまで

			};
			// Queued on the dispatcher so it runs after initialization; closes the waiting form
			// and brings this window to the front.
			this.Dispatcher.BeginInvoke(new BringToTop(delegate()
			{
				if (this.m_waitWindow != null)
				{
					this.m_waitWindow.Close();
				}
				this.Activate();
			}), DispatcherPriority.Normal, null);

			// Any UI culture not starting with "ja" gets the BaseBurushE background and a visible
			// title label.
			if (!CultureInfo.CurrentUICulture.Name.StartsWith("ja", StringComparison.CurrentCultureIgnoreCase))
			{
				this.RootGrid.Background = this.Resources["BaseBurushE"] as Brush;
				this.TitleLabel.Visibility = Visibility.Visible;
			}
			else
			{
				this.TitleLabel.Visibility = Visibility.Collapsed;
			}
			this.m_loadingImage = this.Resources["LoadingImage"] as BitmapSource;
			// Thumbnails are produced 160 wide; results arrive one by one through the progress
			// event.
			this.m_thumbnailLoader = new ThumbnailLoader();
			this.m_thumbnailLoader.Width = 160;
			this.m_thumbnailLoader.LoadThumbnailProgressChanged += new EventHandler<LoadThumbnailProgressChangedEventArgs>(ThumbnailLoader_LoadThumbnailProgressChanged);
			this.m_thumbnailLoader.LoadThumbnailCompleted += new EventHandler<AsyncCompletedEventArgs>(ThumbnailLoader_LoadThumbnailCompleted);
			// Case-insensitive keys match the path comparison used by
			// FavoriteDetailWindow_ChangeName.
			this.m_pathThumbnailDataDictionary = new Dictionary<string, FavoriteThumbnailData>(StringComparer.CurrentCultureIgnoreCase);
			this.m_urlThumbnailDataDictionary = new Dictionary<string, List<FavoriteThumbnailData>>();
			this.m_thumbnailPathUrlDictionary = new Dictionary<string, string>();
			// Class view starts at the root folder, which also becomes the first breadcrumb entry.
			this.m_currentFolderOnClassView = this.m_favoriteManager.RootFolder;

			WebImageManager.Instance.WebImageRegistered += new EventHandler<WebImageRegisteredEventArgs>(WebImageManager_WebImageRegistered);
			InitializeButtonList();
			RadioButton folderRadio = CreateFolderRadioButton(this.m_currentFolderOnClassView);
			this.FolderPathControl.AddFolder(this.m_currentFolderOnClassView);
			folderRadio.IsChecked = true;
			// While a drag hovers over a page control, this timer switches the page after 0.8
			// seconds.
			this.m_pageChangeTimer = new DispatcherTimer(DispatcherPriority.Normal);
			this.m_pageChangeTimer.Interval = TimeSpan.FromSeconds(0.8);
			this.m_pageChangeTimer.Tick += new EventHandler(PageChangeTimer_Tick);
			/// Kiosk：リアル表示対応
			if (!this.m_isRakuP)
			{
				Rect workingArea = SystemParameters.WorkArea;
				Size workingAreaSize = workingArea.Size;
				// The window may shrink to half the work area and opens at 80% of it, keeping
				// RootGrid's aspect. Example with a 1920x1040 work area and a 1200x800 RootGrid:
				// m_minRatio = min(960/1200, 520/800) = 0.65; m_ratio = min(1536/1200, 832/800) =
				// 1.04, giving a 1248x832 window at left 336, top 104.
				this.m_minRatio = Math.Min(workingAreaSize.Width * 0.5 / this.RootGrid.Width, workingAreaSize.Height * 0.5 / this.RootGrid.Height);
				workingAreaSize.Width *= 0.8;
				workingAreaSize.Height *= 0.8;
				this.m_ratio = Math.Min(workingAreaSize.Width / this.RootGrid.Width, workingAreaSize.Height / this.RootGrid.Height);
				this.Width = this.RootGrid.Width * this.m_ratio;
				this.Height = this.RootGrid.Height * this.m_ratio;
				this.Left = workingArea.Left + (workingArea.Width - this.Width) / 2;
				this.Top = workingArea.Top + (workingArea.Height - this.Height) / 2;
				// Scaling RootGrid as a whole lets its content keep the layout of its fixed design
				// size.
				this.RootGrid.LayoutTransform = new ScaleTransform(this.m_ratio, this.m_ratio);
			}
			else
			{
				// フルスクリーン表示
				this.WindowState = WindowState.Maximized;
			}
			base.OnInitialized(e);
		}

		/// <summary>
		/// Kiosk：リアル表示対応
		/// ウィンドウが初期化された時のハンドラ。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSourceInitialized(EventArgs e)
		{
			// Deleting the system menu's Move command needs the window handle, which exists only
			// from OnSourceInitialized on.
			if (this.m_isRakuP)
			{
				// 本体フレームの場合は移動メニューを無効にする
				WindowInteropHelper interopHelper = new WindowInteropHelper(this);
				SystemMenu systemMenu = new SystemMenu(interopHelper.Handle);
				systemMenu.DeleteMenuItem(SystemMenu.SystemMenuCommand.SC_MOVE);
			}
			base.OnSourceInitialized(e);
		}

		private void InitializeButtonList()
		{
			// Page capacity is the grid's cell count, so changing rows or columns in markup
			// changes items per page.
			this.m_favoriteItemCountInPage = FavoriteButtonLayoutGrid.ColumnDefinitions.Count * FavoriteButtonLayoutGrid.RowDefinitions.Count;
			this.m_favoriteButtons = new Control[this.m_favoriteItemCountInPage];
			foreach (UIElement childElement in FavoriteButtonLayoutGrid.Children)
			{
				if (childElement is Control)
				{
					int column = Grid.GetColumn(childElement);
					int row = Grid.GetRow(childElement);
					// バックパネルは除く
					if (row >= 0)
					{
						// Example: in a 5-column grid, the control at column 2, row 1 becomes
						// button 7.
						this.m_favoriteButtons[column + row * FavoriteButtonLayoutGrid.ColumnDefinitions.Count] = childElement as Control;

					}
				}
			}
			int radioButtonIndex = 0;
			// Page radios keep the panel's child order; a child that is not a RadioButton leaves a
			// null entry.
			this.m_pageNumberRadioButtons = new RadioButton[PageNumberRadioButtonLayoutPanel.Children.Count];
			// KIOSK対応[AG_LCD]ここから
			foreach (UIElement childElement in PageNumberRadioButtonLayoutPanel.Children)
			{
				m_pageNumberRadioButtons[radioButtonIndex++] = childElement as RadioButton;
			}
			// KIOSK対応[AG_LCD]ここまで
		}

		/// <summary>
		/// Must run before a reset button is clicked, since those handlers read their confirmation
		/// messages from m_stringResources. The detail-window texts are passed on when that window
		/// is created.
		/// </summary>
		public void SetStringResources(FavoriteWindowStringResources stringResources, FavoriteDetailWindowStringResources detailWindowResources)
		{
			this.m_stringResources = stringResources;
			this.m_detailWindowStringResources = detailWindowResources;
			this.Title = m_stringResources.WindowTitle;
			this.TitleLabel.Text = m_stringResources.WindowTitle;
			this.PreviousPageButton.Content = m_stringResources.PreviousPageButtonText;
			this.NextPageButton.Content = m_stringResources.NextPageButtonText;
			this.ClassViewRadioButton.Content = m_stringResources.ClassViewButtonText;
			this.FlatViewRadioButton.Content = m_stringResources.FlatViewButtonText;
			this.RankingViewRadioButton.Content = m_stringResources.RankingViewButtonText;
			this.ResetOrderButton.Content = m_stringResources.ResetFavoriteOrderButtonText;
			this.ResetRankingButton.Content = m_stringResources.ResetRankingButtonText;
			this.FolderPathControl.EllipsisString = m_stringResources.FolderNameEllipsisString;
			this.MaximizeLabel.Text = m_stringResources.MaximizeLabelText;
			this.RestoreLabel.Text = m_stringResources.RestoreLabelText;
			this.CloseLabel.Text = m_stringResources.CloseLabelText;
		}

		/// <summary>
		/// If thumbnails are still loading, the close is cancelled, m_closing is set and the load
		/// is cancelled; ThumbnailLoader_LoadThumbnailCompleted then closes again. Saving the order
		/// and closing the detail window happen only on the pass that really closes.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Removing with a new delegate works because delegates compare equal by target and
			// method.
			WebImageManager.Instance.WebImageRegistered -= new EventHandler<WebImageRegisteredEventArgs>(WebImageManager_WebImageRegistered);
			// 非同期でサムネイルをロード中だったら中止する
			if (m_thumbnailLoader.IsBusy)
			{
				m_closing = true;
				m_thumbnailLoader.CancelLoadThumbnailAsync();
				e.Cancel = true;
			}
			// Favoritesの順番を保存する
			if (!e.Cancel && this.m_favoriteOrderChanged)
			{
				this.m_favoriteManager.SaveFavoritesOrder();
			}
			if (!e.Cancel && this.m_favoriteDetailWindow != null)
			{
				this.m_favoriteDetailWindow.Close();
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Kiosk：リアル表示対応
		/// ウィンドウが閉じられた時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			SystemEventsWrapper.Instance.DisplaySettingsChanged -= new EventHandler(SystemEventsWrapper_DisplaySettingsChanged);
			base.OnClosed(e);
		}

		private void SystemEventsWrapper_DisplaySettingsChanged(object sender, EventArgs e)
		{
			// The display change is handled on this window's dispatcher at Input priority, after
			// the event returns.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Kiosk mode is always maximized, so it is stretched to the new screen again.
				if (this.m_isRakuP)
				{
					this.OnMaximized();
					return;
				}
				Rect workingArea = SystemParameters.WorkArea;
				Size workingAreaSize = workingArea.Size;
				// newRatio fits the whole new work area. m_ratio is only lowered to fit it and
				// raised to the new minimum. Example: a 1280x720 work area with a 1200x800 grid
				// gives newRatio = min(1.067, 0.9) = 0.9 and m_minRatio = 0.45, so an m_ratio of
				// 1.04 drops to 0.9.
				this.m_minRatio = Math.Min(workingAreaSize.Width * 0.5 / this.RootGrid.Width, workingAreaSize.Height * 0.5 / this.RootGrid.Height);
				double newRatio = Math.Min(workingAreaSize.Width / this.RootGrid.Width, workingAreaSize.Height / this.RootGrid.Height);

				bool needChangeSize = false;
				if (this.m_ratio > newRatio)
				{
					this.m_ratio = newRatio;
					needChangeSize = true;
				}
				if (this.m_ratio < this.m_minRatio)
				{
					this.m_ratio = this.m_minRatio;
					needChangeSize = true;
				}

				// Moves the restore position to the work area's top-left, so restoring lands on
				// the current screen.
				this.m_prevLocation = new Point(workingArea.Left, workingArea.Top);

				double targetRatio = this.m_ratio;
				// A maximized window always fills the new work area at newRatio and is centered; a
				// normal window keeps its position.
				if (this.WindowState == WindowState.Maximized)
				{
					targetRatio = newRatio;
					needChangeSize = true;
				}
				if (needChangeSize)
				{
					this.Width = this.RootGrid.Width * targetRatio;
					this.Height = this.RootGrid.Height * targetRatio;
					this.RootGrid.LayoutTransform = new ScaleTransform(targetRatio, targetRatio);
				}
				if (this.WindowState == WindowState.Maximized)
				{
					this.Left = workingArea.Left + (workingArea.Width - this.Width) / 2;
					this.Top = workingArea.Top + (workingArea.Height - this.Height) / 2;
				}
			}), DispatcherPriority.Input, null);
		}

		private void MaximizeButton_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Maximized;
		}

		private void RestoreButton_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Normal;
		}

		/// <summary>
		/// Normal mode fits the work area while keeping aspect, centers the window and remembers
		/// where it was; m_ratio is left unchanged, so restoring returns to the earlier size.
		/// </summary>
		protected override void OnMaximized()
		{
			// Kiosak対応
			// 通常最大化の時はサイズ調整し、リアル表示の時は全開きに表示
			if (!this.m_isRakuP)
			{
				this.MaximizePanel.Visibility = Visibility.Collapsed;
				this.RestorePanel.Visibility = Visibility.Visible;
				// 最大化ボタンクリック時の位置を保有する
				this.m_prevLocation = new Point(this.Left, this.Top);

				Rect workingArea = SystemParameters.WorkArea;
				Size workingAreaSize = workingArea.Size;
				double ratio = Math.Min(workingAreaSize.Width / this.RootGrid.Width, workingAreaSize.Height / this.RootGrid.Height);
				this.Width = this.RootGrid.Width * ratio;
				this.Height = this.RootGrid.Height * ratio;
				this.Left = workingArea.Left + (workingArea.Width - this.Width) / 2;
				this.Top = workingArea.Top + (workingArea.Height - this.Height) / 2;
				this.RootGrid.LayoutTransform = new ScaleTransform(ratio, ratio);
			}
			else
			{
				// In this mode the content is stretched to the primary screen with separate x and
				// y scales, so its aspect can change.
				this.Width = SystemParameters.PrimaryScreenWidth;
				this.Height = SystemParameters.PrimaryScreenHeight;
				this.Left = 0;
				this.Top = 0;
				double ratio_x = SystemParameters.PrimaryScreenWidth / this.RootGrid.Width;
				double ratio_y = SystemParameters.PrimaryScreenHeight / this.RootGrid.Height;
				this.RootGrid.LayoutTransform = new ScaleTransform(ratio_x, ratio_y);
			}
		}

		/// <summary>
		/// Restores the size from m_ratio and the position saved by OnMaximized or by a display
		/// change.
		/// </summary>
		protected override void OnNormalized()
		{
			this.MaximizePanel.Visibility = Visibility.Visible;
			this.RestorePanel.Visibility = Visibility.Collapsed;
			this.Width = this.RootGrid.Width * m_ratio;
			this.Height = this.RootGrid.Height * m_ratio;
			this.Left = m_prevLocation.X;
			this.Top = m_prevLocation.Y;
			this.RootGrid.LayoutTransform = new ScaleTransform(m_ratio, m_ratio);
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// While a deferred close is pending, further clicks are ignored; the close follows
			// once loading is cancelled.
			if (!this.m_closing)
			{
				Close();
			}
		}

		private void UpdatePage(IList<FavoriteDataBase> dataList, int pageIndex)
		{
			// Stops the previous page's loading and forgets its file-to-URL map, so late progress
			// events for old files are ignored.
			this.m_thumbnailLoader.CancelLoadThumbnail();
			m_thumbnailPathUrlDictionary.Clear();
			this.m_currentFavoriteList = dataList;
			// Ceiling division: 31 items at 15 per page gives (31 + 14) / 15 = 3 pages. An empty
			// list gives 0 pages, so the index first becomes -1 and is then clamped to 0.
			int pageCount = (this.m_currentFavoriteList.Count + m_favoriteItemCountInPage - 1) / m_favoriteItemCountInPage;
			if (pageIndex >= pageCount)
			{
				pageIndex = pageCount - 1;
			}
			if (pageIndex < 0)
			{
				pageIndex = 0;
			}
			// Only class and flat view remember their page; the ranking handler always asks for
			// page 0.
			if (this.ClassViewRadioButton.IsChecked == true)
			{
				this.m_currentPageIndexOnClassView = pageIndex;
			}
			else if (this.FlatViewRadioButton.IsChecked == true)
			{
				this.m_currentPageIndexOnFlatView = pageIndex;
			}
			
			/// KIOSK対応[AG_LCD]ここから
			/// 初期化が終わっていなかったら、ボタンの設定はスキップ
			if (!this.m_initialized)		return;
			/// KIOSK対応[AG_LCD]ここまで


			List<string> loadThumbnailPathList = new List<string>();
			BitmapSource folderThumbnailA = this.Resources["FolderThumbnailA"] as BitmapSource;
			BitmapSource folderThumbnailB = this.Resources["FolderThumbnailB"] as BitmapSource;
			BitmapSource folderThumbnailC = this.Resources["FolderThumbnailC"] as BitmapSource;
			Style folderButtonStyle = (Style)this.Resources["FavoriteFolderButtonStyle"];
			Style favoriteButtonStyle = (Style)this.Resources["FavoriteButtonStyle"];
			// Absolute index of the page's first item; buttons beyond the list's end are collapsed
			// and lose their data context.
			int position = pageIndex * m_favoriteItemCountInPage;
			for (int buttonIndex = 0; buttonIndex < m_favoriteItemCountInPage; buttonIndex++)
			{
				if (position < m_currentFavoriteList.Count)
				{
					FavoriteDataBase favorite = m_currentFavoriteList[position++];

					// Thumbnailを取得
					FavoriteThumbnailData thumbnailData;
					// Thumbnail data is created once per path, so a loaded image and the object
					// identity used by the URL lists survive later page changes.
					if (!this.m_pathThumbnailDataDictionary.TryGetValue(favorite.Path, out thumbnailData))
					{
						thumbnailData = new FavoriteThumbnailData(favorite);
						if (favorite is FavoriteFolderData)
						{
							int favoriteCount = ((FavoriteFolderData)favorite).FavoritesCount;
							// Folder image by item count: 0 items gives A, up to one page gives B,
							// more gives C; with 15 per page, a folder of 20 gets C.
							if (favoriteCount == 0)
							{
								thumbnailData.Thumbnail = folderThumbnailA;
							}
							else if (favoriteCount <= m_favoriteItemCountInPage)
							{
								thumbnailData.Thumbnail = folderThumbnailB;
							}
							else
							{
								thumbnailData.Thumbnail = folderThumbnailC;
							}
						}
						else
						{
							thumbnailData.Thumbnail = m_loadingImage;
						}
						this.m_pathThumbnailDataDictionary[favorite.Path] = thumbnailData;
					}
					m_favoriteButtons[buttonIndex].DataContext = thumbnailData;
					m_favoriteButtons[buttonIndex].Visibility = Visibility.Visible;
					// お気に入りかフォルダか
					if (favorite is FavoriteData)
					{
						m_favoriteButtons[buttonIndex].Style = favoriteButtonStyle;
						FavoriteData favoriteData = (FavoriteData)favorite;
						// The URL list gets each thumbnail data at most once, so one loaded image
						// reaches every button that shares that URL.
						List<FavoriteThumbnailData> thumbnailDataList;
						if (!m_urlThumbnailDataDictionary.TryGetValue(favoriteData.Url, out thumbnailDataList))
						{
							thumbnailDataList = new List<FavoriteThumbnailData>();
						}
						if (!thumbnailDataList.Contains(thumbnailData))
						{
							thumbnailDataList.Add(thumbnailData);
						}
						m_urlThumbnailDataDictionary[favoriteData.Url] = thumbnailDataList;
						// サムネイルが読み込まれていなかったら、読み込み対象に
						if ((thumbnailData.Thumbnail == null || thumbnailData.Thumbnail == m_loadingImage) &&
							WebImageManager.Instance.GetWebImageFileData(favoriteData.Url, out WebImageFileData imageFileData))
						{
							this.m_thumbnailPathUrlDictionary[imageFileData.ThumbnailPath] = favoriteData.Url;
							loadThumbnailPathList.Add(imageFileData.ThumbnailPath);
						}
					}
					else
					{
						m_favoriteButtons[buttonIndex].Style = folderButtonStyle;
					}
				}
				else
				{
					m_favoriteButtons[buttonIndex].DataContext = null;
					m_favoriteButtons[buttonIndex].Visibility = Visibility.Collapsed;
				}
			}
			if (loadThumbnailPathList.Count > 0)
			{
				m_thumbnailLoader.LoadThumbnail(loadThumbnailPathList);
			}
			// PageControllの表示設定
			if (pageCount <= 1)
			{
				this.PageControlPanel.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.PageControlPanel.Visibility = Visibility.Visible;
				// 選択されているページIndexをPageNumberRadioButtonの真ん中にセットする
				// 中央のラジオボタンのページIndex
				int selectPageIndex = pageIndex - m_pageNumberRadioButtons.Length / 2;
				for (int radioButtonIndex = 0; radioButtonIndex < m_pageNumberRadioButtons.Length; radioButtonIndex++)
				{
					// ラジオボタンのページIndex
					int currentRadioButtonPageIndex = selectPageIndex + radioButtonIndex;
					m_pageNumberRadioButtons[radioButtonIndex].Content = (currentRadioButtonPageIndex + 1);
					if (currentRadioButtonPageIndex == pageIndex)
					{
						m_pageNumberRadioButtons[radioButtonIndex].IsChecked = true;
					}
					else
					{
						m_pageNumberRadioButtons[radioButtonIndex].IsChecked = false;
					}
					if (0 <= currentRadioButtonPageIndex && currentRadioButtonPageIndex < pageCount)
					{
						m_pageNumberRadioButtons[radioButtonIndex].Visibility = Visibility.Visible;
					}
					else
					{
						m_pageNumberRadioButtons[radioButtonIndex].Visibility = Visibility.Collapsed;
					}
				}
				// Previous and next buttons are hidden at the first and last page.
				if (pageIndex <= 0)
				{
					this.PreviousPageButton.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.PreviousPageButton.Visibility = Visibility.Visible;
				}
				if (pageIndex >= (pageCount - 1))
				{
					this.NextPageButton.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.NextPageButton.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Applies a loaded image to every thumbnail data of the file's URL; files not in the
		/// current batch map are ignored.
		/// </summary>
		private void ThumbnailLoader_LoadThumbnailProgressChanged(object sender, LoadThumbnailProgressChangedEventArgs e)
		{
			string url;
			List<FavoriteThumbnailData> thumbnailList;
			if (this.m_thumbnailPathUrlDictionary.TryGetValue(e.Path, out url) &&
				this.m_urlThumbnailDataDictionary.TryGetValue(url, out thumbnailList))
			{
				foreach (FavoriteThumbnailData thumbnailData in thumbnailList)
				{
					thumbnailData.Thumbnail = e.Thumbnail;
				}
			}
		}

		private void ThumbnailLoader_LoadThumbnailCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Only a deferred close reacts here. A non-null TargetUrl means a favorite was chosen,
			// so the dialog result is set again; since the loader is idle now, OnClosing lets the
			// close go through.
			if (this.m_closing)
			{
				// A cancelled close resets DialogResult, so a chosen favorite is returned again.
				if (this.TargetUrl != null)
				{
					this.DialogResult = true;
				}
				else
				{
					Close();
				}
			}
		}

		/// <summary>
		/// 新たにWebImageファイルが追加又は更新されたときのハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WebImageManager_WebImageRegistered(object sender, WebImageRegisteredEventArgs e)
		{
			// The handler's work is queued on this window's dispatcher. It clears the images for
			// the registered URL so they reload, and restarts loading only if one of them is on
			// the visible page.
			this.Dispatcher.BeginInvoke(new WebImageUpdateProc(delegate(WebImageRegisteredEventArgs arg)
			{
				List<FavoriteThumbnailData> thumbnailDataList;
				if (m_urlThumbnailDataDictionary.TryGetValue(arg.ImageData.URL, out thumbnailDataList))
				{
					// FavoriteThumbnailDataのThumbnailをnullにする
					foreach (FavoriteThumbnailData thumbnailData in thumbnailDataList)
					{
						// A null image makes UpdatePage and the reload below treat the favorite as
						// not loaded.
						thumbnailData.Thumbnail = null;
					}
					// 今表示しているボタンに対応するものがあるかどうかを調べる
					bool reloadThumbnail = false;
					foreach (Control button in this.m_favoriteButtons)
					{
						FavoriteThumbnailData thumbnailData = button.DataContext as FavoriteThumbnailData;
						if (thumbnailData != null && thumbnailDataList.Contains(thumbnailData))
						{
							reloadThumbnail = true;
							break;
						}
					}
					// 表示していたら再ロード対象に入れる
					if (reloadThumbnail)
					{
						// Cancelling drops the whole current batch, so every visible button still
						// lacking an image is queued again, not only the changed URL.
						m_thumbnailLoader.CancelLoadThumbnail();
						m_thumbnailPathUrlDictionary.Clear();
						List<string> loadThumbnailPathList = new List<string>();
						foreach (Control button in m_favoriteButtons)
						{
							FavoriteThumbnailData thumbnailData = button.DataContext as FavoriteThumbnailData;
							if (thumbnailData != null)
							{
								if (thumbnailData.Thumbnail == null || thumbnailData.Thumbnail == m_loadingImage)
								{
									if (thumbnailData.FavoriteData is FavoriteData)
									{
										FavoriteData favoriteData = (FavoriteData)(thumbnailData.FavoriteData);
										if (WebImageManager.Instance.GetWebImageFileData(favoriteData.Url, out WebImageFileData webImageData))
										{
											m_thumbnailPathUrlDictionary[webImageData.ThumbnailPath] = favoriteData.Url;
											loadThumbnailPathList.Add(webImageData.ThumbnailPath);
										}
									}
								}
							}
						}
						if (loadThumbnailPathList.Count > 0)
						{
							m_thumbnailLoader.LoadThumbnail(loadThumbnailPathList);
						}
					}
				}
			}), DispatcherPriority.Normal, e);
		}

		/// <summary>
		/// クラス表示モードに切り替わった時のハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ClassViewRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// Class view shows the folder breadcrumb and hides both reset buttons, then returns to
			// the page it last showed.
			this.ResetOrderButton.Visibility = Visibility.Hidden;
			this.ResetRankingButton.Visibility = Visibility.Hidden;
			this.FolderPathControlBack.Visibility = Visibility.Visible;
			UpdatePage(this.m_currentFolderOnClassView.Items, this.m_currentPageIndexOnClassView);
		}

		/// <summary>
		/// フラット表示モードに切り替わった時のハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FlatViewRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			this.FolderPathControlBack.Visibility = Visibility.Hidden;
			this.ResetRankingButton.Visibility = Visibility.Hidden;
			// Reset Order is offered if the stored order differs from the default or a drop
			// changed it in this session.
			this.ResetOrderButton.Visibility = (m_favoriteManager.IsFavoritesOrderChanged || m_favoriteOrderChanged) ? Visibility.Visible : Visibility.Hidden;
			UpdatePage(m_favoriteManager.Favorites, this.m_currentPageIndexOnFlatView);
		}

		/// <summary>
		/// ランキング表示モードに切り替わった時のハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RankingViewRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// Only favorites shown at least once are ranked, highest count first; LINQ orderby is
			// stable, so equal counts keep their Favorites order. The list is cut at one page, so
			// the ranking never pages.
			List<FavoriteDataBase> rankingList = new List<FavoriteDataBase>();
			// フォルダーを除いて表示回数順に並び替えて表示する
			var list = from favorite in m_favoriteManager.Favorites
				   where favorite is FavoriteData && ((FavoriteData)favorite).DisplayCount > 0
				   orderby ((FavoriteData)favorite).DisplayCount descending
				   select favorite;

			foreach (var item in list)
			{
				rankingList.Add(item);
				if (rankingList.Count >= m_favoriteItemCountInPage)
				{ 
					break;
				}
			}
			this.FolderPathControlBack.Visibility = Visibility.Hidden;
			this.ResetOrderButton.Visibility = Visibility.Hidden;
			this.ResetRankingButton.Visibility = (rankingList.Count > 0) ? Visibility.Visible : Visibility.Hidden;
			UpdatePage(rankingList, 0);
		}

		/// <summary>
		/// ページ番号RadioButtonが選択された時のハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PageNumberRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// UpdatePage checking a radio also raises this handler, which repeats UpdatePage for
			// the same page; the nested call finds that radio already checked, so it goes no
			// deeper.
			RadioButton button = sender as RadioButton;
			if (button.Content != null)
			{
				int pageIndex = ((int)button.Content) - 1;
				UpdatePage(this.m_currentFavoriteList, pageIndex);
			}
		}

		/// <summary>
		/// 前へボタンのクリックハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
		{
			// GetCurrentPageIndex may return -1, which UpdatePage clamps to the first page.
			int currentIndex = this.GetCurrentPageIndex();
			UpdatePage(this.m_currentFavoriteList, currentIndex - 1);
		}


		/// <summary>
		/// 次へボタンのクリックハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NextPageButton_Click(object sender, RoutedEventArgs e)
		{
			int currentIndex = this.GetCurrentPageIndex();
			UpdatePage(this.m_currentFavoriteList, currentIndex + 1);
		}

		private int GetCurrentPageIndex()
		{
			// Returns the checked page radio's number minus one, or -1 when none is checked.
			int currentIndex = -1;
			foreach (RadioButton button in m_pageNumberRadioButtons)
			{
				if (button.IsChecked == true && button.Content != null)
				{
					currentIndex = ((int)button.Content) - 1;
				}
			}
			return currentIndex;
		}

		/// <summary>
		/// Opening a folder adds it to the breadcrumb, makes it the class-view folder and shows its
		/// first page.
		/// </summary>
		private void FavoriteFolderButton_Click(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			if (button.DataContext != null)
			{
				FavoriteThumbnailData thumbnailData = (FavoriteThumbnailData)(button.DataContext);
				if (thumbnailData.FavoriteData is FavoriteFolderData)
				{
					FavoriteFolderData folder = (FavoriteFolderData)(thumbnailData.FavoriteData);
					this.FolderPathControl.AddFolder(folder);
					this.m_currentFolderOnClassView = folder;
					UpdatePage(folder.Items, 0);
				}
			}
		}

		/// <summary>
		/// While the detail window is open, a click shows this favorite there instead of opening
		/// it. Otherwise the URL is recorded, its display count is raised and the dialog closes
		/// with a true result.
		/// </summary>
		private void FavoriteButton_Click(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			if (button.DataContext != null)
			{
				FavoriteThumbnailData thumbnailData = (FavoriteThumbnailData)(button.DataContext);
				if (thumbnailData.FavoriteData is FavoriteData)
				{
					FavoriteData favorite = (FavoriteData)(thumbnailData.FavoriteData);
					if (this.m_favoriteDetailWindow != null)
					{
						FavoriteData prevFavorite;
						FavoriteData nextFavorite;
						GetAroundFavorites(favorite, out prevFavorite, out nextFavorite);
						this.m_favoriteDetailWindow.SetFavorite(favorite, prevFavorite != null, nextFavorite != null);
						return;
					}
					this.TargetUrl = favorite.Url;
					FavoriteDisplayCountManager.Instance.IncrementCount(favorite.Path);
					this.DialogResult = true;
				}
			}
		}

		/// <summary>
		/// The folder is the radio's data context and its name the caption.
		/// </summary>
		private RadioButton CreateFolderRadioButton(FavoriteFolderData folder)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.DataContext = folder;
			radioButton.Content = folder.Name;
			return radioButton;
		}

		/// <summary>
		/// Picking a breadcrumb folder always resets the class-view page to 0; outside class view
		/// the change is only stored until class view is checked again.
		/// </summary>
		private void FolderPathControl_SelectedFolderChanged(object sender, EventArgs e)
		{
			FavoriteFolderData folder = this.FolderPathControl.SelectedFolder;
			this.m_currentFolderOnClassView = folder;
			this.m_currentPageIndexOnClassView = 0;
			if (this.ClassViewRadioButton.IsChecked == true)
			{
				UpdatePage(folder.Items, this.m_currentPageIndexOnClassView);
			}
		}

		/// <summary>
		/// After confirmation, every display count is zeroed both on the favorite objects and in
		/// the count store, so the ranking becomes empty.
		/// </summary>
		private void ResetRankingButton_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(m_stringResources.ResetRankingConfirmationMessage, this.Title, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return;
			}
			foreach (FavoriteDataBase item in m_favoriteManager.Favorites)
			{
				FavoriteData favoriteData = item as FavoriteData;
				if (favoriteData != null)
				{
					favoriteData.DisplayCount = 0;
				}
			}

			// 表示回数をクリアする
			FavoriteDisplayCountManager.Instance.ClearDisplayCount();

			this.ResetRankingButton.Visibility = Visibility.Hidden;
			List<FavoriteDataBase> rankingList = new List<FavoriteDataBase>();
			UpdatePage(rankingList, 0);
		}

		/// <summary>
		/// Reordering is allowed only in flat view; the press point is kept relative to the button
		/// to measure the drag distance.
		/// </summary>
		private void FavoriteButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// flat view 以外の時はドラッグ＆ドロップ禁止
			if (this.FlatViewRadioButton.IsChecked == false)
			{
				return;
			}
			Button button = sender as Button;
			if (button == null)
			{
				return;
			}
			this.m_favoriteButtonDragStarting = true;
			this.m_dragStartPoint = e.GetPosition(button);
		}

		/// <summary>
		/// A drag starts once the pointer moves the system minimum drag distance on either axis,
		/// and only for favorites, not folders. The flag is cleared before DoDragDrop, which
		/// returns only when the drag ends; the cleanup after it hides the insertion bar, page
		/// timer and drag image. A COMException from the drag is only traced.
		/// </summary>
		private void FavoriteButton_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (this.m_favoriteButtonDragStarting)
			{
				Button button = sender as Button;
				Point currentPoint = e.GetPosition(button);
				if (Math.Abs(m_dragStartPoint.X - currentPoint.X) >= SystemParameters.MinimumHorizontalDragDistance
					|| Math.Abs(m_dragStartPoint.Y - currentPoint.Y) >= SystemParameters.MinimumVerticalDragDistance)
				{
					FavoriteThumbnailData thumbnailData = button.DataContext as FavoriteThumbnailData;
					if (thumbnailData != null && thumbnailData.FavoriteData is FavoriteData)
					{
						DataObject data = new DataObject();
						data.SetData(typeof(FavoriteData), thumbnailData.FavoriteData);
						this.m_favoriteButtonDragStarting = false;
						Mouse.Capture(null);
						try
						{
							if (this.m_dragingDataImageAdorner != null)
							{
								this.m_dragingDataImageAdorner.Image = thumbnailData.Thumbnail;
								this.m_dragingDataImageAdorner.Visibility = Visibility.Visible;
							}
							DragDrop.DoDragDrop(button, data, DragDropEffects.Move | DragDropEffects.Scroll);
							this.InsertionBar.Visibility = Visibility.Collapsed;
							this.m_dragOverPageControlButton = null;
							if (this.m_pageChangeTimer.IsEnabled)
							{
								this.m_pageChangeTimer.Stop();
							}
							if (this.m_dragingDataImageAdorner != null)
							{
								this.m_dragingDataImageAdorner.Visibility = Visibility.Collapsed;
							}
						}
						catch (COMException ex)
						{
							Trace.WriteLine(ex.ToString());
						}
					}
				}
			}
		}

		/// <summary>
		/// A release before the drag distance is reached cancels the pending drag, so the click
		/// proceeds normally.
		/// </summary>
		private void FavoriteButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.m_favoriteButtonDragStarting)
			{
				this.m_favoriteButtonDragStarting = false;
			}
		}

		private void FavoriteButtonLayoutGrid_DragEnter(object sender, DragEventArgs e)
		{
			// The same check runs on enter and over, so the insertion bar follows the pointer.
			CheckDragData(e);
			e.Handled = true;
		}

		private void FavoriteButtonLayoutGrid_DragOver(object sender, DragEventArgs e)
		{
			CheckDragData(e);
			e.Handled = true;
		}

		/// <summary>
		/// Maps the pointer to a gap between buttons. The column is rounded because the bar marks
		/// the left edge of a cell: 2.6 becomes column 3. Past the last column, the bar sits right
		/// of the last cell. The row is truncated and both are clamped into the grid.
		/// </summary>
		private void CheckDragData(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			// ドロップされたのはお気に入りか
			if (e.Data.GetDataPresent(typeof(FavoriteData)))
			{
				e.Effects = DragDropEffects.Move;
				Point gridPosition = GetFavoriteButtonLayoutGridPosition(e);
				int column = (int)Math.Round(gridPosition.X, MidpointRounding.AwayFromZero);
				if (column >= FavoriteButtonLayoutGrid.ColumnDefinitions.Count)
				{
					column = FavoriteButtonLayoutGrid.ColumnDefinitions.Count - 1;
					// CurrentSourceが一番右端にあるとき右にバーを表示
					this.InsertionBar.HorizontalAlignment = HorizontalAlignment.Right;
				}
				else
				{
					// それ以外は左にバーを表示
					this.InsertionBar.HorizontalAlignment = HorizontalAlignment.Left;
				}
				if (column < 0)
				{
					column = 0;
				}
				int row = (int)gridPosition.Y;
				if (row >= FavoriteButtonLayoutGrid.RowDefinitions.Count)
				{
					row = FavoriteButtonLayoutGrid.RowDefinitions.Count - 1;
				}
				if (row < 0)
				{
					row = 0;
				}
				// ボタンがない位置のときは最後尾のボタンを探し、その右にバーを表示する
				if (this.m_favoriteButtons[column + row * FavoriteButtonLayoutGrid.ColumnDefinitions.Count].DataContext == null)
				{
					while (row >= 0)
					{
						if (column < 0)
						{
							column = FavoriteButtonLayoutGrid.ColumnDefinitions.Count - 1;
							row--;
							continue;
						}
						if (this.m_favoriteButtons[column + row * FavoriteButtonLayoutGrid.ColumnDefinitions.Count].DataContext != null)
						{
							this.InsertionBar.HorizontalAlignment = HorizontalAlignment.Right;
							break;
						}
						column--;
					}
					if (row < 0)
					{
						e.Effects = DragDropEffects.None;
						this.InsertionBar.Visibility = Visibility.Collapsed;
						return;
					}
				}
				Grid.SetColumn(this.InsertionBar, column);
				Grid.SetRow(this.InsertionBar, row);
				this.InsertionBar.Visibility = Visibility.Visible;
			}
			else
			{
				this.InsertionBar.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Returns the position in cell units: with a 1000-wide grid of 5 columns, x = 520 becomes
		/// 2.6.
		/// </summary>
		private Point GetFavoriteButtonLayoutGridPosition(DragEventArgs e)
		{
			Point position = e.GetPosition(this.FavoriteButtonLayoutGrid);
			double gridWidth = this.FavoriteButtonLayoutGrid.ActualWidth / this.FavoriteButtonLayoutGrid.ColumnDefinitions.Count;
			double gridHeight = this.FavoriteButtonLayoutGrid.ActualHeight / this.FavoriteButtonLayoutGrid.RowDefinitions.Count;
			return new Point(position.X / gridWidth, position.Y / gridHeight);
		}

		private void FavoriteButtonLayoutGrid_Drop(object sender, DragEventArgs e)
		{
			// ドロップされたのはお気に入りか
			if (e.Data.GetDataPresent(typeof(FavoriteData)))
			{
				FavoriteData sourceData = e.Data.GetData(typeof(FavoriteData)) as FavoriteData;
				int column = Grid.GetColumn(this.InsertionBar);
				int row = Grid.GetRow(this.InsertionBar);
				// A right-aligned bar means the gap after its cell, which wraps to the first
				// column of the next row.
				if (this.InsertionBar.HorizontalAlignment == HorizontalAlignment.Right)
				{
					column++;
					if (column >= FavoriteButtonLayoutGrid.ColumnDefinitions.Count)
					{
						column = 0;
						row++;
					}
				}
				// Drag is allowed only in flat view, whose page UpdatePage keeps clamped, even when
				// there is a single page and no page button is checked.
				int currentPageIndex = this.m_currentPageIndexOnFlatView;
				// Absolute list index of the gap. When the source sits at or after it, Insert
				// shifts the source one place down, hence the increment. A difference of at most 1
				// means the item was dropped beside itself, so nothing moves. Example: source 5
				// dropped before 2 gives 6, so insert at 2 and remove at 6. Source 2 dropped
				// before 3 is a no-op.
				int newPosition = currentPageIndex * m_favoriteItemCountInPage + column + row * FavoriteButtonLayoutGrid.ColumnDefinitions.Count;
				int currentSourceIndex = m_currentFavoriteList.IndexOf(sourceData);
				if (currentSourceIndex >= 0 && currentSourceIndex >= newPosition)
				{
					currentSourceIndex++;
				}
				if (Math.Abs(currentSourceIndex - newPosition) > 1)
				{
					m_currentFavoriteList.Insert(newPosition, sourceData);
					if (currentSourceIndex >= 0)
					{
						m_currentFavoriteList.RemoveAt(currentSourceIndex);
					}
					// Repaints the same page and enables Reset Order; the order itself is saved by
					// OnClosing.
					UpdatePage(m_currentFavoriteList, currentPageIndex);
					this.ResetOrderButton.Visibility = Visibility.Visible;
					this.m_favoriteOrderChanged = true;
				}
			}
		}

		private void FavoriteButtonLayoutGrid_DragLeave(object sender, DragEventArgs e)
		{
			// Leaving the button grid hides the bar, so a drop elsewhere does not reuse a stale
			// position.
			this.InsertionBar.Visibility = Visibility.Collapsed;
			e.Handled = true;
		}

		private void RootGrid_DragEnter(object sender, DragEventArgs e)
		{
			// Any drag over RootGrid that reaches this handler is refused.
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		private void RootGrid_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		private void ResetOrderButton_Click(object sender, RoutedEventArgs e)
		{
			// After confirmation, the manager restores the default order and flat view goes back
			// to its first page.
			e.Handled = true;
			if (MessageBox.Show(m_stringResources.ResetFavoriteOrderConfirmationMessage, this.Title, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return;
			}
			this.m_favoriteManager.ResetFavoritesOrder();
			this.ResetOrderButton.Visibility = Visibility.Hidden;
			this.m_favoriteOrderChanged = false;
			UpdatePage(m_favoriteManager.Favorites, 0);
		}

		private void PageControlPanel_DragEnter(object sender, DragEventArgs e)
		{
			CheckDragDataForPageControl(e);
			// The timer is not restarted while it runs, so the 0.8 seconds count from the first
			// hover.
			if (e.Effects == DragDropEffects.Scroll && (!this.m_pageChangeTimer.IsEnabled))
			{
				this.m_pageChangeTimer.Start();
			}
			e.Handled = true;
		}

		private void PageControlPanel_DragOver(object sender, DragEventArgs e)
		{
			CheckDragDataForPageControl(e);
			if (e.Effects == DragDropEffects.Scroll && (!this.m_pageChangeTimer.IsEnabled))
			{
				this.m_pageChangeTimer.Start();
			}
			e.Handled = true;
		}

		/// <summary>
		/// Previous, next and unchecked page radios accept the drag as Scroll and become the
		/// target; the page already shown is refused. A radio whose IsChecked is null counts as
		/// checked.
		/// </summary>
		private void CheckDragDataForPageControl(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			// Favoritesであるかどうか
			if (e.Data.GetDataPresent(typeof(FavoriteData)))
			{
				// RaidokButtonだったらそれが現在選択されているかどうか
				if (e.Source is RadioButton && ((RadioButton)e.Source).IsChecked != false)
				{
				}
				else
				{
					this.m_dragOverPageControlButton = e.Source as ButtonBase;
					e.Effects = DragDropEffects.Scroll;
				}
			}
		}

		private void PageControlPanel_Drop(object sender, DragEventArgs e)
		{
			// Dropping on page controls only ends the hover; it never reorders.
			PageControlPanel_DragLeave(sender, e);
		}

		private void PageControlPanel_DragLeave(object sender, DragEventArgs e)
		{
			this.m_dragOverPageControlButton = null;
			if (this.m_pageChangeTimer.IsEnabled)
			{
				this.m_pageChangeTimer.Stop();
			}
			e.Handled = true;
		}

		/// <summary>
		/// During a page-control hover the cursor shows the scroll direction: previous points west,
		/// next east, and a page radio points west only if it lies before the current page.
		/// </summary>
		private void FavoriteButtonLayoutGrid_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			if (e.Effects == DragDropEffects.Scroll && this.m_dragOverPageControlButton != null)
			{
				Cursor newCursor = Cursors.Arrow;
				if (this.m_dragOverPageControlButton == this.PreviousPageButton)
				{
					newCursor = Cursors.ScrollW;
				}
				else if (this.m_dragOverPageControlButton == this.NextPageButton)
				{
					newCursor = Cursors.ScrollE;
				}
				else
				{
					int currentIndex = this.GetCurrentPageIndex();
					int newIndex = (int)this.m_dragOverPageControlButton.Content - 1;
					if (newIndex < currentIndex)
					{
						newCursor = Cursors.ScrollW;
					}
					else
					{
						newCursor = Cursors.ScrollE;
					}
				}
				Mouse.SetCursor(newCursor);
				e.UseDefaultCursors = false;
			}
			else
			{
				e.UseDefaultCursors = true;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Switches one page per tick. The timer stops itself, and the next DragOver restarts it,
		/// so hovering on previous or next keeps flipping every 0.8 seconds. A page radio becomes
		/// the checked page and is then refused, which ends the repeat.
		/// </summary>
		private void PageChangeTimer_Tick(object sender, EventArgs e)
		{
			if (this.m_dragOverPageControlButton != null)
			{
				this.m_pageChangeTimer.Stop();
				if (this.m_dragOverPageControlButton == this.PreviousPageButton)
				{
					int currentIndex = this.GetCurrentPageIndex();
					UpdatePage(this.m_currentFavoriteList, currentIndex - 1);
				}
				else if (this.m_dragOverPageControlButton == this.NextPageButton)
				{
					int currentIndex = this.GetCurrentPageIndex();
					UpdatePage(this.m_currentFavoriteList, currentIndex + 1);
				}
				else
				{
					int newIndex = (int)m_dragOverPageControlButton.Content - 1;
					UpdatePage(this.m_currentFavoriteList, newIndex);
				}
			}
		}

		private void ShowFavoriteDetailWindowButton_Click(object sender, RoutedEventArgs e)
		{
			ShowFavoriteDetailWindow((Control)sender);
			e.Handled = true;
		}

		/// <summary>
		/// The detail window is created once, centered over this window and wired to its events;
		/// later calls only retarget it. The previous and next flags tell it whether neighbors
		/// exist in the current list.
		/// </summary>
		private void ShowFavoriteDetailWindow(Control button)
		{
			FavoriteThumbnailData thumbnailData = button.DataContext as FavoriteThumbnailData;
			FavoriteData favorite = (FavoriteData)(thumbnailData.FavoriteData);
			FavoriteData prevFavorite;
			FavoriteData nextFavorite;
			GetAroundFavorites(favorite, out prevFavorite, out nextFavorite);
			if (this.m_favoriteDetailWindow == null)
			{
				this.m_favoriteDetailWindow = new FavoriteDetailWindow();
				this.m_favoriteDetailWindow.Owner = this;
				this.m_favoriteDetailWindow.Left = this.Left + (this.Width - this.m_favoriteDetailWindow.Width) / 2;
				this.m_favoriteDetailWindow.Top = this.Top + (this.Height - this.m_favoriteDetailWindow.Height) / 2;
				this.m_favoriteDetailWindow.ShowFavorite += new EventHandler<FavoriteTaskEventArgs>(FavoriteDetailWindow_ShowFavorite);
				this.m_favoriteDetailWindow.ChangeName += new EventHandler<ChangeNameEventArgs>(FavoriteDetailWindow_ChangeName);
				this.m_favoriteDetailWindow.DeleteFavorite += new EventHandler<FavoriteTaskEventArgs>(FavoriteDetailWindow_DeleteFavorite);
				this.m_favoriteDetailWindow.ChangeFavorite += new EventHandler<ChangeFavoriteEventArgs>(FavoriteDetailWindow_ChangeFavorite);
				this.m_favoriteDetailWindow.Closed += new EventHandler(FavoriteDetailWindow_Closed);
				this.m_favoriteDetailWindow.EnterLock += new EventHandler(FavoriteDetailWindow_EnterLock);
				this.m_favoriteDetailWindow.ExitLock += new EventHandler(FavoriteDetailWindow_ExitLock);
				this.m_favoriteDetailWindow.SetStringResources(m_detailWindowStringResources);
				this.m_favoriteDetailWindow.SetFavorite(favorite, prevFavorite != null, nextFavorite != null);
				this.m_favoriteDetailWindow.Show();
			}
			else
			{
				this.m_favoriteDetailWindow.SetFavorite(favorite, prevFavorite != null, nextFavorite != null);
			}
		}

		private void FavoriteDetailWindow_EnterLock(object sender, EventArgs e)
		{
			// LockControl stays visible between the detail window's EnterLock and ExitLock, and is
			// also hidden when that window closes.
			this.LockControl.Visibility = Visibility.Visible;
		}

		private void FavoriteDetailWindow_ExitLock(object sender, EventArgs e)
		{
			this.LockControl.Visibility = Visibility.Collapsed;
		}

		private void FavoriteDetailWindow_ShowFavorite(object sender, FavoriteTaskEventArgs e)
		{
			// Same result as clicking a favorite: record the URL, raise its count and close with a
			// true result.
			this.TargetUrl = e.Favorite.Url;
			FavoriteDisplayCountManager.Instance.IncrementCount(e.Favorite.Path);
			this.DialogResult = true;
		}

		private void FavoriteDetailWindow_ChangeName(object sender, ChangeNameEventArgs e)
		{
			// After a rename, another favorite in the same container with the same path, compared
			// case-insensitively, is deleted, so the renamed item takes its place.
			FavoriteData duplicatedFavorite = null;
			foreach (FavoriteDataBase item in e.Favorite.Container.Items)
			{
				if (item != e.Favorite && item is FavoriteData && string.Compare(item.Path, e.Favorite.Path, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					duplicatedFavorite = (FavoriteData)item;
					break;
				}
			}
			if (duplicatedFavorite != null)
			{
				DeleteFavorite(duplicatedFavorite);
			}
			// The display count and cached thumbnail data move to the new path key, so neither is
			// lost by the rename.
			FavoriteDisplayCountManager.Instance.ChangeFavoritePath(e.OldPath, e.Favorite.Path);
			FavoriteThumbnailData thumbnailData;
			if (this.m_pathThumbnailDataDictionary.TryGetValue(e.OldPath, out thumbnailData))
			{
				this.m_pathThumbnailDataDictionary.Remove(e.OldPath);
				this.m_pathThumbnailDataDictionary[e.Favorite.Path] = thumbnailData;
			}
			UpdatePage(this.m_currentFavoriteList, GetCurrentPageIndex());
		}

		private void FavoriteDetailWindow_DeleteFavorite(object sender, FavoriteTaskEventArgs e)
		{
			// Repaints the current page, which UpdatePage clamps if it no longer exists, then
			// closes the detail window; its Closed handler clears m_favoriteDetailWindow.
			DeleteFavorite(e.Favorite);
			UpdatePage(this.m_currentFavoriteList, GetCurrentPageIndex());
			this.m_favoriteDetailWindow.Close();
		}

		private void FavoriteDetailWindow_ChangeFavorite(object sender, ChangeFavoriteEventArgs e)
		{
			FavoriteData prevFavorite;
			FavoriteData nextFavorite;
			GetAroundFavorites(e.Favorite, out prevFavorite, out nextFavorite);
			FavoriteData newFavorite = null;
			// NextPrev true moves forward. At either end of the list no neighbor exists and the
			// window keeps its favorite.
			if (e.NextPrev)
			{
				newFavorite = nextFavorite;

			}
			else
			{
				newFavorite = prevFavorite;
			}
			if (newFavorite == null)
			{
				return;
			}
			GetAroundFavorites(newFavorite, out prevFavorite, out nextFavorite);
			this.m_favoriteDetailWindow.SetFavorite(newFavorite, prevFavorite != null, nextFavorite != null);
		}

		/// <summary>
		/// Finds neighbors in the current list; "as" yields null for a neighbor of another type.
		/// Example: in [folder, fav1, fav2], fav1 has no previous, because the folder is not a
		/// FavoriteData, and fav2 as next.
		/// </summary>
		private void GetAroundFavorites<PT, NT>(FavoriteDataBase favorite, out PT previousFavorite, out NT nextFavorite)
			where PT : FavoriteDataBase
			where NT : FavoriteDataBase
		{
			previousFavorite = default(PT);
			nextFavorite = default(NT);
			if (m_currentFavoriteList == null || favorite == null)
			{
				return;
			}
			int index = this.m_currentFavoriteList.IndexOf(favorite);
			if (index < 0)
			{
				return;
			}
			if (index > 0)
			{
				previousFavorite = this.m_currentFavoriteList[index - 1] as PT;
			}
			if (index < (this.m_currentFavoriteList.Count - 1))
			{
				nextFavorite = this.m_currentFavoriteList[index + 1] as NT;
			}
		}

		/// <summary>
		/// Removes the favorite from the manager, its container and the current list, then drops
		/// its count, web image and both thumbnail caches. In flat view the current list is the
		/// manager's list, so the third removal finds nothing left.
		/// </summary>
		private void DeleteFavorite(FavoriteData favorite)
		{
			this.m_favoriteManager.Favorites.Remove(favorite);
			favorite.Container.Items.Remove(favorite);
			this.m_currentFavoriteList.Remove(favorite);
			FavoriteDisplayCountManager.Instance.Remove(favorite.Path);
			WebImageManager.Instance.RemoveWebImageFileData(favorite.Url);
			this.m_pathThumbnailDataDictionary.Remove(favorite.Path);
			this.m_urlThumbnailDataDictionary.Remove(favorite.Url);
		}

		private void FavoriteDetailWindow_Closed(object sender, EventArgs e)
		{
			this.LockControl.Visibility = Visibility.Collapsed;
			// Clearing the field lets the next detail request create a new window and lets clicks
			// open favorites again.
			this.m_favoriteDetailWindow = null;
		}

		/// <summary>
		/// Only a normal-state window can be moved or resized by mouse. Pressing on SizeGripPanel
		/// starts a resize from the current scaled size; anywhere else starts a move, with the
		/// cursor confined to the work area.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			/// Kiosak対応
			/// リアル表示の時は移動しないように制限
			if (!this.m_isRakuP && this.MaximizePanel.Visibility == Visibility.Visible)
			{
				Point pos = e.GetPosition(this.SizeGripPanel);
				Rect sizeGripArea = new Rect(this.SizeGripPanel.RenderSize);
				if (sizeGripArea.Contains(pos))
				{
					// PointToScreen gives device pixels; TransformFromDevice turns them into the
					// device-independent units of Left, Top and Width.
					this.m_startSizeChangingWindowMousePos = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
					this.m_changingWindowStartSize = new Size(RootGrid.Width * this.m_ratio, RootGrid.Height * this.m_ratio);
					this.m_sizeChangingWindow = true;
					CaptureMouse();
				}
				else
				{
					this.m_movingWindow = true;
					this.m_moveWindowStartMousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
					this.m_moveWindowStartPosition = new Point(this.Left, this.Top);
					Rect workingArea = SystemParameters.WorkArea;
					// The work area is in device-independent units and ClipCursor takes pixels.
					workingArea.Transform(PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice);
					// Int32Rect's four ints line up with the Win32 RECT fields left, top, right
					// and bottom, so Right and Bottom go in the Width and Height slots.
					Int32Rect cursorClipArea = new Int32Rect((int)workingArea.X, (int)workingArea.Y, (int)workingArea.Right, (int)workingArea.Bottom);
					ClipCursor(ref cursorClipArea);
					CaptureMouse();
				}
			}
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.m_movingWindow)
			{
				Point currentPoint = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
				// The window follows the pointer by the distance moved since the press.
				this.Left = this.m_moveWindowStartPosition.X + currentPoint.X - this.m_moveWindowStartMousePosition.X;
				this.Top = this.m_moveWindowStartPosition.Y + currentPoint.Y - this.m_moveWindowStartMousePosition.Y;
			}
			else if (!this.m_isRakuP)
			{
				Point pos = e.GetPosition(this.SizeGripPanel);
				Rect sizeGripArea = new Rect(this.SizeGripPanel.RenderSize);
				if (sizeGripArea.Contains(pos) || this.m_sizeChangingWindow)
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
					if (this.m_sizeChangingWindow)
					{
						Point currentPoint = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
						if (currentPoint != m_startSizeChangingWindowMousePos)
						{
							// New size is the start size plus the pointer movement, clamped to
							// between 1 and the work area, then fitted to RootGrid's aspect and
							// never below m_minRatio. Example: starting at 1248x832 and dragging
							// +100, +20 asks for 1348x852; min(1348/1200, 852/800) = 1.065 gives
							// 1278x852.
							double desiredWindowWidth = this.m_changingWindowStartSize.Width + (currentPoint.X - m_startSizeChangingWindowMousePos.X);
							double desiredWindowHeight = this.m_changingWindowStartSize.Height + (currentPoint.Y - m_startSizeChangingWindowMousePos.Y);
							Rect workingArea = SystemParameters.WorkArea;
							Size workingAreaSize = new Size(desiredWindowWidth >= workingArea.Width ? workingArea.Width : (desiredWindowWidth <= 1 ? 1 : desiredWindowWidth),
								desiredWindowHeight >= workingArea.Height ? workingArea.Height : (desiredWindowHeight <= 1 ? 1 : desiredWindowHeight));
							m_ratio = Math.Min(workingAreaSize.Width / this.RootGrid.Width, workingAreaSize.Height / this.RootGrid.Height);
							m_ratio = Math.Max(this.m_minRatio, m_ratio);
							this.Width = this.RootGrid.Width * this.m_ratio;
							this.Height = this.RootGrid.Height * this.m_ratio;
							this.RootGrid.LayoutTransform = new ScaleTransform(this.m_ratio, this.m_ratio);
						}
					}
				}
				else
				{
					// Outside the grip and while not resizing, the cursor returns to the arrow.
					this.Cursor = System.Windows.Input.Cursors.Arrow;
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// Ends a move or resize, releases the cursor clip and the mouse capture.
			if (!this.m_isRakuP && this.MaximizePanel.Visibility == Visibility.Visible)
			{
				if (this.m_sizeChangingWindow)
				{
					this.m_sizeChangingWindow = false;
					this.Cursor = System.Windows.Input.Cursors.Arrow;
				}
				this.m_movingWindow = false;
				ClipCursor(IntPtr.Zero);
				ReleaseMouseCapture();
			}
			base.OnMouseLeftButtonUp(e);
		}

		protected override void MainWindowGestureBegin(Point gestureLocation, ulong ullArguments)
		{
			// The gesture's starting argument is the baseline for the first zoom step.
			this.m_dwArguments = ullArguments;
			this.m_zooming = false;
		}

		protected override void MainWindowGestureEnd(Point gestureLocation)
		{
			this.m_dwArguments = 0;
			this.m_zooming = false;
		}

		// Win7タッチ対応[AG_TOUCH]
		protected override void MainWindowGestureZoom(Point gestureLocation, ulong ullArguments)
		{
			// The first zoom step over a button holding a favorite opens its detail window. A step
			// over a folder or an empty button does nothing, and hit-testing is tried again on the
			// next step.
			if (!this.m_zooming)
			{
				foreach (Control button in this.m_favoriteButtons)
				{
					Rect boundFromButton = new Rect(0, 0, button.ActualWidth, button.ActualHeight);
					Rect boundFromFavoriteWindow = button.TransformToAncestor(this).TransformBounds(boundFromButton);
					Point gesturePoint = this.PointFromScreen(gestureLocation);
					if (boundFromFavoriteWindow.Contains(gesturePoint))
					{
						FavoriteThumbnailData thumbnailData = button.DataContext as FavoriteThumbnailData;
						if (thumbnailData == null || thumbnailData.FavoriteData == null || !(thumbnailData.FavoriteData is FavoriteData))
						{
							break;
						}
						this.m_zooming = true;
						this.ShowFavoriteDetailWindow(button);
						break;
					}
				}
			}
			if (this.m_favoriteDetailWindow != null)
			{
				// Each step that moves the argument more than 10 from the last applied value grows
				// or shrinks the detail window by 10 in width, keeping its aspect and center,
				// within its min and max size. Example: 400x300 grows to 410x307.5, moving left by
				// 5 and up by 3.75.
				if (this.m_dwArguments + 10 < ullArguments)
				{
					if (this.m_favoriteDetailWindow.Width < this.m_favoriteDetailWindow.MaxWidth && this.m_favoriteDetailWindow.Height < this.m_favoriteDetailWindow.MaxHeight)
					{
						double changeHeight = 10 * this.m_favoriteDetailWindow.Height / this.m_favoriteDetailWindow.Width;
						this.m_favoriteDetailWindow.Left -= 5;
						this.m_favoriteDetailWindow.Top -= changeHeight / 2;
						this.m_favoriteDetailWindow.Width += 10;
						this.m_favoriteDetailWindow.Height += changeHeight;
					}
					this.m_dwArguments = ullArguments;
				}
				else if (this.m_dwArguments > ullArguments + 10)
				{
					if (this.m_favoriteDetailWindow.Width > this.m_favoriteDetailWindow.MinWidth && this.m_favoriteDetailWindow.Height > this.m_favoriteDetailWindow.MinHeight)
					{
						double changeHeight = 10 * this.m_favoriteDetailWindow.Height / this.m_favoriteDetailWindow.Width;
						this.m_favoriteDetailWindow.Left += 5;
						this.m_favoriteDetailWindow.Top += changeHeight / 2;
						this.m_favoriteDetailWindow.Width -= 10;
						this.m_favoriteDetailWindow.Height -= changeHeight;
					}
					this.m_dwArguments = ullArguments;
				}
			}
		}

		/// <summary>
		/// A left flick turns to the next page and a right flick to the previous one, like the page
		/// buttons.
		/// </summary>
		protected override void MainWindowFlick(GestureWindowBase.FLICK_DIRECTION direction)
		{
			switch (direction)
			{
				case GestureWindowBase.FLICK_DIRECTION.LEFT:
					this.NextPageButton_Click(this, new RoutedEventArgs());
					break;
				case GestureWindowBase.FLICK_DIRECTION.RIGHT:
					this.PreviousPageButton_Click(this, new RoutedEventArgs());
					break;
				default:
					break;
			}
		}

		#endregion

		#region NativeMethods の定義

		/// <summary>
		/// The ref overload confines the cursor to a screen rectangle; passing IntPtr.Zero to the
		/// other one lifts the confinement.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool ClipCursor(ref Int32Rect lpRect);

		[DllImport("user32.dll")]
		static extern bool ClipCursor(IntPtr lpRect);

		#endregion

		/// <summary>
		/// Delegate types for the BeginInvoke calls that close the waiting form and refresh
		/// thumbnails.
		/// </summary>
		delegate void BringToTop();

		delegate void WebImageUpdateProc(WebImageRegisteredEventArgs e);
	}

	/// <summary>
	/// FavoritesWindowの文言リソース
	/// </summary>
	public class FavoriteWindowStringResources
	{
		/// <summary>
		/// Texts applied by SetStringResources; the two confirmation messages are read later, when
		/// the reset buttons are clicked.
		/// </summary>
		public string WindowTitle { get; set; }

		public string PreviousPageButtonText { get; set; }

		public string NextPageButtonText { get; set; }

		public string ClassViewButtonText { get; set; }

		public string FlatViewButtonText { get; set; }

		public string RankingViewButtonText { get; set; }

		public string ResetFavoriteOrderButtonText { get; set; }

		public string ResetRankingButtonText { get; set; }

		public string FolderNameEllipsisString { get; set; }

		public string MaximizeLabelText { get; set; }

		public string RestoreLabelText { get; set; }

		public string CloseLabelText { get; set; }

		public string ResetRankingConfirmationMessage { get; set; }

		public string ResetFavoriteOrderConfirmationMessage { get; set; }
	}
}
