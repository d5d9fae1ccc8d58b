/*
 * Displays a set of folders as a row of radio buttons that share one group. Once any folder
 * exists, an ellipsis button sits at child index 0, and the folder buttons follow it in the order
 * they were added. AddFolder appends a new folder as the checked, selected one. MeasureOverride
 * then fits the row into the available width by collapsing the earliest folders to zero size, and
 * the ellipsis button stands in for one of the collapsed folders. Checking any button routes to
 * FolderRadioButton_Checked, which selects the matching folder button, removes every folder after
 * it and raises SelectedFolderChanged; m_isLayoutChanging keeps check-state changes made during
 * measuring or selection from re-entering that handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
    /// <summary>
    /// フォルダパスの表示をカスタマイズする コントロール。
    /// </summary>
    internal class FavoritePathControl : FrameworkElement
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FavoritePathControl()
        {
            // The collection is created with this control as its parent, so buttons added to it
            // become visual children; VisualChildrenCount and GetVisualChild expose it to WPF.
            m_visualChildren = new VisualCollection(this);
            EllipsisString = "…";
            MaximumFolderNameLength = 10;

            // フォルダが選択されたイベントハンドラを追加
            AddHandler(RadioButton.CheckedEvent, new RoutedEventHandler(FolderRadioButton_Checked));
        }

        /// <summary>
        /// "…"表記に置き換える文字列を指定します。
        /// デフォルトは、"…"です。
        /// </summary>
        public string EllipsisString
        {
            get;
            set;
        }

        /// <summary>
        /// 表示するフォルダ名の最大文字数
        /// </summary>
        public int MaximumFolderNameLength
        {
            get;
            set;
        }

        /// <summary>
        /// 選択中のフォルダ
        /// </summary>
        public FavoriteFolderData SelectedFolder
        {
            get
            {
                // Reads the folder from the selected button's Tag; it stays null until the first
                // AddFolder call.
                return (m_selectedFolderRadioButton != null) ? m_selectedFolderRadioButton.Tag as FavoriteFolderData : null;
            }
        }

        /// <summary>
        /// フォルダを追加する
        /// </summary>
        /// <param name="folder"></param>
        public void AddFolder(FavoriteFolderData folder)
        {
            // The ellipsis button is created only with the first folder, so index 0 is always the
            // ellipsis and folder buttons start at index 1, a layout that MeasureOverride and the
            // Checked handler rely on; its Tag stays empty until MeasureOverride assigns one.
            if (m_visualChildren.Count <= 0)
            {
                // "…"を追加
                RadioButton ellipsisButton = new RadioButton();
                ellipsisButton.Content = EllipsisString;
                ellipsisButton.GroupName = s_folderRadioButtonGroupName;
                // Styles are read only when a button is created, so changing
                // EllipsisPathRadioButtonStyle or FolderPathRadioButtonStyle later does not
                // restyle buttons already added.
                ellipsisButton.Style = EllipsisPathRadioButtonStyle;
                m_visualChildren.Add(ellipsisButton);
            }

            // フォルダ名追加
            RadioButton folderRadioButton = new RadioButton();
            // With MaximumFolderNameLength 10, a 22-character name is shown as its first 10
            // characters followed by EllipsisString, while a name of exactly 10 characters is kept
            // whole; the Tag still holds the full folder data.
            if (folder.Name.Length > MaximumFolderNameLength)
            {
                folderRadioButton.Content = folder.Name.Substring(0, MaximumFolderNameLength) + EllipsisString;
            }
            else
            {
                folderRadioButton.Content = folder.Name;
            }
            // The new button is checked and recorded as selected directly, so SelectedFolder
            // returns the new folder as soon as AddFolder returns.
            folderRadioButton.IsChecked = true;
            folderRadioButton.GroupName = s_folderRadioButtonGroupName;
            folderRadioButton.Style = FolderPathRadioButtonStyle;
            folderRadioButton.Tag = folder;
            if (m_selectedFolderRadioButton != null)
            {
                m_selectedFolderRadioButton.IsChecked = false;
            }
            m_selectedFolderRadioButton = folderRadioButton;
            m_visualChildren.Add(folderRadioButton);

            // 子要素の再配置
            InvalidateMeasure();
            // UpdateLayout runs measure and arrange synchronously, so collapsing and the ellipsis
            // reassignment happen before AddFolder returns.
            UpdateLayout();
        }

        /// <summary>
        /// 子要素の数
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return m_visualChildren.Count; }
        }

        /// <summary>
        /// 子要素の取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is the ellipsis button and every later index is a folder button, in the
            // order they were added.
            return m_visualChildren[index];
        }

        /// <summary>
        /// レイアウト時のサイズ調整
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // イベントハンドラ内でのレイアウト変更を禁止
            try
            {
                // Raised before any IsChecked assignment below, so the Checked handler returns
                // early instead of removing children in the middle of measuring; finally clears it
                // even if measuring throws.
                m_isLayoutChanging = true;

                // コンストレイントの範囲内に収まるのに必要なフォルダ名文字数の計算
                double totalWidth = 0;
                // Starts as infinity so folder buttons report their natural width; after the first
                // overflow it becomes (0,0), and every button measured with it afterwards gets a
                // zero desired size and takes no space when arranged.
                Size needSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
                RadioButton ellipsisRadioButton = null;
                if (VisualChildrenCount > 0)
                {
                    ellipsisRadioButton = GetVisualChild(0) as RadioButton;
                }
                // Walks from the last-added folder back to index 1, so the newest folders keep
                // their space and the earliest are collapsed; index 0 is skipped because it is the
                // ellipsis.
                for (int i = VisualChildrenCount - 1; i > 0; i--)
                {
                    // フォルダパスボタンの必要サイズの計算
                    RadioButton folderRadioButton = GetVisualChild(i) as RadioButton;
                    folderRadioButton.Measure(needSize);

                    // "…"を含めた折り返しの必要総計を算出
                    totalWidth += folderRadioButton.DesiredSize.Width;

                    // Example: width 200, folder widths 80, 70 and 90 at indices 1 to 3, ellipsis
                    // width 20; running totals are 90, 160, then 240 at index 1, whose 80 is taken
                    // back out as it collapses, and adding the ellipsis gives 180, which fits.
                    if (totalWidth > constraint.Width)
                    {
                        // フォルダ名が収まらなければ、"…"にフォルダ名をマージする。
                        ellipsisRadioButton.Measure(needSize);
                        totalWidth -= folderRadioButton.DesiredSize.Width;

                        // フォルダ名の文字数調整
                        needSize = new Size(0, 0);
                        folderRadioButton.Measure(needSize);

                        // The ellipsis takes over the collapsed folder's Tag and check state, so
                        // checking the ellipsis later selects that hidden folder through the
                        // Checked handler.
                        ellipsisRadioButton.Tag = folderRadioButton.Tag;
                        ellipsisRadioButton.IsChecked = folderRadioButton.IsChecked;
                        totalWidth += ellipsisRadioButton.DesiredSize.Width;

                        // If the ellipsis still does not fit, the next folder, already measured at
                        // full width, is collapsed as well and the ellipsis stands for it; in the
                        // example with a 50-wide ellipsis, 160 plus 50 gives 210, so index 2's 70
                        // is removed and the ellipsis takes index 2's Tag.
                        if (totalWidth > constraint.Width && i + 1 < VisualChildrenCount)
                        {
                            // "…"のフォルダ名が一文字では入りきらない場合は、"…"の隠れているフォルダ名を表示
                            folderRadioButton = GetVisualChild(i + 1) as RadioButton;
                            totalWidth -= folderRadioButton.DesiredSize.Width;

                            folderRadioButton.Measure(needSize);
                            ellipsisRadioButton.Tag = folderRadioButton.Tag;
                            ellipsisRadioButton.IsChecked = folderRadioButton.IsChecked;
                        }

                        // 折り返しの範囲が正しく表示
                        totalWidth = constraint.Width;
                    }
                }

                // "…"の残りの文字を削る
                if (needSize.Width != 0 && ellipsisRadioButton != null)
                {
                    ellipsisRadioButton.Measure(new Size(0, 0));
                }

                // サイズの調整
                // ・幅、高さ共に指定なしの場合、DesiredSizeは(0,0)になるので、注意。
                double maxHeight = 0;
                // Sums the final desired sizes, with collapsed buttons counting as zero.
                totalWidth = 0;
                for (int i = 0; i < VisualChildrenCount; i++)
                {
                    RadioButton folderButton = GetVisualChild(i) as RadioButton;
                    maxHeight = Math.Max(maxHeight, folderButton.DesiredSize.Height);
                    totalWidth += folderButton.DesiredSize.Width;
                }
                // Under an infinite width the summed width is returned; otherwise the full
                // constraint width is returned, and the height is the tallest button capped by the
                // constraint.
                if (double.IsInfinity(constraint.Width))
                {
                    constraint.Width = totalWidth;
                }
                constraint.Height = Math.Min(constraint.Height, maxHeight);
            }
            finally
            {
                m_isLayoutChanging = false;
            }

            return constraint;
        }

        /// <summary>
        /// 子要素の配置
        /// </summary>
        /// <param name="arrangeBounds"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            double drawPositionX = 0;
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                RadioButton folderButton = m_visualChildren[i] as RadioButton;
                // Collapsed buttons have zero desired width, so they get an empty rectangle and
                // the next button starts at the same x position.
                if (folderButton.Visibility == Visibility.Visible)
                {
                    folderButton.Arrange(new Rect(drawPositionX, 0, folderButton.DesiredSize.Width, folderButton.DesiredSize.Height));

                    drawPositionX += folderButton.DesiredSize.Width;
                }
            }

            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// フォルダを選択した時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked bubbles up from every child, including the ellipsis; the Tag check ignores
            // the ellipsis until MeasureOverride has given it a folder.
            RadioButton radioButton = e.OriginalSource as RadioButton;

            // イベントハンドラ内でのレイアウト変更を禁止
            if (m_isLayoutChanging || radioButton == null || radioButton.Tag == null ||
                radioButton.Tag is FavoriteFolderData == false)
            {
                return;
            }

            // Tags are compared by reference, so re-checking the folder that is already selected
            // does nothing.
            if (m_selectedFolderRadioButton == null || m_selectedFolderRadioButton.Tag != radioButton.Tag)
            {
                m_isLayoutChanging = true;

                // 選択中のフォルダ変更
                int i = 1;
                // Starts at 1 to skip the ellipsis; because the ellipsis's Tag is the same object
                // as a folder button's Tag, the match found is that folder button, and if nothing
                // matches, i ends at VisualChildrenCount so nothing is removed.
                for (; i < VisualChildrenCount; i++)
                {
                    RadioButton folderButton = m_visualChildren[i] as RadioButton;
                    if (folderButton.Tag == radioButton.Tag)
                    {
                        m_selectedFolderRadioButton = folderButton;
                        m_selectedFolderRadioButton.IsChecked = true;
                        break;
                    }
                }
                m_isLayoutChanging = false;

                // 選択したフォルダ以下を削除
                while (m_visualChildren.Count > i + 1)
                {
                    m_visualChildren.RemoveAt(m_visualChildren.Count - 1);
                }

                // Raised after the removal, so handlers already see the new SelectedFolder and the
                // trimmed row.
                OnSelectedFolderChanged(EventArgs.Empty);

                // 再配置
                InvalidateMeasure();
                UpdateLayout();
            }
        }

        /// <summary>
        /// 選択中のフォルダが変わった時のイベント
        /// </summary>
        public event EventHandler SelectedFolderChanged;

        /// <summary>
        /// 選択中のフォルダが変わった時のイベントを発行する
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedFolderChanged(EventArgs e)
        {
            if (SelectedFolderChanged != null)
            {
                SelectedFolderChanged(this, e);
            }
        }

        /// <summary>
        /// "…"のスタイル
        /// </summary>
        public Style EllipsisPathRadioButtonStyle
        {
            get
            {
                return GetValue(EllipsisPathRadioButtonStyleProperty) as Style;
            }
            set
            {
                SetValue(EllipsisPathRadioButtonStyleProperty, value);
            }
        }
        /// <summary>
        /// Registered with no default value or change callback, so it is null unless set and
        /// affects only buttons created afterwards.
        /// </summary>
        public static readonly DependencyProperty EllipsisPathRadioButtonStyleProperty =
                DependencyProperty.Register("EllipsisPathRadioButtonStyle", typeof(Style), typeof(FavoritePathControl));

        /// <summary>
        /// フォルダ名のスタイル
        /// </summary>
        public Style FolderPathRadioButtonStyle
        {
            get
            {
                return GetValue(FolderPathRadioButtonStyleProperty) as Style;
            }
            set
            {
                SetValue(FolderPathRadioButtonStyleProperty, value);
            }
        }
        public static readonly DependencyProperty FolderPathRadioButtonStyleProperty =
                DependencyProperty.Register("FolderPathRadioButtonStyle", typeof(Style), typeof(FavoritePathControl));

        /// <summary>
        /// Every button shares this group name, so checking one button unchecks the others in the
        /// group.
        /// </summary>
        private static readonly string s_folderRadioButtonGroupName = "FolderRadioButtonGroupName";

        /// <summary>
        /// 子要素コレクション
        /// </summary>
        private VisualCollection m_visualChildren;

        /// <summary>
        /// 現在、選択中のフォルダに対応するラジオボタン
        /// </summary>
        private RadioButton m_selectedFolderRadioButton;

        /// <summary>
        /// レイアウト調整中かどうか
        /// イベント内でレイアウト変更されると、無限ループになるため、フラグを設ける。
        /// </summary>
        private bool m_isLayoutChanging;
    }
}
