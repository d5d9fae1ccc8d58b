/*
 * Shows a window that either saves one bitmap as a JPEG file or prints it on a printer the user
 * picks. The constructor shrinks the layout to fit the screen, lists the local printers, and
 * selects the printer kept in the static s_printer along with its user print ticket. It also
 * proposes a date-based file path that does not exist yet. Choosing a printer, changing its
 * settings or toggling the fill check box all lead to UpdatePrintPreviewControl, which sizes
 * PaperGrid to the paper and insets PrintableAreaGrid to the printable area. PrintImage then sends
 * PaperGrid itself to the printer, so the print matches the preview. OnClosing writes the selected
 * printer back to s_printer for the next instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Printing;
using System.Printing.Interop;
using Microsoft.Win32;
using System.IO;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    /// <summary>
    /// PrintImageWindowクラス
    /// </summary>
    public partial class PrintImageWindow : Window
    {
        //アプリケーション終了後も保持するプリンタの情報
        private static PrintQueue s_printer = null; 

        //表示する画像
        private BitmapSource m_image = null;

        //ファイル名、保存先のパス
        private string m_filePath = null;

        //Windowに表示する文字列
        private PrintImageWindowStringResources m_stringResources = null;

        /// <summary>
        /// Mode bits for DocumentProperties. None asks only for the DEVMODE buffer size.
        /// DM_IN_BUFFER merges a given DEVMODE, DM_IN_PROMPT shows the driver dialog, and
        /// DM_OUT_BUFFER writes the result.
        /// </summary>
        [Flags]
        private enum DMFLAGS  {
            None = 0x00000000,
            DM_OUT_DEFAULT = 0x00000001,
            DM_OUT_BUFFER = 0x00000002,
            DM_IN_PROMPT = 0x00000004,
            DM_IN_BUFFER = 0x00000008
        }

        /// <summary>
        /// Returns nonzero on success; the handle it yields must be released with ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinter")]
        private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter")]
        private static extern int ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Bound to the wide-character entry point, so the device name is marshalled as a UTF-16
        /// string.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW")]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter,
            [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput,
            DMFLAGS fMode);


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="image">印刷する画像</param>
        /// <param name="stringResources">表示する文字列</param>
        public PrintImageWindow(BitmapSource image, PrintImageWindowStringResources stringResources)
        {
            // Must run first, because every named element used below (RootGrid, labels,
            // PrinterComboBox) is created here.
            InitializeComponent();

            Rect workArea = SystemParameters.WorkArea;
            // Space left for RootGrid: work area minus both frame borders, and also minus the
            // caption on the vertical axis and the grid's own margins on each side.
            Size windowSize = new Size( 
                workArea.Width
                    - SystemParameters.FixedFrameVerticalBorderWidth * 2.0
                    - RootGrid.Margin.Left
                    - RootGrid.Margin.Right,
                workArea.Height
                    - SystemParameters.WindowCaptionHeight
                    - SystemParameters.FixedFrameHorizontalBorderHeight * 2.0
                    - RootGrid.Margin.Top
                    - RootGrid.Margin.Bottom
            );
            // The smaller axis ratio wins so that both axes fit. Example: RootGrid 800×600 and
            // room 640×700 gives min(0.8, 1.17) = 0.8. A factor of 1 or more leaves the layout
            // unscaled, so here it only shrinks; if RootGrid has no explicit size, the ratio is
            // NaN and no transform is set.
            double factor = Math.Min(windowSize.Width / RootGrid.Width, windowSize.Height / RootGrid.Height);
            if (factor < 1.0)
            {
                RootGrid.LayoutTransform = new ScaleTransform(factor, factor);
            }

            // Removed again in OnClosed; while attached, the event source holds a reference to
            // this window.
            SystemEventsWrapper.Instance.DisplaySettingsChanged += new EventHandler(SystemEventsWrapper_DisplaySettingsChanged);

            // The same bitmap feeds the on-screen preview, the print layout, and the JPEG encoder
            // later in SaveToFile.
            m_image = image;
            ImagePreviewControl.Source = image;
            PrintImageControl.Source = image;

            m_stringResources = stringResources;
            Title = m_stringResources.WindowTitle;
            SubTitleLabel.Text = m_stringResources.SubTitleLabelText;
            MainDescriptionLabel.Text = m_stringResources.MainDescriptionLabelText;
            SettingGroupBox.Header = m_stringResources.SettingGroupBoxText;
            SaveToFileRadioButton.Content = m_stringResources.SaveToFileRadioButtonText;
            SaveToFileDescriptionLabel.Content = m_stringResources.SaveToFileDescriptionLabelText;
            ChangeFileNameButton.Content = m_stringResources.ChangeFileNameButtonText;
            PrintRadioButton.Content = m_stringResources.PrintRadioButtonText;
            PrintDescriptionLabel.Content = m_stringResources.PrintDescriptionLabelText;
            PrinterSettingButton.Content = m_stringResources.PrinterSettingButtonText;
            FillPrintAreaCheckBox.Content = m_stringResources.FillPrintAreaCheckBoxText;
            ExecuteButton.Content = m_stringResources.ExecuteButtonText;
            CancelButton.Content = m_stringResources.CancelButtonText;

            // Queued rather than called directly, so activation happens after the constructor has
            // returned and the dispatcher reaches it.
            Dispatcher.BeginInvoke( new Action(() =>
            {
                Activate();
            }),
                System.Windows.Threading.DispatcherPriority.Normal,
                null
            );

            //プリンタリストを作成
            CollectionViewSource printerDataSource = (CollectionViewSource)Resources["PrinterDataSource"];
            LocalPrintServer localPrintServer = new LocalPrintServer();
            // The queue collection becomes the source of the PrinterDataSource view; the checks
            // below read the printers through PrinterComboBox.Items.
            printerDataSource.Source = localPrintServer.GetPrintQueues();
            // Only the first window in the process falls back to the default queue. Later windows
            // reuse what OnClosing saved, which is null if nothing was selected then.
            if (s_printer == null)
            {
                s_printer = LocalPrintServer.GetDefaultPrintQueue();
            }

            if (PrinterComboBox.Items.Count > 0)
            {
                PrintRadioButton.IsChecked = true;

                if (s_printer != null)
                {
                    //印刷設定の初期値をシステムのデフォルトプリンタの値に合わせる
                    foreach (PrintQueue item in PrinterComboBox.Items)
                    {
                        // The listed queues are different objects from s_printer, so they are
                        // matched by FullName. Copying UserPrintTicket carries settings changed in
                        // an earlier window over to the new list item.
                        if (string.Compare(item.FullName, s_printer.FullName, StringComparison.CurrentCulture) == 0)
                        {
                            item.UserPrintTicket = s_printer.UserPrintTicket;
                            PrinterComboBox.SelectedItem = item;
                            UpdatePrintPreviewControl();
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no printers, printing cannot be chosen, so saving to a file is preselected.
                PrintRadioButton.IsEnabled = false;
                SaveToFileRadioButton.IsChecked = true;
            }

            //ファイルの保存先、ファイル名の初期値を作成
            string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            folderPath = System.IO.Path.Combine(folderPath, m_stringResources.ImageFolderName);
            // The default name is today's date as eight digits (year, month, day), placed in the
            // ImageFolderName folder under My Pictures.
            string fileName = DateTime.Today.ToString("yyyyMMdd");
            m_filePath = System.IO.Path.Combine(folderPath, fileName + m_stringResources.JpegFileExtension);
            // If the date name is taken by a file or a folder, it tries name + prefix + 2, then 3
            // and so on, until a free one is found. Example: with "D.jpg" and "D_2.jpg" present
            // and the prefix "_", the result is "D_3.jpg". Digits use the invariant culture.
            int sequenceNumber = 2;
            while (File.Exists(m_filePath) || Directory.Exists(m_filePath))
            {
                m_filePath = System.IO.Path.Combine(folderPath, fileName
                    + m_stringResources.FileSequenceNumberPrefix
                    + sequenceNumber.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
                    + m_stringResources.JpegFileExtension);
                sequenceNumber++;
            }
            FilePathTextBox.Text = m_filePath;
        }

        
        /// <summary>
        /// Window.OnClosingイベントをオーバーライド
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            //次回起動時の設定をプライベートフィールドに保存
            s_printer = PrinterComboBox.SelectedItem as PrintQueue;

            // s_printer has already been updated here, even if a later handler cancels the close.
            base.OnClosing(e);
        }


        /// <summary>
        /// Window.OnClosedイベントをオーバーライド
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosed(EventArgs e)
        {
            // Pairs with the subscription made in the constructor.
            SystemEventsWrapper.Instance.DisplaySettingsChanged -= SystemEventsWrapper_DisplaySettingsChanged;

            base.OnClosed(e);
        }


        /// <summary>
        /// ディスプレイの解像度が変更された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void SystemEventsWrapper_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // The work is queued on this window's dispatcher, so RootGrid is changed only on the
            // thread that owns it, whatever thread raises the event.
            this.Dispatcher.BeginInvoke((Action)( () =>
                {
                    //解像度に応じてウィンドウを拡大/縮小する
                    Rect workArea = SystemParameters.WorkArea;
                    Size windowSize = new Size( 
                        workArea.Width
                            - SystemParameters.FixedFrameVerticalBorderWidth * 2.0
                            - RootGrid.Margin.Left
                            - RootGrid.Margin.Right,
                        workArea.Height
                            - SystemParameters.WindowCaptionHeight
                            - SystemParameters.FixedFrameHorizontalBorderHeight * 2.0
                            - RootGrid.Margin.Top
                            - RootGrid.Margin.Bottom
                    );
                    // Same fit calculation as in the constructor, but a factor of 1 or more resets
                    // the scale to 1, so a shrink made at a smaller resolution is undone when the
                    // work area grows.
                    double factor = Math.Min(windowSize.Width / RootGrid.Width, windowSize.Height / RootGrid.Height);
                    if (factor < 1.0)
                    {
                        RootGrid.LayoutTransform = new ScaleTransform(factor, factor);
                    }
                    else
                    {
                        RootGrid.LayoutTransform = new ScaleTransform(1.0, 1.0);
                    }
                }),
                System.Windows.Threading.DispatcherPriority.Input,
                null
            );
        }


        /// <summary>
        /// [プリンタ]に設定されている値が変更された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void PrinterComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //印刷プレビューのプレビューを更新
            UpdatePrintPreviewControl();
        }

        
        /// <summary>
        /// [プリンタの設定]ボタンが押された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void PrinterSettingButton_Click(object sender, RoutedEventArgs e)
        {
            // With no printer selected there is no driver dialog to open.
            PrintQueue printQueue = PrinterComboBox.SelectedItem as PrintQueue;
            if (printQueue == null)
            {
                return;
            }

            IntPtr hPrinter = IntPtr.Zero;

            try
            {
                //プリンタのドキュメントプロパティダイアログを表示する
                if (OpenPrinter(printQueue.FullName, out hPrinter, IntPtr.Zero) != 0)
                {
                    // Converts between WPF print tickets and the driver's DEVMODE bytes for this
                    // printer, using the newest schema version it supports.
                    PrintTicketConverter printTicketConverter = new PrintTicketConverter(printQueue.FullName, PrintTicketConverter.MaxPrintSchemaVersion);
                    // Starts the dialog from the user's current settings when there are any,
                    // otherwise from the printer defaults.
                    PrintTicket printTicket = (printQueue.UserPrintTicket != null) ?
                        printQueue.UserPrintTicket : printQueue.DefaultPrintTicket;
                    byte[] devModeBytes = printTicketConverter.ConvertPrintTicketToDevMode(printTicket, BaseDevModeType.UserDefault);

                    IntPtr pDevModeInput = IntPtr.Zero;
                    IntPtr pDevModeOutput = IntPtr.Zero;
                    try
                    {
                        WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);

                        // The dialog needs the input DEVMODE in unmanaged memory, so the bytes are
                        // copied into a native buffer.
                        pDevModeInput = Marshal.AllocHGlobal(devModeBytes.Length);
                        Marshal.Copy(devModeBytes, 0, pDevModeInput, devModeBytes.Length);

                        // With no buffers and mode None, the call only returns the size of the
                        // DEVMODE it would write, which sizes the output buffer below.
                        int sizeNeeded = DocumentProperties(windowInteropHelper.Handle, hPrinter, printQueue.FullName,
                            IntPtr.Zero, IntPtr.Zero, DMFLAGS.None);

                        pDevModeOutput = Marshal.AllocHGlobal(sizeNeeded);

                        // Merges the input, shows the dialog owned by this window, and writes the
                        // result. Only a return value of 1 (the user confirmed) applies the
                        // change; a cancel or failure leaves the ticket unchanged.
                        if ( DocumentProperties(windowInteropHelper.Handle, hPrinter, printQueue.FullName,
                            pDevModeOutput, pDevModeInput, DMFLAGS.DM_IN_BUFFER | DMFLAGS.DM_IN_PROMPT | DMFLAGS.DM_OUT_BUFFER) == 1)
                        {
                            byte[] devModeBytesOutput = new byte[sizeNeeded];
                            Marshal.Copy(pDevModeOutput, devModeBytesOutput, 0, sizeNeeded);

                            // The edited DEVMODE becomes a job-scope ticket stored on the queue,
                            // so both the preview and PrintImage use it.
                            PrintTicket newPrintTicket = printTicketConverter.ConvertDevModeToPrintTicket(
                                devModeBytesOutput, PrintTicketScope.JobScope);
                            printQueue.UserPrintTicket = newPrintTicket;
                            UpdatePrintPreviewControl();
                        }
                    }
                    finally
                    {
                        // Runs on both success and failure, releasing the converter and whichever
                        // native buffers were allocated.
                        printTicketConverter.Dispose();
                        if (pDevModeInput != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pDevModeInput);
                        }
                        if (pDevModeOutput != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pDevModeOutput);
                        }
                    }
                }
            }
            catch
            {
                //ドキュメントプロパティダイアログの作成に失敗した場合でも何もしない
            }
            finally
            {
                // hPrinter is nonzero only if OpenPrinter succeeded, and then it is closed even
                // when the dialog code threw.
                if (hPrinter != IntPtr.Zero)
                {
                    ClosePrinter(hPrinter);
                }
            }
        }

        
        /// <summary>
        /// [余白を無くして印刷する]チェックボックスがチェックされた時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void FillPrintAreaCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //印刷プレビューのプレビューを更新
            UpdatePrintPreviewControl();
        }


        /// <summary>
        /// [余白を無くして印刷する]チェックボックスのチェックが外された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void FillPrintAreaCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            //印刷プレビューのプレビューを更新
            UpdatePrintPreviewControl();
        }


        /// <summary>
        /// 印刷プレビューの表示を更新する
        /// </summary>
        private void UpdatePrintPreviewControl()
        {
            PrintQueue printQueue = PrinterComboBox.SelectedItem as PrintQueue;
            if (printQueue == null)
            {
                return;
            }

            // Fills in a missing user ticket from the defaults, so later reads and PrintImage
            // share one ticket; if neither exists, the preview is left as it is.
            if (printQueue.UserPrintTicket == null)
            {
                printQueue.UserPrintTicket = printQueue.DefaultPrintTicket;
            }
            if (printQueue.UserPrintTicket == null)
            {
                return;
            }
            
            //用紙の向きを取得
            PageOrientation orientation = PageOrientation.Portrait;
            // An orientation the ticket leaves unspecified counts as portrait.
            if (printQueue.UserPrintTicket.PageOrientation != null)
            {
                orientation = (PageOrientation)printQueue.UserPrintTicket.PageOrientation;
            }

            //用紙の大きさを取得
            Size paperSize = new Size();
            // A missing paper dimension stays 0, which collapses PaperGrid on that axis.
            if (printQueue.UserPrintTicket.PageMediaSize.Width != null)
            {
                paperSize.Width = (double)printQueue.UserPrintTicket.PageMediaSize.Width;
            }
            if (printQueue.UserPrintTicket.PageMediaSize.Height != null)
            {
                paperSize.Height = (double)printQueue.UserPrintTicket.PageMediaSize.Height;
            }
            
            //用紙の向きが横向きの時は幅と高さを入れ替える
            if (orientation == PageOrientation.Landscape || orientation == PageOrientation.ReverseLandscape)
            {
                // PageMediaSize is always given in portrait terms, so landscape swaps the axes.
                // Example: 816×1056 (units of 1/96 inch) becomes 816 high and 1056 wide.
                double t = paperSize.Height;
                paperSize.Height = paperSize.Width;
                paperSize.Width = t;
            }

            //用紙のWidthとHeightを変更
            PaperGrid.Width = paperSize.Width;
            // PrintTicket sizes use 1/96-inch units, the same as WPF units, so PaperGrid matches
            // the paper size one to one.
            PaperGrid.Height = paperSize.Height;

            //用紙の印刷範囲を取得
            PrintCapabilities printCapabilities = printQueue.GetPrintCapabilities(printQueue.UserPrintTicket);
            // Margins are the parts of the paper outside the printable rectangle: left and top are
            // its origin, right and bottom are what remains. Example: width 816, OriginWidth 24,
            // ExtentWidth 768 gives a left margin of 24 and a right margin of 816 − 768 − 24 = 24.
            Thickness newMargin = new Thickness(
                printCapabilities.PageImageableArea.OriginWidth,
                printCapabilities.PageImageableArea.OriginHeight,
                paperSize.Width - printCapabilities.PageImageableArea.ExtentWidth - printCapabilities.PageImageableArea.OriginWidth,
                paperSize.Height - printCapabilities.PageImageableArea.ExtentHeight - printCapabilities.PageImageableArea.OriginHeight
            );
            PrintableAreaGrid.Margin = newMargin;

            //余白を無くして印刷するかどうかを取得
            if (FillPrintAreaCheckBox.IsChecked == true)
            {
                // UniformToFill covers the whole printable area and crops any overflow; Uniform
                // fits the whole image and may leave blank bands.
                PrintImageControl.Stretch = Stretch.UniformToFill;
            }
            else
            {
                PrintImageControl.Stretch = Stretch.Uniform;
            }
        }


        /// <summary>
        /// [変更]ボタンが押された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void ChangeFileNameButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            // The dialog opens on the current proposal. Its own overwrite prompt is off because
            // SaveToFile asks before replacing a file.
            saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(m_filePath);
            saveFileDialog.FileName = m_filePath;
            saveFileDialog.Filter = m_stringResources.SaveFileDialogFilterString;
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = m_stringResources.JpegFileExtension;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.OverwritePrompt = false;
            bool? ret = saveFileDialog.ShowDialog();
            // Only a confirmed dialog changes the path; cancelling keeps the previous one.
            if (ret == true)
            {
                m_filePath = saveFileDialog.FileName;
                FilePathTextBox.Text = m_filePath;
            }
        }

        
        /// <summary>
        /// 処理を実行するボタンが押された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void ExecuteButton_Click(object sender, RoutedEventArgs e)
        {
            //画像を保存またはプリンタに送信をする
            if (SaveToFileRadioButton.IsChecked == true)
            {
                // A failure returns without closing, so the user can change the path or printer
                // and try again. If neither option is checked, the window just closes.
                if (SaveToFile() == false)
                {
                    return;
                }
            }
            else if (PrintRadioButton.IsChecked == true)
            {
                if (PrintImage() == false)
                {
                    return;
                }
            }

            //終了
            Close();
        }


        /// <summary>
        /// 処理をキャンセルするボタンが押された時に発生するイベントのハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //何もせずに終了
            Close();
        }


        /// <summary>
        /// 画像をファイルに保存する
        /// </summary>
        /// <returns>処理が正常に終了したらTrue、失敗したらFalseを返す</returns>
        private bool SaveToFile()
        {
            bool ret = false;

            try
            {
                //上書き確認
                if (File.Exists(m_filePath))
                {
                    MessageBoxResult confirmation = System.Windows.MessageBox.Show(this,
                        m_stringResources.OverwriteExistingFileConfirmationMessage,
                        m_stringResources.WindowTitle,
                        MessageBoxButton.YesNo);
                    // Any answer other than Yes aborts with false, keeping the window open.
                    if (confirmation != MessageBoxResult.Yes)
                    {
                        return ret;
                    }
                }

                //フォルダを作っておく
                string dirPath = System.IO.Path.GetDirectoryName(m_filePath);
                // Covers the default ImageFolderName folder, which may not exist yet.
                if (Directory.Exists(dirPath) == false)
                {
                    Directory.CreateDirectory(dirPath);
                }

                //ファイルに書き込み
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(m_image));
                // Highest JPEG quality setting, to keep compression loss low.
                encoder.QualityLevel = 100;
                // ファイルを開く
                using (FileStream fs = new System.IO.FileStream(m_filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    // FileMode.Create truncates an existing file, which the user has already
                    // agreed to overwrite.
                    encoder.Save(fs);
                }

                // Set only after the stream has been written and closed; any exception on the way
                // lands in the catch and yields false.
                ret = true;
            }
            catch
            {
                //失敗した時はメッセージボックスを表示
                MessageBox.Show(this,
                    m_stringResources.SaveToFileErrorMessage,
                    m_stringResources.WindowTitle,
                    MessageBoxButton.OK);
            }

            return ret;
        }


        /// <summary>
        /// 画像を印刷する
        /// </summary>
        /// <returns>処理が正常に終了したらTrue、失敗したらFalseを返す</returns>
        private bool PrintImage()
        {
            bool ret = false;

            PrintQueue printQueue = PrinterComboBox.SelectedItem as PrintQueue;
            if (printQueue == null)
            {
                return ret;
            }

            // Same ticket fallback as in UpdatePrintPreviewControl, because the writer needs a
            // ticket.
            if (printQueue.UserPrintTicket == null)
            {
                printQueue.UserPrintTicket = printQueue.DefaultPrintTicket;
            }
            if (printQueue.UserPrintTicket == null)
            {
                return ret;
            }

            try
            {
                // The live PaperGrid visual is written as the page, so its size, margins and
                // stretch set in UpdatePrintPreviewControl decide the printed layout.
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(printQueue);
                writer.Write(PaperGrid, printQueue.UserPrintTicket);

                //成功終了
                ret = true;
            }
            catch
            {
                //失敗した時はメッセージボックスを表示
                System.Windows.MessageBox.Show(this,
                    m_stringResources.PrintErrorMessage,
                    m_stringResources.WindowTitle,
                    MessageBoxButton.OK);
            }

            return ret;
        }
    }




    /// <summary>
    /// PrintImageWindowの表示する文字列クラス
    /// </summary>
    public class PrintImageWindowStringResources
    {
        //ウィンドウの表示名
        public string WindowTitle { get; set; }

        //副題の表示文字列
        public string SubTitleLabelText { get; set; }

        //内容の表示文字列
        public string MainDescriptionLabelText { get; set; }
        
        //保存先と印刷のグループボックスのヘッダ文字列
        public string SettingGroupBoxText { get; set; }
        
        //保存先のラジオボタンの文字列
        public string SaveToFileRadioButtonText { get; set; }

        //保存先のテキストの文字列
        public string SaveToFileDescriptionLabelText { get; set; }
        
        //保存先の[変更]ボタンの文字列
        public string ChangeFileNameButtonText { get; set; }
        
        //印刷のラジオボタンの文字列
        public string PrintRadioButtonText { get; set; }
        
        //印刷のテキストの文字列
        public string PrintDescriptionLabelText { get; set; }
        
        //印刷の[プリンタの設定]ボタンの文字列
        public string PrinterSettingButtonText { get; set; }
        
        //印刷の[余白を無くして印刷する]チェックボックスの文字列
        public string FillPrintAreaCheckBoxText { get; set; }
        
        //[印刷]または[保存]ボタンの文字列
        public string ExecuteButtonText { get; set; }

        //[キャンセル]ボタンの文字列
        public string CancelButtonText { get; set; }
        
        //初期値の保存フォルダの名前
        public string ImageFolderName { get; set; }
        
        //初期値のファイル名と同じファイルが存在する時に付加する連番の文字列
        public string FileSequenceNumberPrefix { get; set; }
        
        //既に同じ名前のファイルが存在する時の確認メッセージの文字列
        public string OverwriteExistingFileConfirmationMessage { get; set; }
        
        //保存先ファイルを指定するダイアログで使う拡張子一覧の文字列
        //WPFのFilterで使われる文字列と同じ
        public string SaveFileDialogFilterString { get; set; }
        
        //JPEG画像の拡張子(ピリオド含む)
        public string JpegFileExtension { get; set; }

        //ファイルの保存に失敗した時に表示するメッセージ
        public string SaveToFileErrorMessage { get; set; }

        //印刷に失敗した時に表示するメッセージ
        public string PrintErrorMessage { get; set; }
    }
}
