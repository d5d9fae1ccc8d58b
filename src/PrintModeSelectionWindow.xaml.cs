/*
 * A window offering three print modes: each option button raises PrintModeSelected with its mode
 * and then closes the window, while the close button closes it without raising anything. The
 * constructor fills the labels from the supplied texts, picks the close-button images by UI
 * culture, and once loaded places the window beside the owner bounds. Dragging anywhere on the
 * window moves it: button-down records start positions, clips the cursor to the work area and
 * captures the mouse, OnMouseMove applies the offset, and button-up undoes the clip and capture.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	public partial class PrintModeSelectionWindow : System.Windows.Window
	{
		public event System.EventHandler<PrintModeSelectedEventArgs> PrintModeSelected;
		/// <summary>
		/// True only between left button down and up; OnMouseMove moves the window only while it is
		/// set.
		/// </summary>
		bool m_movingWindow = false;
		/// <summary>
		/// Cursor screen position at drag start, in device-independent units so it matches Left and
		/// Top.
		/// </summary>
		Point m_moveWindowStartMousePosition;
		Point m_moveWindowStartPosition;

		/// <summary>
		/// ownerBounds is compared with the WPF work area and assigned to Left directly, so it must
		/// be in the same units.
		/// </summary>
		public PrintModeSelectionWindow(PrintModeSelectionWindowStringResources stringResources, System.Drawing.Rectangle ownerBounds)
		{
			this.InitializeComponent();

			this.Title = stringResources.WindowTitle;
			this.TitleLabel.Text = stringResources.WindowTitle;
			this.PrintScreenLabel.Text = stringResources.PrintScreenButtonText;
			this.PrintScreenDescriptionLabel.Text = stringResources.PrintScreenButtonDescriptionText;
			this.PrintPreviewLabel.Text = stringResources.PrintPreviewButtonText;
			this.PrintPreviewDescriptionLabel.Text = stringResources.PrintPreviewButtonDescriptionText;
			this.NormalPrintLabel.Text = stringResources.NormalPrintButtonText;
			this.NormalPrintDescriptionLabel.Text = stringResources.NormalPrintButtonDescriptionText;

			// The brushes are changed in place, so anything using these resource keys shows the
			// chosen images.
			ImageBrush closeButtonBackN = (ImageBrush)this.Resources["CloseButtonBackBrushN"];
			ImageBrush closeButtonBackF = (ImageBrush)this.Resources["CloseButtonBackBrushF"];
			ImageBrush closeButtonBackP = (ImageBrush)this.Resources["CloseButtonBackBrushP"];
			// StartsWith lets regional variants of the culture name match too.
			if (CultureInfo.CurrentUICulture.Name.StartsWith(Properties.Resources.JapaneseCultureName))
			{
				closeButtonBackN.ImageSource = (BitmapImage)this.Resources["CloseButtonImageNJ"];
				closeButtonBackF.ImageSource = (BitmapImage)this.Resources["CloseButtonImageFJ"];
				closeButtonBackP.ImageSource = (BitmapImage)this.Resources["CloseButtonImagePJ"];
			}
			else
			{
				closeButtonBackN.ImageSource = (BitmapImage)this.Resources["CloseButtonImageNE"];
				closeButtonBackF.ImageSource = (BitmapImage)this.Resources["CloseButtonImageFE"];
				closeButtonBackP.ImageSource = (BitmapImage)this.Resources["CloseButtonImagePE"];
			}

			// Placement waits for Loaded because ActualWidth and ActualHeight are only known after
			// layout.
			this.Loaded += (sender, e) =>
			{
				Rect workArea = System.Windows.SystemParameters.WorkArea;
				// Example: work area 0 to 1920 wide, owner X 100 and width 400 gives centre 300 <
				// 960, so the window opens at the owner's right edge (500); otherwise it opens
				// flush left of the owner; vertically it is centred in the work area either way.
				if ((ownerBounds.X + ownerBounds.Width / 2) < (workArea.Left + workArea.Width / 2))
				{
					this.Left = ownerBounds.Right;
					this.Top = workArea.Top + (workArea.Height - this.ActualHeight) / 2;
				}
				else
				{
					this.Left = ownerBounds.X - this.ActualWidth;
					this.Top = workArea.Top + (workArea.Height - this.ActualHeight) / 2;
				}
			};
			// Queued on the dispatcher so activation runs after the constructor returns.
			this.Dispatcher.BeginInvoke(new Action(() => this.Activate()), DispatcherPriority.Normal);
		}

		private void NormalPrintButtn_Click(object sender, RoutedEventArgs e)
		{
			this.OnPrintModeSelected(new PrintModeSelectedEventArgs(PrintMode.Normal));
			this.Close();
		}

		private void PrintPreviewButton_Click(object sender, RoutedEventArgs e)
		{
			this.OnPrintModeSelected(new PrintModeSelectedEventArgs(PrintMode.Preview));
			this.Close();
		}

		private void PrintScreenButton_Click(object sender, RoutedEventArgs e)
		{
			// Moved off-screen by its own size and hidden before the event, so the window is out
			// of view while Screen handlers run.
			this.Left = (-this.ActualWidth);
			this.Top = (-this.ActualHeight);
			this.Visibility = System.Windows.Visibility.Hidden;
			this.OnPrintModeSelected(new PrintModeSelectedEventArgs(PrintMode.Screen));
			this.Close();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			this.m_movingWindow = true;
			// Window-relative point turned into screen pixels, then into device-independent units.
			this.m_moveWindowStartMousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
			this.m_moveWindowStartPosition = new Point(this.Left, this.Top);

			Rect workingArea = System.Windows.SystemParameters.WorkArea;
			// The work area is in device-independent units and ClipCursor takes pixels.
			workingArea.Transform(PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice);
			// Int32Rect stands in for the native RECT, whose four ints are left, top, right,
			// bottom, so Right and Bottom fill the width and height slots.
			Int32Rect clipCursorArea = new Int32Rect((int)workingArea.X, (int)workingArea.Y, (int)workingArea.Right, (int)workingArea.Bottom);
			ClipCursor(ref clipCursorArea);
			// Capture keeps moves and the button-up coming here when the cursor leaves the window,
			// so the clip is always released.
			this.CaptureMouse();
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.m_movingWindow)
			{
				Point mousePosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(this.PointToScreen(e.GetPosition(this)));
				// New position equals start position plus cursor travel, both turned from screen
				// pixels into device-independent units, so the grab point stays under the cursor.
				this.Left = this.m_moveWindowStartPosition.X + mousePosition.X - this.m_moveWindowStartMousePosition.X;
				this.Top = this.m_moveWindowStartPosition.Y + mousePosition.Y - this.m_moveWindowStartMousePosition.Y;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			this.m_movingWindow = false;
			// A null pointer removes the cursor confinement.
			ClipCursor(System.IntPtr.Zero);
			this.ReleaseMouseCapture();
			base.OnMouseLeftButtonUp(e);
		}

		protected virtual void OnPrintModeSelected(PrintModeSelectedEventArgs e)
		{
			// Copied to a local so an unsubscribe between the check and the call cannot leave a
			// null delegate.
			System.EventHandler<PrintModeSelectedEventArgs> handler = PrintModeSelected;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// One overload confines the cursor to a rectangle, the other takes a null pointer to free
		/// it.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool ClipCursor(ref Int32Rect lpRect);

		[DllImport("user32.dll")]
		private static extern bool ClipCursor(System.IntPtr lpRect);
	}

	public class PrintModeSelectedEventArgs : System.EventArgs
	{
		public PrintModeSelectedEventArgs(PrintMode mode)
		{
			this.Mode = mode;
		}

		public PrintMode Mode { get; private set; }
	}

	/// <summary>
	/// Read once in the window constructor; later changes do not reach an open window.
	/// </summary>
	public class PrintModeSelectionWindowStringResources
	{
		public PrintModeSelectionWindowStringResources()
		{
		}

		public string WindowTitle { get; set; }

		public string PrintScreenButtonText { get; set; }

		public string PrintScreenButtonDescriptionText { get; set; }

		public string PrintPreviewButtonText { get; set; }

		public string PrintPreviewButtonDescriptionText { get; set; }

		public string NormalPrintButtonText { get; set; }

		public string NormalPrintButtonDescriptionText { get; set; }
	}
}
