/*
 * Implements a frameless detail window for one favorite, showing its thumbnail and letting the
 * user open, rename, delete or step to a neighbouring favorite. Those actions are reported to the
 * owner through the ChangeFavorite, ShowFavorite, ChangeName and DeleteFavorite events. The owner
 * answers by calling SetFavorite with the next item. Renaming and deleting change the file on disk
 * here, before the event is raised. While either confirmation panel is open, EnterLock is raised,
 * and ExitLock is raised when the panel is left or the window closes. SetStringResources must be
 * called before any rename or delete, since those paths read their message texts from it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using Com.Pelvitia.PC.JALVOTIACommon;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// FavoriteDetailWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FavoriteDetailWindow : GestureWindowBase
	{
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool ClipCursor(ref Int32Rect lpRect);
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool ClipCursor(IntPtr lpRect);

		/// <summary>
		/// Gesture argument value at which the window size last changed. It is 0 outside a gesture,
		/// and zoom steps are measured against it rather than against the gesture's start.
		/// </summary>
		UInt64 m_dwArguments = 0;

		/// <summary>
		/// Kept after SetStringResources so rename and delete dialogs can read their messages when
		/// they are shown; it is null until that call.
		/// </summary>
		private FavoriteDetailWindowStringResources m_stringResources;
		/// <summary>
		/// The favorite on display, replaced only by SetFavorite. Every button, flick and rename or
		/// delete acts on this object.
		/// </summary>
		private FavoriteData m_favorite;
		/// <summary>
		/// True between a left button press and its release on the window; OnMouseMove only drags
		/// while it is set.
		/// </summary>
		private bool m_movingWindow;
		/// <summary>
		/// Mouse position in screen device-independent units at the press, the origin for the drag
		/// offset.
		/// </summary>
		private System.Windows.Point m_moveWindowStartMousePosition;
		/// <summary>
		/// Window Left and Top at the press; each move adds the mouse offset to these, not to the
		/// current position, so errors do not build up.
		/// </summary>
		private System.Windows.Point m_moveWindowStartPosition;

		public FavoriteDetailWindow()
		{
			this.InitializeComponent();
			// The manager is a process-wide singleton and holds this handler until OnClosing
			// removes it, so thumbnails that finish downloading later can still reach this window.
			WebImageManager.Instance.WebImageRegistered += new EventHandler<WebImageRegisteredEventArgs>(WebImageManager_WebImageRegistered);
		}

		/// <summary>
		/// 終了するときの処理
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Unsubscribing stops the singleton from keeping a reference to a closed window and
			// from calling into it.
			WebImageManager.Instance.WebImageRegistered -= WebImageManager_WebImageRegistered;

			// ロック解除
			this.OnExitLock(EventArgs.Empty);

			// ExitLock above is raised on every close, even when no panel raised EnterLock, so
			// handlers must accept an unmatched exit.
			base.OnClosing(e);
		}

		/// <summary>
		/// 文言変更
		/// </summary>
		/// <param name="stringResources"></param>
		public void SetStringResources(FavoriteDetailWindowStringResources stringResources)
		{
			// Only the button and label texts are copied into controls here; the dialog messages
			// are read from the stored object when they are needed.
			this.m_stringResources = stringResources;
			this.Title = this.m_stringResources.WindowTitle;

			this.ShowFavoriteButton.Content = this.m_stringResources.ShowFavoriteButtonText;

			this.ChangeNameButton.Content = this.m_stringResources.ChangeNameButtonText;
			this.AcceptNameChangeButton.Content = this.m_stringResources.AcceptChangeNameButtonText;
			this.CancelNameChangeButton.Content = this.m_stringResources.CancelChangeNameButtonText;

			this.DeleteButton.Content = this.m_stringResources.DeleteButtonText;
			this.DeleteConfirmationMessageLabel.Text = this.m_stringResources.DeleteConfirmationMessage;
			this.AcceptDeleteButton.Content = this.m_stringResources.AcceptDeleteButtonText;
			this.CancelDeleteButton.Content = this.m_stringResources.CancelDeleteButtonText;

			this.MessageLabel.Text = this.m_stringResources.Message;
		}

		/// <summary>
		/// お気に入り情報の設定
		/// </summary>
		/// <param name="favorite"></param>
		public void SetFavorite(FavoriteData favorite, bool hasPreviousFavorite, bool hasNextFavorite)
		{
			// Passing the same instance again keeps the current thumbnail and button states. Only
			// a different object triggers a reload, even one with the same URL.
			if (object.ReferenceEquals(this.m_favorite, favorite))
			{
				return;
			}

			this.m_favorite = favorite;
			this.PreviousFavoriteButton.IsEnabled = hasPreviousFavorite;
			this.NextFavoriteButton.IsEnabled = hasNextFavorite;

			FavoriteThumbnailData thumbnailData = new FavoriteThumbnailData(favorite);
			WebImageFileData imageData;
			// If the image is already cached, its file is loaded now. Otherwise the loading
			// placeholder is shown until WebImageManager_WebImageRegistered receives the image for
			// this URL.
			if (WebImageManager.Instance.GetWebImageFileData(this.m_favorite.Url, out imageData) == true)
			{
				thumbnailData.Thumbnail = this.GetThumbnail(imageData.Path);
			}
			else
			{
				thumbnailData.Thumbnail = this.Resources["LoadingImage"] as BitmapSource;
			}
			// The XAML binds to this wrapper, so replacing DataContext is what switches the
			// displayed favorite.
			this.DataContext = thumbnailData;
		}

		/// <summary>
		/// 画像取得ハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">画像情報</param>
		private void WebImageManager_WebImageRegistered(object sender, WebImageRegisteredEventArgs e)
		{
			// The work is queued on this window's dispatcher, so DataContext and the thumbnail are
			// only touched on the UI thread, whatever thread raises the event.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new WebImageUpdateProc(delegate(WebImageRegisteredEventArgs arg)
				{
					FavoriteThumbnailData thumbnailData = this.DataContext as FavoriteThumbnailData;
					// Before the first SetFavorite there is nothing displayed to update.
					if (thumbnailData == null)
					{
						return;
					}

					// Images for other favorites are ignored. URLs match without regard to case,
					// so a registration whose URL differs only in letter case still replaces the
					// loading image.
					if (string.Compare(thumbnailData.FavoriteData.Url, arg.ImageData.URL, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						thumbnailData.Thumbnail = this.GetThumbnail(arg.ImageData.Path);
					}
				}),
				e);
		}

		/// <summary>
		/// Matches the anonymous method passed to Dispatcher.BeginInvoke, which needs a concrete
		/// delegate type.
		/// </summary>
		private delegate void WebImageUpdateProc(WebImageRegisteredEventArgs e);

		/// <summary>
		/// サムネイル画像を取得
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>サムネイル画像</returns>
		private BitmapSource GetThumbnail(string path)
		{
			return ThumbnailLoader.GetThumbnail(path, 0, 0, true);
		}

		/// <summary>
		/// 閉じるボタン上にマウスが押し下げられた時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
			// Marking it handled stops the click from bubbling up to the window's own mouse
			// handling.
			e.Handled = true;
		}

		/// <summary>
		/// 左マウスボタンがクリックされた時の処理
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			this.m_movingWindow = true;
			// e.GetPosition is relative to the window, which moves during the drag. Converting it
			// to screen pixels and then to device-independent units gives a fixed reference frame
			// for the drag.
			this.m_moveWindowStartMousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
			this.m_moveWindowStartPosition = new System.Windows.Point(this.Left, this.Top);
			//マウス移動限界値を設定する
			Rect workArea = SystemParameters.WorkArea;
			// The work area is in device-independent units and ClipCursor takes pixels.
			workArea.Transform(PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice);
			// Int32Rect's four ints line up with the native RECT fields left, top, right and
			// bottom, so Right and Bottom go in the Width and Height slots. For example, a 1920 by
			// 1040 pixel work area gives (0, 0, 1920, 1040).
			Int32Rect clipCursorArea = new Int32Rect((int)workArea.X, (int)workArea.Y, (int)workArea.Right, (int)workArea.Bottom);
			// Keeps the pointer, and so the dragged window, inside the work area until the button
			// is released.
			ClipCursor(ref clipCursorArea);
			// Capture keeps move and button-up events coming to this window even if the pointer
			// moves past its edge mid-drag.
			this.CaptureMouse();
			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// マウスが動いた時の処理
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			if (this.m_movingWindow == true)
			{
				System.Windows.Point screenPos = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
				// With a start Left of 100, a press at screen X 500 and a current X of 530, Left
				// becomes 130.
				this.Left = this.m_moveWindowStartPosition.X + screenPos.X - this.m_moveWindowStartMousePosition.X;
				this.Top = this.m_moveWindowStartPosition.Y + screenPos.Y - this.m_moveWindowStartMousePosition.Y;
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// 左マウスボタンがクリック解除された時の処理
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Cleared first so that a move event arriving during release no longer drags.
			this.m_movingWindow = false;

			//マウス移動限界値を解除する
			ClipCursor(new IntPtr(0));
			// A null pointer passed to ClipCursor removes the clip set in OnMouseLeftButtonDown;
			// capture is released to match.
			this.ReleaseMouseCapture();
			base.OnMouseLeftButtonUp(e);
		}

		/// <summary>
		/// お気に入りを表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowFavoriteButton_Click(object sender, RoutedEventArgs e)
		{
			this.OnShowFavorite(new FavoriteTaskEventArgs(this.m_favorite));
		}

		/// <summary>
		/// 名称変更ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChangeNameButton_Click(object sender, RoutedEventArgs e)
		{
			// Enters rename mode by hiding navigation and tasks. TaskPanel being hidden also makes
			// MainWindowFlick ignore flicks until the mode ends.
			this.MessageLabel.Visibility = Visibility.Collapsed;
			this.CloseButton.Visibility = Visibility.Collapsed;
			this.PreviousFavoriteButton.Visibility = Visibility.Hidden;
			this.NextFavoriteButton.Visibility = Visibility.Hidden;
			this.TaskPanel.Visibility = Visibility.Hidden;

			this.NameEditTextBox.Text = this.m_favorite.Name;
			// The whole current name is selected, so typing replaces it.
			this.NameEditTextBox.SelectAll();
			this.NameChangePanel.Visibility = Visibility.Visible;
			this.NameEditTextBox.Focus();

			// ロック
			this.OnEnterLock(EventArgs.Empty);
		}

		/// <summary>
		/// 変更後の文字列が変化した時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NameEditTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty name cannot be accepted, so AcceptNameChangeButton_Click never sees an
			// empty string.
			this.AcceptNameChangeButton.IsEnabled = !string.IsNullOrEmpty(this.NameEditTextBox.Text);
		}

		/// <summary>
		/// 変更確定ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AcceptNameChangeButton_Click(object sender, RoutedEventArgs e)
		{
			// The new path keeps the old folder and extension; only the file name part comes from
			// the text box.
			string oldPath = this.m_favorite.Path;
			string folderPath = System.IO.Path.GetDirectoryName(oldPath);
			string extension = System.IO.Path.GetExtension(oldPath);
			char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
			string newPath = this.NameEditTextBox.Text;
			// The whole entry is rejected on the first character the file system does not allow in
			// a name. The panel and lock stay in place so the user can edit it.
			foreach (char c in invalidChars)
			{
				if (newPath.Contains(c))
				{
					MessageBox.Show(this.m_stringResources.InvalidFileNameMessage,
						this.m_stringResources.WindowTitle,
						MessageBoxButton.OK);
					return;
				}
			}
			// Example: an old path of C:\Fav\a.url and the name "b" give C:\Fav\b.url.
			newPath = System.IO.Path.Combine(folderPath, newPath) + extension;

			// If the paths match without regard to case, as for "A" versus "a" in the same folder,
			// no file operation runs and the panel simply closes.
			if (string.Compare(oldPath, newPath, StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				if (MessageBox.Show(this.m_stringResources.ChangeNameConfirmationMessage,
					this.m_stringResources.WindowTitle,
					MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					// Every failure or refusal inside this block returns with the rename panel
					// open and the lock held, so the user must accept again or cancel.
					try
					{
						// 上書きしてしまう場合は、削除する
						if (File.Exists(newPath))
						{
							if (MessageBox.Show(this.m_stringResources.OverWriteConfirmationMessage,
								this.m_stringResources.WindowTitle,
								MessageBoxButton.YesNo) != MessageBoxResult.Yes)
							{
								return;
							}

							// File.Move throws if the destination exists, so after the user
							// agrees, the existing file is removed first.
							File.Delete(newPath);
						}

						// 変更
						File.Move(oldPath, newPath);

						// パスの変更
						this.m_favorite.Path = newPath;
						// Path is updated before the event is raised, so handlers see the new path
						// on the favorite and the old one in OldPath.
						this.OnChangeName(new ChangeNameEventArgs(this.m_favorite, oldPath));
					}
					catch (PathTooLongException)
					{
						// ファイル名のパスが長すぎる場合、変更できない。
						MessageBox.Show(this.m_stringResources.FavoriteNameTooLongMessage, this.m_stringResources.WindowTitle, MessageBoxButton.OK);
						// PathTooLongException is caught before the general Exception handler, so
						// this case gets its own message.
						return;
					}
					catch (Exception)
					{
						// そのほか何らかの失敗
						MessageBox.Show(this.m_stringResources.RegisterFavoriteErrorMessage, this.m_stringResources.WindowTitle, MessageBoxButton.OK);
						return;
					}
				}
				else
				{
					// なにもせずに戻る。
					return;
				}
			}

			// Reached after a successful rename or when no rename was needed; restores the normal
			// layout and releases the lock taken in ChangeNameButton_Click.
			this.NameChangePanel.Visibility = Visibility.Hidden;
			this.MessageLabel.Visibility = Visibility.Visible;
			this.CloseButton.Visibility = Visibility.Visible;
			this.PreviousFavoriteButton.Visibility = Visibility.Visible;
			this.NextFavoriteButton.Visibility = Visibility.Visible;
			this.TaskPanel.Visibility = Visibility.Visible;

			// ロック解除
			this.OnExitLock(EventArgs.Empty);
		}

		/// <summary>
		/// 変更キャンセルボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CancelNameChangeButton_Click(object sender, RoutedEventArgs e)
		{
			// Leaves the file and favorite untouched; it only restores the layout that
			// ChangeNameButton_Click hid.
			this.NameChangePanel.Visibility = Visibility.Hidden;
			this.MessageLabel.Visibility = Visibility.Visible;
			this.CloseButton.Visibility = Visibility.Visible;
			this.PreviousFavoriteButton.Visibility = Visibility.Visible;
			this.NextFavoriteButton.Visibility = Visibility.Visible;
			this.TaskPanel.Visibility = Visibility.Visible;

			// ロック解除
			this.OnExitLock(EventArgs.Empty);
		}

		/// <summary>
		/// 削除ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Enters delete mode the same way rename mode does: navigation and tasks are hidden,
			// which also blocks flicks.
			this.MessageLabel.Visibility = Visibility.Collapsed;
			this.CloseButton.Visibility = Visibility.Collapsed;
			this.PreviousFavoriteButton.Visibility = Visibility.Hidden;
			this.NextFavoriteButton.Visibility = Visibility.Hidden;
			this.TaskPanel.Visibility = Visibility.Hidden;

			this.DeleteConfirmationMessageLabel.Visibility = Visibility.Visible;
			this.DeletePanel.Visibility = Visibility.Visible;

			// ロック
			this.OnEnterLock(EventArgs.Empty);
		}

		/// <summary>
		/// 削除確定ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AcceptDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The file is deleted here, before the owner is told, so DeleteFavorite handlers
				// receive a favorite whose file is already gone.
				File.Delete(this.m_favorite.Path);
			}
			catch (Exception)
			{
				// A read-only or locked file keeps the delete panel open and the lock held, as a
				// failed rename does, so the user can cancel.
				MessageBox.Show(this.m_stringResources.RegisterFavoriteErrorMessage, this.m_stringResources.WindowTitle, MessageBoxButton.OK);
				return;
			}
			// The panels are not restored here; this method only raises the event and releases the
			// lock.
			this.OnDeleteFavorite(new FavoriteTaskEventArgs(this.m_favorite));

			// ロック解除
			this.OnExitLock(EventArgs.Empty);
		}

		/// <summary>
		/// 削除キャンセルボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CancelDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Undoes DeleteButton_Click's layout change without touching the file.
			this.DeleteConfirmationMessageLabel.Visibility = Visibility.Hidden;
			this.DeletePanel.Visibility = Visibility.Hidden;
			this.MessageLabel.Visibility = Visibility.Visible;
			this.CloseButton.Visibility = Visibility.Visible;
			this.PreviousFavoriteButton.Visibility = Visibility.Visible;
			this.NextFavoriteButton.Visibility = Visibility.Visible;
			this.TaskPanel.Visibility = Visibility.Visible;

			// ロック解除
			this.OnExitLock(EventArgs.Empty);
		}

		/// <summary>
		/// 仮想キーボード起動
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベント情報</param>
		private void LaunchTextInputAppButton_Click(object sender, RoutedEventArgs e)
		{
			// Focus is set back on the name box so keystrokes from the launched input program land
			// in it.
			TextInputApplicationHelper.LaunchTextInputApplication();
			// フォーカス再設定
			this.NameEditTextBox.Focus();
		}

		/// <summary>
		/// Zoomジェスチャ開始時の処理
		/// </summary>
		/// <param name="gestureLocation"></param>
		/// <param name="ullArguments"></param>
		protected override void MainWindowGestureBegin(System.Windows.Point gestureLocation, UInt64 ullArguments)
		{
			// Records the starting value that the first zoom step is measured against.
			m_dwArguments = ullArguments;
		}

		/// <summary>
		/// Zoomジェスチャ終了時の処理
		/// </summary>
		/// <param name="gestureLocation"></param>
		protected override void MainWindowGestureEnd(System.Windows.Point gestureLocation)
		{
			m_dwArguments = 0;
		}

		/// <summary>
		/// Zoomジェスチャ中の処理
		/// </summary>
		/// <param name="gestureLocation"></param>
		/// <param name="ullArguments"></param>
		protected override void MainWindowGestureZoom(System.Windows.Point gestureLocation, UInt64 ullArguments)
		{
			// Hysteresis of 10 units: from a stored value of 100, 115 grows the window, 85 shrinks
			// it, and 105 does nothing. The stored value then moves to the new reading.
			if (m_dwArguments + 10 < ullArguments)
			{
				// Growth stops once either size reaches its maximum. The stored value still
				// advances, so the gesture does not build up pending steps.
				if ((this.Width < this.MaxWidth) && (this.Height < this.MaxHeight))
				{
					// Keeps the aspect ratio: at 400 by 300, height grows by 7.5. Left moves 5
					// (10/2 is integer division) and Top moves 3.75, so the window grows around
					// its centre.
					double upHeight = 10 * this.Height / this.Width;
					this.Left -= (10 / 2);
					this.Top -= (upHeight / 2);
					this.Width += 10;
					this.Height += upHeight;
				}
				m_dwArguments = ullArguments;
			}
			else if (m_dwArguments > ullArguments + 10)
			{
				// Mirrors the growth step, shrinking around the centre while both sizes are above
				// their minimums.
				if ((this.Width > this.MinWidth) && (this.Height > this.MinHeight))
				{
					double downHeight = 10 * this.Height / this.Width;
					this.Left += (10 / 2);
					this.Top += (downHeight / 2);
					this.Width -= 10;
					this.Height -= downHeight;
				}
				m_dwArguments = ullArguments;
			}
		}

		/// <summary>
		/// Flickジェスチャ中の処理
		/// </summary>
		/// <param name="direction"></param>
		protected override void MainWindowFlick(GestureWindowBase.FLICK_DIRECTION direction)
		{
			// Flicks only navigate in the normal layout; during rename or delete TaskPanel is
			// hidden and they are ignored.
			if (this.TaskPanel.Visibility == Visibility.Visible)
			{
				// A right flick moves to the next favorite and any other direction to the previous
				// one.
				this.InternalChangeFavorite(direction == GestureWindowBase.FLICK_DIRECTION.RIGHT);
			}
		}

		/// <summary>
		/// 次のお気に入りボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NextFavoriteButton_Click(object sender, RoutedEventArgs e)
		{
			// The button is only enabled when SetFavorite was told a next favorite exists.
			this.InternalChangeFavorite(true);
		}

		/// <summary>
		/// 前のお気に入りボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PreviousFavoriteButton_Click(object sender, RoutedEventArgs e)
		{
			this.InternalChangeFavorite(false);
		}

		/// <summary>
		/// 内部でお気に入り内容を変更
		/// </summary>
		/// <param name="toNext">次か</param>
		private void InternalChangeFavorite(bool toNext)
		{
			// Only the current favorite and a direction are sent; the owner picks the neighbour
			// and calls SetFavorite with it.
			ChangeFavoriteEventArgs argument = new ChangeFavoriteEventArgs(this.m_favorite, toNext);
			this.OnChangeFavorite(argument);
		}

		/// <summary>
		/// お気に入り切り替えイベント
		/// </summary>
		public event EventHandler<ChangeFavoriteEventArgs> ChangeFavorite;

		/// <summary>
		/// お気に入り切り替えを実行する
		/// </summary>
		/// <param name="e">お気に入り切り替え情報</param>
		protected virtual void OnChangeFavorite(ChangeFavoriteEventArgs e)
		{
			var handler = ChangeFavorite;
			// The delegate is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null call.
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// お気に入り表示イベント
		/// </summary>
		public event EventHandler<FavoriteTaskEventArgs> ShowFavorite;

		/// <summary>
		/// お気に入り表示を実行する
		/// </summary>
		/// <param name="e">お気に入り情報</param>
		protected virtual void OnShowFavorite(FavoriteTaskEventArgs e)
		{
			var handler = ShowFavorite;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// お気に入り名称変更イベント
		/// </summary>
		public event EventHandler<ChangeNameEventArgs> ChangeName;

		/// <summary>
		/// お気に入り名称変更を実行する
		/// </summary>
		/// <param name="e">お気に入り名称変更情報</param>
		protected virtual void OnChangeName(ChangeNameEventArgs e)
		{
			var handler = ChangeName;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// お気に入り削除イベント
		/// </summary>
		public event EventHandler<FavoriteTaskEventArgs> DeleteFavorite;

		/// <summary>
		/// お気に入り削除を実行する
		/// </summary>
		/// <param name="e">お気に入り削除情報</param>
		protected virtual void OnDeleteFavorite(FavoriteTaskEventArgs e)
		{
			var handler = DeleteFavorite;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// 情報更新のロックを開始するイベント
		/// </summary>
		public event EventHandler EnterLock;

		/// <summary>
		/// 情報更新のロックを開始する
		/// </summary>
		/// <param name="e">イベント情報</param>
		protected virtual void OnEnterLock(EventArgs e)
		{
			var handler = EnterLock;
			// Raised when the rename or delete panel opens; the owner is expected to hold off
			// updates until the matching ExitLock.
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// 情報更新のロックを解除するイベント
		/// </summary>
		public event EventHandler ExitLock;

		/// <summary>
		/// 情報更新のロックを解除する
		/// </summary>
		/// <param name="e">イベント情報</param>
		protected virtual void OnExitLock(EventArgs e)
		{
			var handler = ExitLock;
			// Raised on leaving a panel and on every close, so it can come without a preceding
			// EnterLock.
			if (handler != null) handler(this, e);
		}
	}

	/// <summary>
	/// お気に入り情報送受信イベント引数
	/// </summary>
	public class FavoriteTaskEventArgs : System.EventArgs
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="favorite">お気に入り情報</param>
		public FavoriteTaskEventArgs(FavoriteData favorite)
		{
			// Shared base for the window's events; the favorite is fixed at construction.
			this.Favorite = favorite;
		}

		/// <summary>
		/// お気に入り情報取得
		/// </summary>
		public FavoriteData Favorite
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// お気に入り名称変更イベント引数
	/// </summary>
	public class ChangeNameEventArgs : FavoriteTaskEventArgs
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="favorite">お気に入り情報</param>
		/// <param name="oldPath">変更前のパス</param>
		public ChangeNameEventArgs(FavoriteData favorite, string oldPath)
			: base(favorite)
		{
			// Carries the path from before the rename, while Favorite.Path already holds the new
			// one.
			this.OldPath = oldPath;
		}

		/// <summary>
		/// 変更前のパスを取得
		/// </summary>
		public string OldPath
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// お気に入り変更イベント引数
	/// </summary>
	public class ChangeFavoriteEventArgs : FavoriteTaskEventArgs
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="favorite">お気に入り情報</param>
		/// <param name="nextPrev">次ページ true:次ページ　false:前ページ</param>
		public ChangeFavoriteEventArgs(FavoriteData favorite, bool nextPrev)
			: base(favorite)
		{
			// True asks for the next favorite, false for the previous one, as set by
			// InternalChangeFavorite.
			this.NextPrev = nextPrev;
		}

		/// <summary>
		/// 次ページかどうか
		/// </summary>
		public bool NextPrev
		{
			get;
			private set;
		}
	}


	/// <summary>
	/// FavoriteDetailのWindow文言リソース
	/// </summary>
	public class FavoriteDetailWindowStringResources
	{
		/// <summary>
		/// Plain text holder. The title is used for the window caption and for every message box
		/// the window shows.
		/// </summary>
		public string WindowTitle
		{
			get;
			set;
		}

		public string ShowFavoriteButtonText
		{
			get;
			set;
		}

		public string ChangeNameButtonText
		{
			get;
			set;
		}

		public string AcceptChangeNameButtonText
		{
			get;
			set;
		}

		public string CancelChangeNameButtonText
		{
			get;
			set;
		}

		public string ChangeNameConfirmationMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Shown when the typed name has a character that GetInvalidFileNameChars lists.
		/// </summary>
		public string InvalidFileNameMessage
		{
			get;
			set;
		}

		public string DeleteButtonText
		{
			get;
			set;
		}

		public string AcceptDeleteButtonText
		{
			get;
			set;
		}

		public string CancelDeleteButtonText
		{
			get;
			set;
		}

		public string DeleteConfirmationMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Asked only when the rename target file already exists; answering anything but Yes keeps
		/// that file.
		/// </summary>
		public string OverWriteConfirmationMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Shown only for PathTooLongException during the rename.
		/// </summary>
		public string FavoriteNameTooLongMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Shown for any other rename failure and for every failed delete.
		/// </summary>
		public string RegisterFavoriteErrorMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Copied into MessageLabel once by SetStringResources.
		/// </summary>
		public string Message
		{
			get;
			set;
		}
	}
}
