/*
 * Shows a window with two mode buttons, each launching a configured external program. The title,
 * labels, fonts, program paths and error text all come from a
 * TouchModeSelectionWindowStringResources object. The constructor fills the labels, hides any name
 * label whose text is empty, picks close-button images by UI culture, places the window beside the
 * owner bounds once it has loaded, and queues activation. The window is dragged by hand: left
 * button down records the starting positions, confines the cursor to the work area and captures
 * the mouse; moving offsets the window by the mouse delta; button up releases both. A mode button
 * closes the window only when its launch succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// タッチモードと通常モードの選択ウィンドウクラス。
	/// </summary>
	public partial class TouchModeSelectionWindow : Window
	{
		#region メンバ変数

		private bool m_movingWindow;
		private Point m_moveWindowStartMousePosition;
		private Point m_moveWindowStartPosition;

		/// <summary>
		/// Kept after construction because the click handlers read the paths, arguments, title and
		/// error message from it.
		/// </summary>
		private TouchModeSelectionWindowStringResources m_stringResources;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="stringResources">文字列リソース。</param>
		public TouchModeSelectionWindow(TouchModeSelectionWindowStringResources stringResources, System.Drawing.Rectangle ownerBounds)
		{
			// Must run first, because the label fields and the Resources dictionary used below are
			// created from the XAML.
			InitializeComponent();

			m_stringResources = stringResources;

			//プロパティ設定
			Title = m_stringResources.WindowTitle;

			TitleLabel.Text = m_stringResources.WindowTitle;

			TouchModeNameLabel1.Text = m_stringResources.TouchModeName1;
			// A null or empty name collapses its label, so it takes no layout space and its fonts
			// are left unset. The description labels are never hidden.
			if (!string.IsNullOrEmpty(TouchModeNameLabel1.Text))
			{
				TouchModeNameLabel1.FontFamily = m_stringResources.TouchModeName1Font;
				TouchModeNameLabel1.FontSize = m_stringResources.TouchModeName1FontSize;
				TouchModeNameLabel1.FontWeight = m_stringResources.TouchModeName1FontWeight;
			}
			else
			{
				TouchModeNameLabel1.Visibility = Visibility.Collapsed;
			}

			TouchModeNameLabel2.Text = m_stringResources.TouchModeName2;
			if (!string.IsNullOrEmpty(TouchModeNameLabel2.Text))
			{
				TouchModeNameLabel2.FontFamily = m_stringResources.TouchModeName2Font;
				TouchModeNameLabel2.FontSize = m_stringResources.TouchModeName2FontSize;
				TouchModeNameLabel2.FontWeight = m_stringResources.TouchModeName2FontWeight;
			}
			else
			{
				TouchModeNameLabel2.Visibility = Visibility.Collapsed;
			}

			// The description fonts are always applied, whatever the text.
			TouchModeDescriptionLabel.Text = m_stringResources.TouchModeDescription;
			TouchModeDescriptionLabel.FontFamily = m_stringResources.TouchModeDescriptionFont;
			TouchModeDescriptionLabel.FontSize = m_stringResources.TouchModeDescriptionFontSize;
			TouchModeDescriptionLabel.FontWeight = m_stringResources.TouchModeDescriptionFontWeight;

			StandardModeNameLabel1.Text = m_stringResources.StandardModeName1;
			if (!string.IsNullOrEmpty(StandardModeNameLabel1.Text))
			{
				StandardModeNameLabel1.FontFamily = m_stringResources.StandardModeName1Font;
				StandardModeNameLabel1.FontSize = m_stringResources.StandardModeName1FontSize;
				StandardModeNameLabel1.FontWeight = m_stringResources.StandardModeName1FontWeight;
			}
			else
			{
				StandardModeNameLabel1.Visibility = Visibility.Collapsed;
			}


			StandardModeNameLabel2.Text = m_stringResources.StandardModeName2;
			if (!string.IsNullOrEmpty(StandardModeNameLabel2.Text))
			{
				StandardModeNameLabel2.FontFamily = m_stringResources.StandardModeName2Font;
				StandardModeNameLabel2.FontSize = m_stringResources.StandardModeName2FontSize;
				StandardModeNameLabel2.FontWeight = m_stringResources.StandardModeName2FontWeight;
			}
			else
			{
				StandardModeNameLabel2.Visibility = Visibility.Collapsed;
			}

			StandardModeDescriptionLabel.Text = m_stringResources.StandardModeDescription;
			StandardModeDescriptionLabel.FontFamily = m_stringResources.StandardModeDescriptionFont;
			StandardModeDescriptionLabel.FontSize = m_stringResources.StandardModeDescriptionFontSize;
			StandardModeDescriptionLabel.FontWeight = m_stringResources.StandardModeDescriptionFontWeight;

			//閉じるボタンの画像を設定
			ImageBrush normalImageBrush = (ImageBrush)Resources["CloseButtonBackBrushN"];
			// The brushes are looked up in the window's resources and their ImageSource is
			// replaced in place, so whatever paints with these brushes shows the images chosen
			// below.
			ImageBrush focusImageBrush = (ImageBrush)Resources["CloseButtonBackBrushF"];
			ImageBrush pressedImageBrush = (ImageBrush)Resources["CloseButtonBackBrushP"];

			//カルチャ特定
			if (CultureInfo.CurrentUICulture.Name.StartsWith(Properties.Resources.JapaneseCultureName))
			{
				// Any UI culture name that begins with the configured Japanese culture name gets
				// the J images; every other culture gets the E images.
				normalImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImageNJ"];
				focusImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImageFJ"];
				pressedImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImagePJ"];
			}
			else
			{
				normalImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImageNE"];
				focusImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImageFE"];
				pressedImageBrush.ImageSource = (BitmapImage)Resources["CloseButtonImagePE"];
			}

			//ロード時に画面の範囲内におさまるように位置を補正する
			Loaded += (sender, e) =>
			{
				//ワークエリアを取得
				Rect workArea = SystemParameters.WorkArea;

				//起動中のランチャーの中心を算出し、
				//その左右どちらかの隣に表示。

				if (ownerBounds.X + ownerBounds.Width / 2 < workArea.Left + workArea.Width / 2)
				{
					//左側の場合は
					this.Left = ownerBounds.Right;
					// Runs on Loaded, so ActualWidth and ActualHeight are known. For a work area
					// 1920 wide, an owner at X=100 with width 300 has its centre at 250, left of
					// 960, so the window's left edge goes to 400. With a work-area height of 1040
					// and a window height of 400, Top becomes 320.
					this.Top = workArea.Top + (workArea.Height - this.ActualHeight) / 2.0;
				}
				else
				{
					//右側の場合は
					this.Left = ownerBounds.X - this.ActualWidth;
					// The window's right edge meets the owner's left edge. For example, an owner
					// at X=1500 and a window 500 wide give Left=1000. The vertical centring is the
					// same as on the left side.
					this.Top = workArea.Top + (workArea.Height - this.ActualHeight) / 2.0;
				}
			};

			//表示時にこのウィンドウをアクティブにする。
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				// Runs later on the dispatcher, after the constructor has returned.
				this.Activate();

			}));
		}
		#endregion

		#region イベントハンドラ

		/// <summary>
		/// One native function is declared twice: once with a rectangle to confine the cursor, and
		/// once with a pointer so IntPtr.Zero can be passed to lift the confinement.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool ClipCursor(ref Int32Rect lpRect);     //カーソル移動制約設定API
		[DllImport("user32.dll")]
		private static extern bool ClipCursor(IntPtr lpRect);                  //カーソル移動制約解除API

		/// <summary>
		/// 閉じるボタンのクリックイベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			//このウィンドウを閉じる
			Close();
		}

		/// <summary>
		/// タッチモードボタンのクリックイベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TouchModeButton_Click(object sender, RoutedEventArgs e)
		{
			//起動成功したら終了
			if (LaunchModeSettingApplication(m_stringResources.TouchModeApplicatonPath, m_stringResources.TouchModeApplicatonArguments))
			{
				// On failure LaunchModeSettingApplication has already shown the error message, and
				// the window stays open so the other mode can be chosen.
				Close();
			}
		}

		/// <summary>
		/// 通常モードボタンのクリックイベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StandardModeButton_Click(object sender, RoutedEventArgs e)
		{
			//起動成功したら終了
			if (LaunchModeSettingApplication(m_stringResources.StandardModeApplicatonPath, m_stringResources.StandardModeApplicatonArguments))
			{
				Close();
			}
		}
		#endregion

		#region メソッド

		/// <summary>
		/// モード設定アプリケーションを起動する。
		/// </summary>
		/// <param name="path">モード設定アプリケーションのパス。</param>
		/// <param name="arguments">モード設定アプリケーションに渡すコマンドライン引数。</param>
		/// <returns>起動が成功すれば true。</returns>
		private bool LaunchModeSettingApplication(string path, string arguments)
		{
			//起動が失敗ならメッセージ表示
			bool ret = false;

			// Any exception from here up to Start, such as from an empty or invalid path, lands in
			// the catch, which shows the error and leaves ret false.
			Process process = null;
			try
			{
				process = new Process();
				process.StartInfo.FileName = path;
				process.StartInfo.Arguments = arguments;
				// The launched program starts in its own folder, not in this process's current
				// directory.
				process.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
				process.Start();
				ret = true;
			}
			catch
			{
				MessageBox.Show(this, m_stringResources.ModeSettingErrorMessage, m_stringResources.WindowTitle);
			}
			finally
			{
				if (process != null)
				{
					// Close releases only this Process component's resources. The started program
					// keeps running.
					process.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// マウスの左ボタンが押されたイベント。
		/// wondows タイトルバーを動かしているのではなく、WPF 側でマウスキャプチャして
		/// WPF 側でマウス座標を取得しながら、Windows の移動している。
		/// → 速く動かすとカーソルがタイトルバーから外れてしまうので、カーソルを強制的に縛る。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			m_movingWindow = true;
			// Converts the screen position from device pixels to device-independent units, so it
			// can be compared with Left and Top.
			m_moveWindowStartMousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(PointToScreen(e.GetPosition(this)));
			m_moveWindowStartPosition = new Point(Left, Top);

			//カーソルの移動範囲を作業領域に限定する
			Rect workarea = SystemParameters.WorkArea;
			// ClipCursor takes pixels, so the device-independent work area is turned into them.
			// Int32Rect's four fields are read as the left, top, right and bottom of a RECT, so
			// the right and bottom edges go in the width and height slots.
			workarea.Transform(PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice);
			// For example, a work area of 0,0 to 1280,984 at 150% scaling becomes 0,0,1920,1476 in
			// pixels.
			Int32Rect rect = new Int32Rect((int)workarea.X, (int)workarea.Y, (int)workarea.Right, (int)workarea.Bottom);
			ClipCursor(ref rect);

			// Capture keeps move and button-up events coming to this window even when a fast drag
			// takes the cursor outside it.
			CaptureMouse();
			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// マウスの座標が変更となったイベント。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_movingWindow)
			{
				Point mousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(PointToScreen(e.GetPosition(this)));

				// The offset is applied to the starting position rather than added step by step.
				// For example, with the window starting at (100,100), the mouse starting at
				// (150,110) and the mouse now at (180,140), the window moves to (130,130).
				Left = m_moveWindowStartPosition.X + mousePosition.X - m_moveWindowStartMousePosition.X;
				Top = m_moveWindowStartPosition.Y + mousePosition.Y - m_moveWindowStartMousePosition.Y;
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		///  マウスの左ボタンが解除されたイベント。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// Cleared first, so mouse moves after release no longer reposition the window.
			m_movingWindow = false;

			//カーソルの移動制約を解除
			ClipCursor(IntPtr.Zero);

			// Ends the capture taken on button down, so mouse input goes back to whatever is under
			// the cursor.
			ReleaseMouseCapture();
			base.OnMouseLeftButtonUp(e);
		}
		#endregion
	}

	/// <summary>
	/// A plain settings holder passed to the window's constructor. The constructor copies the label
	/// texts and fonts once, while the title, paths, arguments and error message are read again
	/// each time a button is clicked.
	/// </summary>
	public class TouchModeSelectionWindowStringResources
	{
		#region プロパティ

		/// <summary>
		/// ウィンドウのタイトルを取得／設定する。
		/// </summary>
		public string WindowTitle
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称を取得／設定する。
		/// </summary>
		public string TouchModeName1
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public FontFamily TouchModeName1Font
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public FontWeight TouchModeName1FontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public double TouchModeName1FontSize
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称を取得／設定する。
		/// </summary>
		public string TouchModeName2
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public FontFamily TouchModeName2Font
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public FontWeight TouchModeName2FontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの名称のフォントを取得／設定する。
		/// </summary>
		public double TouchModeName2FontSize
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの説明を取得／設定する。
		/// </summary>
		public string TouchModeDescription
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの説明のフォントを取得／設定する。
		/// </summary>
		public FontFamily TouchModeDescriptionFont
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの説明のフォントを取得／設定する。
		/// </summary>
		public FontWeight TouchModeDescriptionFontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモードの説明のフォントを取得／設定する。
		/// </summary>
		public double TouchModeDescriptionFontSize
		{
			get;
			set;
		}

		/// <summary>
		/// タッチモード設定アプリケーションのパスを取得／設定する。
		/// </summary>
		public string TouchModeApplicatonPath
		{
			// Used as the process file name, and its folder becomes the working directory of the
			// launched program.
			get;
			set;
		}

		/// <summary>
		/// タッチモード設定アプリケーションのコマンドライン引数を取得／設定する。
		/// </summary>
		public string TouchModeApplicatonArguments
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称を取得／設定する。
		/// </summary>
		public string StandardModeName1
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public FontFamily StandardModeName1Font
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public FontWeight StandardModeName1FontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public double StandardModeName1FontSize
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称を取得／設定する。
		/// </summary>
		public string StandardModeName2
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public FontFamily StandardModeName2Font
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public FontWeight StandardModeName2FontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの名称のフォントを取得／設定する。
		/// </summary>
		public double StandardModeName2FontSize
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの説明を取得／設定する。
		/// </summary>
		public string StandardModeDescription
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの説明のフォントを取得／設定する。
		/// </summary>
		public FontFamily StandardModeDescriptionFont
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの説明のフォントを取得／設定する。
		/// </summary>
		public FontWeight StandardModeDescriptionFontWeight
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モードの説明のフォントを取得／設定する。
		/// </summary>
		public double StandardModeDescriptionFontSize
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モード設定アプリケーションのパスを取得／設定する。
		/// </summary>
		public string StandardModeApplicatonPath
		{
			get;
			set;
		}

		/// <summary>
		/// 通常モード設定アプリケーションのコマンドライン引数を取得／設定する。
		/// </summary>
		public string StandardModeApplicatonArguments
		{
			get;
			set;
		}

		/// <summary>
		/// モード設定アプリケーションの起動に失敗した際に表示するメッセージを取得／設定する。
		/// </summary>
		public string ModeSettingErrorMessage
		{
			// Shown in a message box whose caption is WindowTitle, owned by the selection window.
			get;
			set;
		}

		#endregion
	}
}
