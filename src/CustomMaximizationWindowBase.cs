/*
 * Keeps its own maximized or normal state instead of the real window's, so a derived window sizes
 * and places itself in OnMaximized and OnNormalized; only minimizing reaches the real Window.
 * Setting Maximized always runs OnMaximized, while Normal and Minimized take effect only when
 * CanNormalize or CanMinimize allow it. OnStateChanged also reverses a minimize made outside the
 * property when minimizing is off.
 */
using System;
using System.Windows;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// 最大化と元に戻すを Windows に任せず、派生クラスが自分でサイズと位置を決めるウィンドウです。
	/// </summary>
	public class CustomMaximizationWindowBase : GestureWindowBase
	{
		/// <summary>
		/// 最大化されているかどうかを含む、このウィンドウの状態。
		/// </summary>
		private WindowState m_windowState = WindowState.Normal;

		/// <summary>
		/// Both flags start true, so a plain instance accepts every state until a derived class
		/// turns one off.
		/// </summary>
		public CustomMaximizationWindowBase()
		{
			this.CanMinimize = true;
			this.CanNormalize = true;
		}

		/// <summary>
		/// 最小化できるかどうか。
		/// </summary>
		public bool CanMinimize { get; set; }

		/// <summary>
		/// 元のサイズに戻せるかどうか。
		/// </summary>
		public bool CanNormalize { get; set; }

		/// <summary>
		/// ウィンドウの状態。Maximized と Normal はこのクラスが保持し、Minimized だけを実際のウィンドウに渡します。
		/// </summary>
		public new WindowState WindowState
		{
			get
			{
				// A real minimize wins; otherwise the tracked state is reported, because this
				// setter never puts the real window into Maximized.
				return (base.WindowState == WindowState.Minimized) ? WindowState.Minimized : m_windowState;
			}
			set
			{
				switch (value)
				{
					case WindowState.Maximized:
						// Setting Maximized while already maximized still runs OnMaximized again,
						// so a derived class can lay itself out anew.
						m_windowState = value;
						OnMaximized();
						break;
					case WindowState.Normal:
						if (this.CanNormalize)
						{
							m_windowState = value;
							OnNormalized();
						}
						break;
					case WindowState.Minimized:
						if (this.CanMinimize)
						{
							base.WindowState = value;
						}
						break;
				}
			}
		}

		/// <summary>
		/// 最大化された時の処理。派生クラスがサイズと位置を決めます。
		/// </summary>
		protected virtual void OnMaximized()
		{
		}

		/// <summary>
		/// 元のサイズに戻された時の処理。派生クラスがサイズと位置を決めます。
		/// </summary>
		protected virtual void OnNormalized()
		{
		}

		/// <summary>
		/// 最小化できない時は、タスクバーやシステムメニューからの最小化を取り消します。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnStateChanged(EventArgs e)
		{
			// A minimize from the taskbar or system menu bypasses the setter above; this puts the
			// window back to Normal before the event goes on.
			if (!this.CanMinimize && base.WindowState == WindowState.Minimized)
			{
				base.WindowState = WindowState.Normal;
			}
			base.OnStateChanged(e);
		}
	}
}
