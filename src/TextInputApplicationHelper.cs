/*
 * Starts the touch keyboard from the shared ink folder, or the on-screen keyboard osk.exe when
 * that file is missing, and swallows any failure to start.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Com.Pelvitia.PC.JALVOTIACommon
{
	/// <summary>
	/// 文字入力アプリケーション（タッチキーボード）を起動するヘルパクラスです。
	/// </summary>
	public static class TextInputApplicationHelper
	{
		/// <summary>
		/// タッチキーボードを起動します。TabTip.exe がなければスクリーンキーボードを起動します。
		/// </summary>
		public static void LaunchTextInputApplication()
		{
			string tabTipPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
			try
			{
				// The Process object is disposed at once; the started program keeps running.
				using (Process.Start(File.Exists(tabTipPath) ? tabTipPath : "osk.exe"))
				{
				}
			}
			catch
			{
				// 起動できなくても呼び出し元には何も返さない
			}
		}
	}
}
