/*
 * A WPF dialog that saves a URL as an Internet shortcut (.url file) in the user's Favorites folder
 * under a name the user can edit. The caller fills it through SetStringResources, FavoriteName,
 * Url and Image, and SetStringResources must come before Register is clicked because every message
 * box reads m_stringResources. On Register the name is checked, an existing file may be
 * overwritten after confirmation, and the old entry's display count and web image data are
 * removed. The shortcut is then written through the Windows Script Host COM object, and
 * DialogResult is set to true. Dragging anywhere on the window moves it, with the cursor clipped
 * to the work area between mouse down and mouse up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WshShell = global::IWshRuntimeLibrary.WshShellClass;
using IWshURLShortcut = global::IWshRuntimeLibrary.IWshURLShortcut;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Com.Pelvitia.PC.JALVOTIACommon;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl {
    public partial class RegisterFavoriteWindow : Window {
		private BitmapSource m_image;
		private RegisterFavoriteWindowStringResources m_stringResources;
		private BitmapSource m_loadingImage;
		private bool m_movingWindow = false;
		private Point m_moveWindowStartMousePosition;
		private Point m_moveWindowStartPosition;

		public RegisterFavoriteWindow() {
			InitializeComponent();
			m_loadingImage = this.Resources["LoadingImage"] as BitmapSource;
		}

		private delegate void BringToTop();
		protected override void OnInitialized(EventArgs e) {
			// Activate is queued on the dispatcher so that it runs after the current
			// initialization has returned, which brings the new window to the front.
			this.Dispatcher.BeginInvoke(new BringToTop(() => { this.Activate(); }), System.Windows.Threading.DispatcherPriority.Normal, null);
			base.OnInitialized(e);
		}

		public void SetStringResources(RegisterFavoriteWindowStringResources stringResources) {
			m_stringResources = stringResources;
			Title = stringResources.WindowTitle;
			MessageLabel.Text = stringResources.RegisterConfirmationMessage;
			RegisterButton.Content = stringResources.RegisterButtonText;
			CancelButton.Content = stringResources.CancelButtonText;
		}

		public string FavoriteName {
			get {
				return NameTextBox.Text;
			}
			set {
				string favoriteName = value;
				// Null or empty names pass through unchanged; otherwise every invalid file-name
				// character is dropped, so "a/b:c" becomes "abc".
				if (!string.IsNullOrEmpty(favoriteName)) {
					// Remove invalidate character.
					char[] invalidChars = Path.GetInvalidFileNameChars();
					foreach (char invalidChar in invalidChars) {
						favoriteName = favoriteName.Replace(invalidChar.ToString(), string.Empty);
					}
				}
				NameTextBox.Text = favoriteName;
				// select text
				NameTextBox.SelectAll();
				NameTextBox.Focus();
			}
		}

		public string Url {
			get {
				return UrlLabel.Text;
			}
			set {
				UrlLabel.Text = value;
			}
		}

		public BitmapSource Image {
			get {
				return m_image;
			}
			set {
				m_image = value;
				// With a null image the loading image resource is shown, while the getter still
				// returns null.
				if (m_image == null) {
					ImageControl.Source = m_loadingImage;
					return;
				}

				BitmapSource croppedImage = m_image;
				double controlRatio = ImageControl.Height / ImageControl.Width;
				double imageRatio = (double)m_image.PixelHeight / m_image.PixelWidth;
				// Only images taller in proportion than the control are cropped, keeping the top
				// part. For example, a 200x100 control gives 0.5, and a 400x300 image gives 0.75,
				// so the source becomes 400x200 from the top; wider images are shown whole.
				if (controlRatio < imageRatio) {     // 絵が細長いことになるので、画像を切り取る
					Int32Rect sourceRect = new Int32Rect(0, 0, m_image.PixelWidth, (int)(m_image.PixelWidth * controlRatio));
					croppedImage = new CroppedBitmap(m_image, sourceRect);
				}

				ImageControl.Source = croppedImage;
			}
		}
		
		private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			// This keeps Register disabled while the name is empty.
			RegisterButton.IsEnabled = !string.IsNullOrEmpty(NameTextBox.Text);
		}

		private void RegisterButton_Click(object sender, RoutedEventArgs e) {
			char[] invalidChars = Path.GetInvalidFileNameChars();
			string favoriteName = NameTextBox.Text;
			// The text is checked again because the user can type invalid characters after the
			// setter has stripped them.
			foreach (char invalidChar in invalidChars) {
				if (favoriteName.Contains(invalidChar)) {
					MessageBox.Show(m_stringResources.InvalidFileNameMessage, m_stringResources.WindowTitle, MessageBoxButton.OK);
					return;
				}
			}

			string favoritesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
			string favoriteFilePath = Path.Combine(favoritesFolderPath, favoriteName + ".url");

			bool newRegister = true;
			if (File.Exists(favoriteFilePath)) {
				// Declining the overwrite returns and leaves the dialog open.
				if (MessageBox.Show(m_stringResources.OverWriteConfirmationMessage, m_stringResources.WindowTitle, MessageBoxButton.YesNo) != MessageBoxResult.Yes) {
					return;
				} else {
					newRegister = false;
				}
			}

			if (!newRegister) {
				// The existing shortcut's URL is read before it is overwritten, so the cached
				// image for the old URL is dropped.
				var favoriteData = new FavoriteData(favoriteFilePath);
				FavoriteDisplayCountManager.Instance.Remove(favoriteFilePath);
				WebImageManager.Instance.RemoveWebImageFileData(favoriteData.Url);
			}

			{
				WshShell wsh;
				IWshURLShortcut urlShortcut;
				try {
					wsh = new WshShell();
					urlShortcut = (IWshURLShortcut)wsh.CreateShortcut(favoriteFilePath);
					urlShortcut.TargetPath = UrlLabel.Text;
					urlShortcut.Save();
				} catch (PathTooLongException) {
					MessageBox.Show(m_stringResources.FavoriteNameTooLongMessage, m_stringResources.WindowTitle, MessageBoxButton.OK);
					return;
				} catch (Exception) {
					MessageBox.Show(m_stringResources.RegisterFavoriteErrorMessage, m_stringResources.WindowTitle, MessageBoxButton.OK);
					return;
				}
				this.DialogResult = true;
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
		}

		private void LaunchTextInputAppButton_Click(object sender, RoutedEventArgs e) {
			TextInputApplicationHelper.LaunchTextInputApplication();

			// Setup the focus to text box.
			NameTextBox.Focus();
		}

		/// <summary>
		/// One overload confines the cursor to a rectangle; the IntPtr overload, called with
		/// IntPtr.Zero, releases it.
		/// </summary>
		[DllImport("user32.dll")]
	    private static extern bool ClipCursor(ref Int32Rect lpRect);
		[DllImport("user32.dll")]
		private static extern bool ClipCursor(IntPtr lpRect);
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			m_movingWindow = true;
			// The pointer is converted from device pixels to device-independent units, so it can
			// be compared with Left and Top.
			m_moveWindowStartMousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
			m_moveWindowStartPosition = new Point(this.Left, this.Top);

			// Limit cursor moving area.
			Rect workArea = System.Windows.SystemParameters.WorkArea;
			// The work area is in device-independent units and ClipCursor takes pixels.
			workArea.Transform(PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice);
			// Right and Bottom go into the width and height slots, which matches the left, top,
			// right, bottom layout of the Win32 RECT that ClipCursor reads.
			Int32Rect newMousePointerPosition = new Int32Rect(
				(int)workArea.X,
				(int)workArea.Y,
				(int)workArea.Right,
				(int)workArea.Bottom);
			ClipCursor(ref newMousePointerPosition);
			// Capture keeps move and up events arriving even when the pointer leaves the window.
			this.CaptureMouse();
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if (m_movingWindow) {
				Point pointerPosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
				// For example, if Left was 100 and the pointer started at 300, a pointer at 340
				// gives Left 140.
				Left = m_moveWindowStartPosition.X + pointerPosition.X - m_moveWindowStartMousePosition.X;
				Top = m_moveWindowStartPosition.Y + pointerPosition.Y - m_moveWindowStartMousePosition.Y;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
			m_movingWindow = false;

			// Without this the cursor would stay confined to the work area after the drag ends.
			ClipCursor(IntPtr.Zero);
			this.ReleaseMouseCapture();

			base.OnMouseLeftButtonUp(e);
		}
    }

	/// <summary>
	/// No property has a default, so any string the caller leaves unset stays null.
	/// </summary>
	public class RegisterFavoriteWindowStringResources {
		public RegisterFavoriteWindowStringResources() {
		}
		public string WindowTitle {
			get;
			set;
		}

		public string RegisterConfirmationMessage {
			get;
			set;
		}

		public string RegisterButtonText {
			get;
			set;
		}

		public string CancelButtonText {
			get;
			set;
		}
		public string InvalidFileNameMessage {
			get;
			set;
		}

		public string OverWriteConfirmationMessage {
			get;
			set;
		}

		public string FavoriteNameTooLongMessage {
			get;
			set;
		}

		public string RegisterFavoriteErrorMessage {
			get;
			set;
		}
	}
}
