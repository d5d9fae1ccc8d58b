using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    public class UserSettings
    {
        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static UserSettings()
        {
            // Defaults start empty until SetDefaultCommands is called, so settings created earlier
            // get empty command lists.
            DefaultIEModeCommands = new List<CommandButtonBase>().AsReadOnly();
            DefaultLauncherModeCommands = new List<CommandButtonBase>().AsReadOnly();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserSettings()
        {
            IsChangeForm = true;
            IsStartup = true;
            IsForeground = false;
            OpensFavoriteInNewTab = false;
            IsToolBar = true;
            AdjustIEBounds = false;
            // The meaning of 2 for the edge depends on the code that reads this value.
            ToolBarEdge = 2;
            // Each new settings object copies the static default at construction; changing the
            // default later does not affect existing objects.
            MakeWebThumbnailOnBackground = MakeWebThumbnailOnBackgroundDefault;
            // Each instance gets its own copy of the default list, so editing one settings object
            // never changes the shared defaults.
            IEModeCommands = new List<CommandButtonBase>(DefaultIEModeCommands);
            LauncherModeCommands = new List<CommandButtonBase>(DefaultLauncherModeCommands);
        }

        /// <summary>
        /// 表示領域を変更するかどうか
        /// </summary>
        public bool IsChangeForm { get; set; }

        /// <summary>
        /// Windowsスタートアップ
        /// </summary>
        public bool IsStartup { get; set; }

        /// <summary>
        /// 最前面に表示するかどうか
        /// </summary>
        public bool IsForeground { get; set; }

        /// <summary>
        /// お気に入りを、新規タブで開くかどうか
        /// </summary>
        public bool OpensFavoriteInNewTab { get; set; }

        /// <summary>
        /// ツールバーの表示・非表示
        /// </summary>
        public bool IsToolBar { get; set; }

        /// <summary>
        /// Internet Explorerを表示位置を調整するかどうか
        /// </summary>
        public bool AdjustIEBounds { get; set; }

        /// <summary>
        /// ツールバーの表示位置
        /// </summary>
        public int ToolBarEdge { get; set; }

        /// <summary>
        /// Webサムネイルをバックグラウンドで取得するかのデフォルト値
        /// </summary>
        public static bool MakeWebThumbnailOnBackgroundDefault { get; set; }

        /// <summary>
        /// Webサムネイルをバックグラウンドで取得するかどうか
        /// </summary>
        public bool MakeWebThumbnailOnBackground { get; set; }

        /// <summary>
        /// IEMode時のコマンドボタン
        /// </summary>
        [XmlIgnore()]
        public List<CommandButtonBase> IEModeCommands { get; set; }

        /// <summary>
        /// Launcher時のコマンドボタン
        /// </summary>
        [XmlIgnore()]
        public List<CommandButtonBase> LauncherModeCommands { get; set; }

        /// <summary>
        /// XMLに保存するLauncher時のコマンドボタン。XmlSerializer would add a list's items to the
        /// defaults the constructor put there, but it sets an array whole, so loading replaces them.
        /// </summary>
        [XmlArray("LauncherModeCommands")]
        public CommandButtonBase[] SerializedLauncherModeCommands
        {
            get { return LauncherModeCommands.ToArray(); }
            set { LauncherModeCommands = new List<CommandButtonBase>(value); }
        }

        /// <summary>
        /// デフォルトのコマンドボタンを設定する
        /// </summary>
        /// <param name="ieModeCommands"></param>
        /// <param name="launcherModeCommands"></param>
        public static void SetDefaultCommands(IEnumerable<CommandButtonBase> ieModeCommands, IEnumerable<CommandButtonBase> launcherModeCommands)
        {
            // The inputs are copied, so later changes to the passed sequences do not alter the
            // defaults; null arguments throw.
            DefaultIEModeCommands = new List<CommandButtonBase>(ieModeCommands).AsReadOnly();
            DefaultLauncherModeCommands = new List<CommandButtonBase>(launcherModeCommands).AsReadOnly();
        }

        /// <summary>
        /// デフォルトのIEモード時のコマンドボタン
        /// </summary>
        public static ReadOnlyCollection<CommandButtonBase> DefaultIEModeCommands { get; private set; }

        /// <summary>
        /// デフォルトのランチャーモード時のコマンドボタン
        /// </summary>
        public static ReadOnlyCollection<CommandButtonBase> DefaultLauncherModeCommands { get; private set; }
    }
}
