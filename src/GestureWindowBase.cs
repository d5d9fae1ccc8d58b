/*
 * Hooks the window's message loop once its handle exists and turns Windows touch gesture and flick
 * messages into calls to virtual methods that a derived window overrides. For WM_GESTURE, it fills
 * a GESTUREINFO from the handle in lParam and dispatches begin, zoom and end by gesture ID; other
 * gesture IDs get no call. For a flick, the direction is taken from wParam, and the message is
 * marked handled so Windows takes no action of its own for it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// Windows 7 のタッチ ジェスチャとフリックを、派生クラスのメソッド呼び出しに変換するウィンドウです。
	/// </summary>
	public class GestureWindowBase : Window
	{
		#region Win32 API 定義

		/// <summary>
		/// フリックの方向。Windows の FLICKDIRECTION の値です。
		/// </summary>
		public enum FLICK_DIRECTION
		{
			/// <summary>
			/// Only right and left are named; the three-bit field read from wParam can hold other
			/// values, which reach MainWindowFlick as unnamed enum values.
			/// </summary>
			RIGHT = 0,
			LEFT = 4,
		}

		private const int WM_GESTURE = 0x0119;
		private const int WM_TABLET_FLICK = 0x02CB;
		private const int GID_BEGIN = 1;
		private const int GID_END = 2;
		private const int GID_ZOOM = 3;
		private const int FLICK_WM_HANDLED_MASK = 1;

		/// <summary>
		/// Field order and sizes must match the native structure, because GetGestureInfo fills it
		/// by layout and checks its size against cbSize.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct GESTUREINFO
		{
			public int cbSize;
			public int dwFlags;
			public int dwID;
			public IntPtr hwndTarget;
			public short ptsLocationX;
			public short ptsLocationY;
			public int dwInstanceID;
			public int dwSequenceID;
			public ulong ullArguments;
			public int cbExtraArgs;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);

		#endregion

		/// <summary>
		/// ウィンドウハンドルが作成された時に、メッセージフックを設定します。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSourceInitialized(EventArgs e)
		{
			// The window handle only exists from this point on, which is why the hook is added
			// here and not in the constructor.
			HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// ジェスチャ開始時の処理
		/// </summary>
		/// <param name="gestureLocation">ジェスチャのスクリーン座標。</param>
		/// <param name="ullArguments">ジェスチャの引数。</param>
		protected virtual void MainWindowGestureBegin(Point gestureLocation, ulong ullArguments)
		{
		}

		/// <summary>
		/// Zoomジェスチャ中の処理
		/// </summary>
		/// <param name="gestureLocation">ジェスチャのスクリーン座標。</param>
		/// <param name="ullArguments">指の間の距離。</param>
		protected virtual void MainWindowGestureZoom(Point gestureLocation, ulong ullArguments)
		{
		}

		/// <summary>
		/// ジェスチャ終了時の処理
		/// </summary>
		/// <param name="gestureLocation">ジェスチャのスクリーン座標。</param>
		protected virtual void MainWindowGestureEnd(Point gestureLocation)
		{
		}

		/// <summary>
		/// フリック時の処理
		/// </summary>
		/// <param name="direction">フリックの方向。</param>
		protected virtual void MainWindowFlick(FLICK_DIRECTION direction)
		{
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_GESTURE)
			{
				GESTUREINFO info = new GESTUREINFO();
				// cbSize must be set before the call, since GetGestureInfo uses it to know how
				// large the structure is.
				info.cbSize = Marshal.SizeOf(typeof(GESTUREINFO));
				if (GetGestureInfo(lParam, ref info))
				{
					Point location = new Point(info.ptsLocationX, info.ptsLocationY);
					switch (info.dwID)
					{
						// Begin and end go on to the default handling, which closes the handle.
						case GID_BEGIN:
							MainWindowGestureBegin(location, info.ullArguments);
							break;
						case GID_END:
							MainWindowGestureEnd(location);
							break;
						case GID_ZOOM:
							MainWindowGestureZoom(location, info.ullArguments);
							// A message marked handled never reaches the default handling, so the
							// gesture info handle has to be closed here for zoom.
							CloseGestureInfoHandle(lParam);
							handled = true;
							break;
					}
				}
			}
			else if (msg == WM_TABLET_FLICK)
			{
				// Bits 5 to 7 of the FLICK_DATA in wParam hold the direction.
				MainWindowFlick((FLICK_DIRECTION)((wParam.ToInt64() >> 5) & 0x7));
				// Marking handled stops the message from going further, and the returned mask
				// tells Windows the flick was consumed.
				handled = true;
				return new IntPtr(FLICK_WM_HANDLED_MASK);
			}
			// Every other message returns zero with handled left false, so normal processing
			// continues.
			return IntPtr.Zero;
		}
	}
}
