/*
 * Greys out, re-enables or removes items of a window's system menu through user32 calls,
 * addressing each item by its command identifier. The menu handle is fetched lazily from the
 * window handle given to the constructor, then cached and reused by later calls. Reset asks the
 * system to revert the menu and stores the handle that call returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	public class SystemMenu
	{
		#region Win32 API 定義

		public enum SystemMenuCommand
		{
			SC_SIZE = 0xF000,
			SC_MOVE = 0xF010,
			SC_MINIMIZE = 0xF020,
			SC_MAXIMIZE = 0xF030,
			SC_NEXTWINDOW = 0xF040,
			SC_PREVWINDOW = 0xF050,
			SC_CLOSE = 0xF060,
			SC_VSCROLL = 0xF070,
			SC_HSCROLL = 0xF080,
			SC_MOUSEMENU = 0xF090,
			SC_KEYMENU = 0xF100,
			SC_ARRANGE = 0xF110,
			SC_RESTORE = 0xF120,
			SC_TASKLIST = 0xF130,
			SC_SCREENSAVE = 0xF140,
			SC_HOTKEY = 0xF150,
			SC_DEFAULT = 0xF160,
			SC_MONITORPOWER = 0xF170,
			SC_CONTEXTHELP = 0xF180,
			SC_SEPARATOR = 0xF00F,
		}

		/// <summary>
		/// MF_BYCOMMAND and MF_ENABLED are both zero, so they apply whenever neither of their
		/// alternative bits is set.
		/// </summary>
		[Flags]
		private enum MenuFlags : int
		{
			MF_BYCOMMAND = 0x00000000,
			MF_BYPOSITION = 0x00000400,

			MF_ENABLED = 0x00000000,
			MF_GRAYED = 0x00000001,
			MF_DISABLED = 0x00000002,
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert); //メニュー取得

		[DllImport("user32.dll")]
		private static extern bool EnableMenuItem(IntPtr hMenu, SystemMenuCommand uIDEnableItem, MenuFlags uEnable); //項目の有効化

		[DllImport("user32.dll")]
		private static extern bool DeleteMenu(IntPtr hMenu, SystemMenuCommand uPosition, MenuFlags uFlags); //メニュー削除

		#endregion

		#region メンバ変数

		/// <summary>
		/// Cached menu handle. Zero means it has not been fetched yet or the last fetch failed.
		/// </summary>
		IntPtr m_hMenu;

		IntPtr m_hWindow;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="hWindow">ウィンドウのハンドル。</param>
		public SystemMenu(IntPtr hWindow)
		{
			//ウィンドウのハンドルを取得する。
			m_hWindow = hWindow;
		}

		#endregion

		#region メソッド

		/// <summary>
		/// EnableMenuItem メソッド。
		/// </summary>
		/// <param name="item"></param>
		/// <param name="enabled"></param>
		public void EnableMenuItem(SystemMenuCommand item, bool enabled)
		{
			//初めての場合は、メニューを取得
			if (m_hMenu == IntPtr.Zero)
			{
				// If the fetch returns zero, the handle stays zero and the next call tries again.
				m_hMenu = GetSystemMenu(m_hWindow, false);
			}

			//メニューが無事取得できたかどうか
			if (m_hMenu != IntPtr.Zero)
			{
				if (enabled)
				{
					// MF_BYCOMMAND is zero and equals MF_ENABLED, so this enables the item chosen
					// by its command identifier.
					EnableMenuItem(m_hMenu, item, MenuFlags.MF_BYCOMMAND);
				}
				else
				{
					// MF_GRAYED on its own still addresses the item by command, because
					// MF_BYCOMMAND adds no bits.
					EnableMenuItem(m_hMenu, item, MenuFlags.MF_GRAYED);
				}
			}
		}

		/// <summary>
		/// DeleteMenuItem メソッド。
		/// </summary>
		/// <param name="item"></param>
		/// <returns>メニューの削除に成功すれば True。</returns>
		public bool DeleteMenuItem(SystemMenuCommand item)
		{
			//初めての場合は、メニューを取得
			if (m_hMenu == IntPtr.Zero)
			{
				// Same lazy fetch as in EnableMenuItem. If the handle is still zero, the return
				// below short-circuits and DeleteMenu is not called.
				m_hMenu = GetSystemMenu(m_hWindow, false);
			}

			//メニューが無事取得できたかどうか
			return (m_hMenu != IntPtr.Zero && DeleteMenu(m_hMenu, item, MenuFlags.MF_BYCOMMAND));
		}

		/// <summary>
		/// Resetメソッド。
		/// </summary>
		public void Reset()
		{
			//メニューを再取得
			m_hMenu = GetSystemMenu(m_hWindow, true);
		}

		#endregion
	}
}
