using System;
using Microsoft.Win32;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// Microsoft.Win32.SystemEvents をラップしたファサードクラス。
	/// </summary>
	public class SystemEventsWrapper : IDisposable
	{
		#region メンバ変数

		/// <summary>
		/// Lazily created singleton. The check in Instance is not locked, so concurrent first
		/// access could create two instances, each subscribed to SystemEvents.
		/// </summary>
		private static SystemEventsWrapper s_instance;

		#endregion

		#region コンストラクタ

		private SystemEventsWrapper()
		{
			//SystemEvents の設定
			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
		}

		/// <summary>
		/// リソースを解放する。
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// デストラクタ。
		/// </summary>
		~SystemEventsWrapper()
		{
			Dispose(false);
		}

		/// <summary>
		/// リソースを解放する。
		/// </summary>
		/// <param name="disposing">自分でリソースを解放する場合は True。</param>
		protected virtual void Dispose(bool disposing)
		{
			// Unsubscribes in both the disposing and finalizer paths. s_instance is not cleared,
			// so Instance keeps returning the disposed object.
			SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// このクラスのインスタンスを取得する。
		/// </summary>
		public static SystemEventsWrapper Instance
		{
			get
			{
				//インスタンスがなければ生成する。
				if (s_instance == null)
				{
					s_instance = new SystemEventsWrapper();
				}

				return s_instance;
			}
		}

		#endregion

		#region イベント

		/// <summary>
		/// 画面の解像度等が変わった。
		/// </summary>
		public event EventHandler DisplaySettingsChanged;

		#endregion

		#region メソッド

		/// <summary>
		/// 解像度等を変更したイベントを発行する。
		/// </summary>
		/// <param name="e">通知するイベントの引数。</param>
		protected virtual void OnDisplaySettingsChanged(EventArgs e)
		{
			//イベントが存在すれば発行する
			if (DisplaySettingsChanged != null)
			{
				DisplaySettingsChanged(this, e);
			}
		}
		#endregion

		#region イベントハンドラ

		/// <summary>
		/// SystemEvents.DisplaySettingsChanged のイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベント送信者。</param>
		/// <param name="e">イベントの引数。</param>
		void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			//このクラスのイベントを発行する
			OnDisplaySettingsChanged(EventArgs.Empty);
		}

		#endregion
	}
}
