/*
 * Reads a Windows shortcut through the Windows Script Host COM object and exposes its target, icon
 * file and icon index, plus a path used to test whether the target exists. When the shortcut has
 * no target, the existence check falls back to the file part of the icon location, with
 * environment variables expanded. All values are read once in the constructor, while the two
 * existence properties query the file system on each access.
 */
using System;
using IWshRuntimeLibrary;
using System.IO;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// ショートカットファイルの機能を提供するヘルパクラスです。
	/// </summary>
	public class ShortcutFileHelper
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">ショートカットファイルのパス。</param>
		public ShortcutFileHelper(string path)
			: this(path, new WshShellClass())
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="path">ショートカットファイルのパス。</param>
		/// <param name="wshShellClass">WshShellClass。</param>
		public ShortcutFileHelper(string path, WshShellClass wshShellClass)
		{
			this.Path = path;

			// CreateShortcut opens the shortcut at path. The one-argument constructor creates a
			// new WshShellClass for each helper, while this one can reuse a caller's instance.
			var shortcut = (IWshShortcut)wshShellClass.CreateShortcut(path);
			
			this.TargetPath = shortcut.TargetPath;
			this.IconLocation = shortcut.IconLocation;

			//環境依存の文字を展開後でチェックを行う使用する
			if(string.IsNullOrEmpty(shortcut.TargetPath))
			{
				//Targetが空白の場合は、アイコンパスから、カンマ以降を抜いた文字列をチェック対象とする
				this.TargetExistingConfirmationPath = shortcut.IconLocation.Substring(0, shortcut.IconLocation.LastIndexOf(','));
				//環境依存な記述をチェック対象では展開しておく。
				this.TargetExistingConfirmationPath = Environment.ExpandEnvironmentVariables(this.TargetExistingConfirmationPath);
			}
			else
			{
				//ターゲットであればターゲットパスをチェック対象とする
				this.TargetExistingConfirmationPath = shortcut.TargetPath;
			}

			this.LaunchPath = shortcut.FullName;

			//アイコンパスが設定されているかチェック
			if(!string.IsNullOrEmpty(shortcut.IconLocation))
			{
				// IconLocation has the form file,index: "icons.dll,3" gives IconPath icons.dll and
				// IconIndex 3, while ",0" has no file part, so IconPath falls back to TargetPath.
				var lastCommaIndex = shortcut.IconLocation.LastIndexOf(',');
				if(lastCommaIndex == 0)
				{
					this.IconPath = shortcut.TargetPath;
				}
				else
				{
					this.IconPath = shortcut.IconLocation.Substring(0, lastCommaIndex);
					this.IconPath = Environment.ExpandEnvironmentVariables(this.IconPath);
				}

				var iconIndexString = shortcut.IconLocation.Substring(lastCommaIndex + 1);
				IconIndex = int.Parse(iconIndexString);

				//アイコンのインデックスが-1の場合は0とする
				if(IconIndex == -1)
				{
					// An index of -1 is stored as 0; with no icon location, IconIndex keeps its
					// default of 0.
					IconIndex = 0;
				}
			}
			else
			{
				//アイコンパスが設定されていなかったらターゲットパスを設定
				this.IconPath = shortcut.TargetPath;
			}
		}

		/// <summary>
		/// ショートカットファイルのパス。
		/// </summary>
		public string Path { get; private set; }

		/// <summary>
		/// リンク先のフルパスを格納する文字列を取得します。
		/// </summary>
		public string TargetPath { get; private set; }

		/// <summary>
		/// リンク先のアイコンのファイル名、カンマ、インデックスで始まる文字列を取得します。
		/// </summary>
		public string IconLocation { get; private set; }

		/// <summary>
		/// リンク先のアイコンのファイル名を取得します。
		/// </summary>
		public string IconPath { get; private set; }

		/// <summary>
		/// アイコンファイル内のインデックス。
		/// </summary>
		public int IconIndex { get; private set; }

		/// <summary>
		/// ショートカットファイルにセットされている起動アプリケーションのフルパス。
		/// </summary>
		public string LaunchPath { get; private set; }

		/// <summary>
		/// ショートカットファイルのターゲット存在有無を確認するパス。
		/// TargetPathとIconLocationを使用して存在確認用パスを絞り込んだ値となります。
		/// </summary>
		public string TargetExistingConfirmationPath { get; private set; }

		/// <summary>
		/// リンク先が存在しているかチェックを行います。
		/// ファイルを対象としない場合はなにもチェックを行わないので注意してください。
		/// </summary>
		public bool IsTargetExists
		{
			get
			{
				string path = this.TargetExistingConfirmationPath;

				if(!string.IsNullOrEmpty(path))
				{
					// Accepts either a file or a directory, unlike IsTargetFileExists below, which
					// is the check CheckInstalled uses.
					if(File.Exists(path) || Directory.Exists(path))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// リンク先が存在しているかチェックを行います。
		/// 対象がディレクトリの場合は存在無しになります。
		/// </summary>
		public bool IsTargetFileExists
		{
			get
			{
				string path = this.TargetExistingConfirmationPath;

				if ( !string.IsNullOrEmpty( path ) )
				{
					if ( File.Exists( path ) )
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
