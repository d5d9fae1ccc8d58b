/*
 * A WPF dialog for choosing what a launcher button should run: either one of up to six built-in
 * control commands or an application. On Loaded, a background thread scans the
 * ProgramFolderSubPath folder under both the common and the per-user application data folders for
 * shortcut files. Each shortcut whose target is an existing executable is posted to an observable
 * collection that the list box shows through a CollectionViewSource. Closing the window sets a
 * volatile stop flag and joins the thread. The radio buttons, list box and text boxes all feed
 * UpdateAcceptButtonIsEnabledState, and AcceptButton_Click turns the current state into
 * SelectedCommand before setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using IWsh = IWshRuntimeLibrary;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    /// <summary>
    /// SelectApplicationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectApplicationWindow : Window
    {
        /// <summary>
        /// Created and started by the Loaded handler, and joined by OnClosing; it stays null if the
        /// window closes before Loaded ever ran.
        /// </summary>
        private Thread m_applicationSearchThread;
        /// <summary>
        /// Stop flag shared between the UI thread and the search thread: 0 means keep scanning, 1
        /// means stop. After the thread starts, it is touched only through Thread.VolatileRead and
        /// Thread.VolatileWrite.
        /// </summary>
        private byte m_stopSearchApplication;
        /// <summary>
        /// Items are added only on the UI thread, through Dispatcher.BeginInvoke, because the
        /// collection is bound to the list box.
        /// </summary>
        private ObservableCollection<ApplicationData> m_dataSource;
        private SettingWindowStringResources m_stringResources;

        /// <summary>
        /// currentCommand is the command of the button being edited and may be null;
        /// registerdCommands are the commands already in use, which are locked unless they equal
        /// currentCommand.
        /// </summary>
        public SelectApplicationWindow(
            SettingWindowStringResources stringResources,
            IList<CommandButtonBase> controlCommands,
            IList<CommandButtonBase> registerdCommands,
            CommandButtonBase currentCommand)
        {
            InitializeComponent();
            this.m_stringResources = stringResources;

            this.Title = this.m_stringResources.registDialogText_Text;
            this.MessageLabel.Text = this.m_stringResources.lblDialogText_Text;
            this.SelectFunctionRadioButton.Content = this.m_stringResources.registFunctionRadioButton_Text;
            this.SelectApplicationRadioButton.Content = this.m_stringResources.registApplicationRadioButton_Text;
            this.SelectoAnotherApplicationButton.Content = this.m_stringResources.registOtherSoft_Text;
            this.ApplicationLocationLabel.Content = this.m_stringResources.registSoftPlace_Text;
            this.ApplicaionNameLabel.Content = this.m_stringResources.registSoftName_Text;
            this.AcceptButton.Content = this.m_stringResources.registSoftOkBtn_Text;
            this.CancelButton.Content = this.m_stringResources.registSoftCanBtn_Text;

            // Radio buttons are matched to controlCommands by index. Commands past the sixth are
            // not shown, and slots past the end of the list get a null DataContext and are
            // collapsed.
            var radioButtons = new RadioButton[] { this.FunctionRadioButton1, this.FunctionRadioButton2, this.FunctionRadioButton3, this.FunctionRadioButton4, this.FunctionRadioButton5, this.FunctionRadioButton6 };
            for(int i = 0; i < radioButtons.Length; ++i)
            {
                var command = (controlCommands.Count > i)? controlCommands[i] : null;
                radioButtons[i].DataContext = command;
                radioButtons[i].Visibility = (command != null)? Visibility.Visible : Visibility.Collapsed;
                // A command is selectable when nobody uses it yet, or when it is the edited
                // button's own command. Example: controlCommands [A, B], registered [A, B],
                // current B gives button 1 disabled and button 2 enabled.
                if((command != null) && (!registerdCommands.Contains(command) || command.Equals(currentCommand)))
                {
                    radioButtons[i].IsEnabled = true;
                }
                else
                {
                    radioButtons[i].IsEnabled = false;
                }
            }
            // Preselects the mode. A null or non-control current command falls into application
            // mode.
            if((currentCommand != null) && (currentCommand.IsControlCommand))
            {
                this.SelectFunctionRadioButton.IsChecked = true;
                foreach (var r in radioButtons)
                {
                    if (currentCommand.Equals(r.DataContext))
                    {
                        r.IsChecked = true;
                        break;
                    }
                }
            }
            else
            {
                this.SelectApplicationRadioButton.IsChecked = true;
            }

            this.m_dataSource = new ObservableCollection<ApplicationData>();
            // The list box binds through this view, so each item added to m_dataSource shows up
            // without further code.
            var dataSource = (CollectionViewSource)this.Resources["ApplicationDataSource"];
            dataSource.Source = this.m_dataSource;
            // The search starts on Loaded, not in the constructor, so dispatcher posts reach a
            // window that is already live. The flag is reset before each start.
            this.Loaded +=
                (sender, e) =>
                {
                    this.m_stopSearchApplication = 0;
                    this.m_applicationSearchThread = new Thread(this.ApplicationSearchThreadProc);
                    this.m_applicationSearchThread.Start();
                };
        }

        /// <summary>
        /// 登録対象として選択された情報を返す
        /// </summary>
        public CommandButtonBase SelectedCommand
        { get; private set; }

        /// <summary>
        /// Blocks the UI thread until the search thread exits. The thread checks the flag only
        /// between shortcuts, so Join can wait for one shortcut to resolve and one icon to be
        /// extracted. This cannot deadlock, because the thread posts items with BeginInvoke and
        /// never waits on the UI thread.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.m_applicationSearchThread != null)
            {
                Thread.VolatileWrite(ref this.m_stopSearchApplication, 1);
                this.m_applicationSearchThread.Join();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Runs on the background thread. Shortcuts are gathered from the common folder first, then
        /// the per-user folder, and sorted by file name without its extension. LINQ orderby is a
        /// stable sort, so when both folders hold a shortcut with the same name, the common one is
        /// tried first. The per-user one is added only if the common one was rejected.
        /// </summary>
        void ApplicationSearchThreadProc()
        {
            var shortcutFiles = new List<string>();
            {
                string shortcutDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                shortcutDir = System.IO.Path.Combine(shortcutDir, this.m_stringResources.ProgramFolderSubPath);
                // The pattern is "*" plus the extension, for example "*.lnk", searched
                // recursively. A folder that is missing or unreadable adds no files.
                shortcutFiles.AddRange(SelectApplicationWindow.GetFiles(shortcutDir, "*" + this.m_stringResources.ShortcutFileExtension, System.IO.SearchOption.AllDirectories));
            }

            {
                string shortcutDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                shortcutDir = System.IO.Path.Combine(shortcutDir, this.m_stringResources.ProgramFolderSubPath);
                shortcutFiles.AddRange(SelectApplicationWindow.GetFiles(shortcutDir, "*" + this.m_stringResources.ShortcutFileExtension, System.IO.SearchOption.AllDirectories));
            }

            // Checked after the directory walk, which can be slow, so a close during the walk
            // skips all shortcut parsing.
            if(Thread.VolatileRead(ref this.m_stopSearchApplication) == 1)
            {
                return;
            }

            var appNameDict = new Dictionary<string, string>();
            // One shell object is shared by every shortcut parsed in the loop.
            IWsh.WshShellClass wsh = new IWsh.WshShellClass();

            // Only the default string sort on the display name matters here; the second select
            // just rebuilds the same pair.
            var sortedShortcut =
                from filePath in shortcutFiles
                select new { filePath = filePath, applicationName = System.IO.Path.GetFileNameWithoutExtension(filePath) } into e
                orderby e.applicationName
                select new { applicationName = e.applicationName, filePath = e.filePath };

            foreach (var e in sortedShortcut)
            {
                if (Thread.VolatileRead(ref this.m_stopSearchApplication) == 1)
                {
                    return;
                }
                // Any exception while reading one shortcut is swallowed, so one broken shortcut
                // drops only that entry and the scan goes on.
                try
                {
                    var shortcut = new ShortcutFileHelper(e.filePath, wsh);
                    var targetExtension = System.IO.Path.GetExtension(shortcut.TargetExistingConfirmationPath);
                    // The target's extension must equal ExeFileExtension, ignoring case. A target
                    // with no extension gives an empty string and is rejected.
                    if(targetExtension.Equals(this.m_stringResources.ExeFileExtension, StringComparison.CurrentCultureIgnoreCase) &&
                        shortcut.IsTargetFileExists &&
                        !appNameDict.ContainsKey(e.applicationName))
                    {
                        var appData = new ApplicationData(e.applicationName, e.filePath, shortcut.LaunchPath);
                        // The name is recorded only after every check passes, so a rejected
                        // shortcut does not block a later one with the same name.
                        appNameDict[e.applicationName] = e.filePath;
                        // The icon is extracted here on the worker thread. GetIcon freezes the
                        // bitmap so the UI thread can use it.
                        appData.Icon = this.GetIcon(e.filePath);

                        // Checked again after the icon work, so nothing new is queued once closing
                        // has begun.
                        if (Thread.VolatileRead(ref this.m_stopSearchApplication) == 1)
                        {
                            return;
                        }
                        // Asynchronous on purpose: the worker never waits for the UI thread, which
                        // may itself be blocked in OnClosing's Join.
                        this.Dispatcher.BeginInvoke(
                            new Action<string, ApplicationData>
                            (
                                (string path, ApplicationData data) =>
                                    {
                                        m_dataSource.Add(data);
                                    }
                            ),
                            System.Windows.Threading.DispatcherPriority.Normal,
                            e.filePath, appData);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The method to acquire the icon.
        /// </summary>
        /// <param name="appPath">The application path.</param>
        /// <returns>Icon.</returns>
        private BitmapSource GetIcon(string appPath)
        {
            // For a shortcut, the icon file set in the shortcut is used when it exists. Otherwise
            // path keeps its empty value, File.Exists fails, and the shortcut file itself is
            // passed to ExtractAssociatedIcon.
            if(appPath.EndsWith(this.m_stringResources.ShortcutFileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                string path = string.Empty;
                GetShortcutIconPath(appPath, ref path);
                if(System.IO.File.Exists(path))
                {
                    appPath = path;
                }
            }

            BitmapSource icon = null;
            // Returns null when the file does not exist, and ApplicationData.Icon is then simply
            // null.
            if (System.IO.File.Exists(appPath))
            {
                using (System.Drawing.Icon sysicon = System.Drawing.Icon.ExtractAssociatedIcon(appPath))
                {
                    icon =
                        System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                            sysicon.Handle,
                            new Int32Rect(0, 0, sysicon.Width, sysicon.Height),
                            BitmapSizeOptions.FromEmptyOptions());

                    // A frozen BitmapSource is immutable and can be handed across threads, which
                    // the dispatcher post in the search thread relies on.
                    icon.Freeze();
                }
            }

            return icon;
        }

        /// <summary>
        /// ショートカットに設定されたアイコンを取得
        /// </summary>
        /// <param name="pathLink">ショートカット ファイル パス</param>
        /// <param name="iconPath">設定されたアイコンが含まれたファイルへのパス</param>
        /// <returns>アイコンが含まれたファイル内でのインデックス</returns>
        private static int GetShortcutIconPath(string pathLink, ref string iconPath)
        {
            // If the shortcut cannot be read, the exception is swallowed: iconPath keeps the
            // caller's value and the index stays 0.
            int iconIndex = 0;

            try
            {
                var shortcut = new ShortcutFileHelper(pathLink);
                iconPath = shortcut.IconPath;
                iconIndex = shortcut.IconIndex;
            }
            catch
            {
            }

            return iconIndex;
        }

        /// <summary>
        /// search files.
        /// </summary>
        /// <param name="path">search path.</param>
        /// <param name="searchPattern">search file pattern.</param>
        /// <param name="option">search option.</param>
        /// <returns>search result file paths.</returns>
        public static string[] GetFiles(string path, string searchPattern, System.IO.SearchOption option)
        {
            // Walks directories with an explicit stack instead of recursion. Each directory's
            // files are added before its subdirectories are visited, and subdirectories are popped
            // in reverse of the order GetDirectories returned them. A null or empty path gives an
            // empty array.
            if (string.IsNullOrEmpty(path))
            {
                return new string[] { };
            }

            List<string> files = new List<string>();
            Stack<string> stack = new Stack<string>();
            stack.Push(path);

            while (stack.Count > 0)
            {
                string dir = stack.Pop();
                // Only access-denied and not-found errors are skipped per directory; any other
                // exception goes up to the caller.
                try
                {
                    files.AddRange(System.IO.Directory.GetFiles(dir, searchPattern));
                }
                catch (UnauthorizedAccessException)
                {
                    // アクセス権がない場合は無視する 
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    // ディレクトリが存在しない場合は無視する
                }
                // With TopDirectoryOnly, no subdirectories are pushed, so only the starting
                // directory is read.
                if (option == System.IO.SearchOption.AllDirectories)
                {
                    try
                    {
                        string[] dirSub = System.IO.Directory.GetDirectories(dir);
                        foreach (string dirit in dirSub)
                        {
                            stack.Push(dirit);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                    }
                }
            }

            return files.ToArray();
        }

        /// <summary>
        /// The text box shows the shortcut path, while its Tag holds the resolved launch path that
        /// AcceptButton_Click checks and registers. When the selection is cleared, all three fields
        /// are emptied.
        /// </summary>
        private void ApplicationListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var appData = this.ApplicationListBox.SelectedItem as ApplicationData;
            if (appData != null)
            {
                this.ApplicationLocationTextBox.Text = appData.Path;
                this.ApplicationNameTextBox.Text = appData.Name;
                this.ApplicationLocationTextBox.Tag = appData.LaunchPath;
            }
            else
            {
                this.ApplicationLocationTextBox.Text = string.Empty;
                this.ApplicationNameTextBox.Text = string.Empty;
                this.ApplicationLocationTextBox.Tag = string.Empty;
            }
        }

        private void SelectoAnotherApplicationButton_Click(object sender, RoutedEventArgs e)
        {
            // The warning is skipped when the message resource is null or empty.
            if(!string.IsNullOrEmpty(this.m_stringResources.SelectOtherApplicationWarningMessage))
            {
                MessageBox.Show(
                    this, this.m_stringResources.SelectOtherApplicationWarningMessage,
                    this.m_stringResources.SelectOtherApplicationWarningMessageTitle,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            const string x86Suffix = " (x86)";
            // In a 32-bit process on 64-bit Windows, ProgramFiles ends in " (x86)". Removing the
            // suffix, for example "Program Files (x86)" becoming "Program Files", opens the dialog
            // in the 64-bit folder.
            if (programFilesPath.EndsWith(x86Suffix))
            {
                openFileDialog.InitialDirectory = programFilesPath.Substring(0, programFilesPath.Length - x86Suffix.Length);
            }
            else
            {
                openFileDialog.InitialDirectory = programFilesPath;
            }

            openFileDialog.Filter = this.m_stringResources.OpenFileDialogFilter;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Title = this.m_stringResources.registDialogText_Text;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            if(openFileDialog.ShowDialog() ?? false)
            {
                var filePath = openFileDialog.FileName;

                var extension = System.IO.Path.GetExtension(filePath);
                // This comparison is case-sensitive, so a file whose extension matches the
                // shortcut extension only when case is ignored is stored in Tag without resolving
                // its target.
                if (string.Compare(extension, this.m_stringResources.ShortcutFileExtension, StringComparison.CurrentCulture) == 0)
                {
                    try
                    {
                        var shortcut = new ShortcutFileHelper(filePath);

                        if(!shortcut.IsTargetFileExists)
                        {
                            MessageBox.Show(this, this.m_stringResources.ShortcutTargetNotFoundMessage, this.m_stringResources.registDialogText_Text, MessageBoxButton.OK);
                            return;
                        }

                        // Only Tag gets the resolved launch path. The text box still shows the
                        // shortcut file the user picked.
                        filePath = shortcut.LaunchPath;
                    }
                    catch
                    {
                        MessageBox.Show(this, this.m_stringResources.CannotRegisterShortcutMessage, this.m_stringResources.registDialogText_Text, MessageBoxButton.OK);
                        return;
                    }
                }

                this.ApplicationLocationTextBox.Text = openFileDialog.FileName;
                this.ApplicationNameTextBox.Text = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                this.ApplicationLocationTextBox.Tag = filePath;
            }
        }

        private void SelectFunctionRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateAcceptButtonIsEnabledState();
            e.Handled = true;
        }

        /// <summary>
        /// The chosen command is stored in SelectApplicationRadioButton.Tag, which
        /// UpdateAcceptButtonIsEnabledState and AcceptButton_Click both read. Handled stops the
        /// Checked event from reaching the handlers of parent elements.
        /// </summary>
        private void FunctionRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var button = sender as RadioButton;
            this.SelectApplicationRadioButton.Tag = button.DataContext as CommandButtonBase;
            this.UpdateAcceptButtonIsEnabledState();
            e.Handled = true;
        }

        private void SelectApplicationRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateAcceptButtonIsEnabledState();
            e.Handled = true;
        }

        private void ApplicationDataTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateAcceptButtonIsEnabledState();
            e.Handled = true;
        }

        /// <summary>
        /// ok_Btnの有効化状態を更新
        /// </summary>
        void UpdateAcceptButtonIsEnabledState()
        {
            // Function mode needs a chosen command; application mode needs both a non-empty
            // location and a non-empty name; with neither mode checked, the button is disabled.
            if(this.SelectFunctionRadioButton.IsChecked ??false)
            {
                this.AcceptButton.IsEnabled = this.SelectApplicationRadioButton.Tag != null;
            }
            else if (this.SelectApplicationRadioButton.IsChecked ?? false)
            {
                this.AcceptButton.IsEnabled =
                    !string.IsNullOrEmpty(this.ApplicationLocationTextBox.Text) &&
                    !string.IsNullOrEmpty(this.ApplicationNameTextBox.Text);
            }
            else
            {
                this.AcceptButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Every failed check shows a message and returns without setting DialogResult, so the
        /// dialog stays open. A null or empty Tag fails File.Exists and shows the file-not-found
        /// message.
        /// </summary>
        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            if(this.SelectFunctionRadioButton.IsChecked??false)
            {
                this.SelectedCommand = this.SelectApplicationRadioButton.Tag as CommandButtonBase;
            }
            else if(this.SelectApplicationRadioButton.IsChecked ?? false)
            {
                var path = this.ApplicationLocationTextBox.Tag as string;
                if(!System.IO.File.Exists(path))
                {
                    MessageBox.Show(this, this.m_stringResources.FileNotFoundMessage, this.m_stringResources.registDialogText_Text, MessageBoxButton.OK);
                    return;
                }

                var extension = System.IO.Path.GetExtension(path);
                // The launch path can itself be a shortcut, so its target is checked again right
                // before the command is built.
                if (string.Compare(extension, this.m_stringResources.ShortcutFileExtension, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    try
                    {
                        var shortcut = new ShortcutFileHelper(path);
                        if (!shortcut.IsTargetFileExists)
                        {
                            MessageBox.Show(this, this.m_stringResources.ShortcutTargetNotFoundMessage, this.m_stringResources.registDialogText_Text, MessageBoxButton.OK);
                            return;
                        }
                    }
                    catch
                    {
                        MessageBox.Show(this, this.m_stringResources.CannotRegisterShortcutMessage, this.m_stringResources.registDialogText_Text, MessageBoxButton.OK);
                        return;
                    }
                }

                // The name comes from the text box, so a name the user edited is the one
                // registered.
                this.SelectedCommand = new LaunchApplicationCommandButton(path, string.Empty, this.ApplicationNameTextBox.Text);
            }

            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }

    /// <summary>
    /// One row in the application list. Name, Path and LaunchPath are fixed at construction; only
    /// Icon can change, and it raises PropertyChanged so a bound image refreshes.
    /// </summary>
    internal class ApplicationData : INotifyPropertyChanged
    {
        private System.Windows.Media.Imaging.BitmapSource m_icon;

        public ApplicationData(string name, string path, string launchPath)
        {
            this.Name = name;
            this.Path = path;
            this.LaunchPath = launchPath;
        }

        public string Path
        { get; private set; }

        public string Name
        { get; private set; }

        public string LaunchPath
        { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Icon
        {
            get
            {
                return this.m_icon;
            }
            set
            {
                // This is a reference comparison, so assigning the same bitmap again raises no
                // notification.
                if(this.m_icon != value)
                {
                    this.m_icon = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Icon"));
                }
            }
        }

        #region INotifyPropertyChanged メンバー
        /// <summary>プロパティ変更通知イベント</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // INotifyPropertyChanged メンバー

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Progress event data that also carries a file path, the thumbnail loaded for it, and any
    /// exception raised while loading. All values are set once in the constructor.
    /// </summary>
    public class LoadThumbnailProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
    {
        public LoadThumbnailProgressChangedEventArgs(int progressPercentage, object userState, string path, System.Windows.Media.Imaging.BitmapSource thumbnail, Exception exception)
            : base(progressPercentage, userState)
        {
            this.Path = path;
            this.Thumbnail = thumbnail;
            this.Exception = exception;
        }

        public string Path
        { get; private set; }

        public System.Windows.Media.Imaging.BitmapSource Thumbnail
        { get; private set; }

        public Exception Exception
        { get; private set; }
    }
}
