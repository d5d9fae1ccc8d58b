/*
 * Runs the settings dialog. It shows the general options and a grid of command slots, lets the
 * user set, clear, rename, reset and reorder the slots, and writes the result back on OK. The
 * caller passes texts through SetStringResources and data through SetSettings before the dialog
 * runs, and the click handlers and AcceptButton_Click rely on the fields those two calls fill.
 * Each slot is a RadioButton whose DataContext holds its command, so the slot grid itself serves
 * as the working list until OK copies it into the settings. Reordering uses WPF drag and drop with
 * an insertion bar and an optional floating image, and the root grid is shrunk to fit the screen's
 * work area.
 */
namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Threading;

	/// <summary>
	/// メイン画面の設定を行い、ユーザーからの入力をＵＩより受け取るウィンドウ。
	/// </summary>
	public partial class SettingWindow : Window
	{
		/// <summary>
		/// Floating image of the dragged command. It is null when no adorner layer was found, and
		/// dragging then works without a picture.
		/// </summary>
		private DragingDataImageAdorner m_dragingDataImageAdorner;
		/// <summary>
		/// Press position relative to the pressed radio button, compared against the system drag
		/// distances to decide when a drag begins.
		/// </summary>
		private Point m_dragStartPoint;
		/// <summary>
		/// Set by a left press on a slot and cleared on release or when a drag starts, so only
		/// movement after a press can start a drag.
		/// </summary>
		private bool m_commandButtonDragStarting;
		/// <summary>
		/// The slot currently checked, or null; the register, clear and rename buttons all act on
		/// this slot's DataContext.
		/// </summary>
		private RadioButton m_checkedRegisteredCommandRadioButton;
		/// <summary>
		/// The object passed to SetSettings; OK writes the dialog's values into this same instance.
		/// </summary>
		private UserSettings m_userSetings;
		private IList<CommandButtonBase> m_controlCommands;
		/// <summary>
		/// Must be set by SetStringResources before help, register, clear or rename is used.
		/// </summary>
		private SettingWindowStringResources m_stringResources;

		/// <summary>
		/// SettingWindow クラスのインスタンスを初期化します。
		/// </summary>
		public SettingWindow()
		{
			this.InitializeComponent();

			// The usable size is the work area minus the window frame, the caption and the grid's
			// margins, so the scale lets the whole client area fit.
			Rect workArea = SystemParameters.WorkArea;
			Size workAreaSize = new Size(
				workArea.Width - SystemParameters.FixedFrameVerticalBorderWidth * 2 - RootGrid.Margin.Left - RootGrid.Margin.Right,
				workArea.Height - SystemParameters.WindowCaptionHeight - SystemParameters.FixedFrameHorizontalBorderHeight * 2 - RootGrid.Margin.Top - RootGrid.Margin.Bottom);

			// The tighter axis sets a uniform scale. For example, 900 usable width over a grid
			// Width of 1200 gives 0.75, and with room for 1.2 in height the grid is scaled by
			// 0.75; the grid is only ever shrunk here.
			double scale = Math.Min(workAreaSize.Width / RootGrid.Width, workAreaSize.Height / RootGrid.Height);
			if (scale < 1)
			{
				RootGrid.LayoutTransform = new ScaleTransform(scale, scale);
			}

			// Unsubscribed in OnClosed.
			SystemEventsWrapper.Instance.DisplaySettingsChanged += this.SystemEventsWrapper_DisplaySettingsChanged;
			// Queued rather than called directly, so activation runs after the constructor has
			// returned and the dispatcher picks it up.
			this.Dispatcher.BeginInvoke(
				new Action(delegate
				{
					this.Activate();
				}),
				null);
			// The adorner layer can only be found once the grid is in the visual tree, so the
			// adorner is created on Loaded rather than in the constructor.
			this.Loaded += delegate(object sender, RoutedEventArgs arg)
			{
				try
				{
					this.m_dragingDataImageAdorner = new DragingDataImageAdorner(this.RootGrid);
					this.m_dragingDataImageAdorner.Opacity = 0.7;
					this.m_dragingDataImageAdorner.Visibility = Visibility.Hidden;
					this.m_dragingDataImageAdorner.IsHitTestVisible = false;

					// GetAdornerLayer returns null when no layer exists above the grid; Add then
					// throws, and the catch drops the adorner so dragging goes on without it.
					AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.RootGrid);
					adornerLayer.Add(this.m_dragingDataImageAdorner);
				}
				catch
				{
					this.m_dragingDataImageAdorner = null;
				}
			};
		}

		#region Override

		/// <summary>
		/// OnClosed メソッドをオーバーライドします。
		/// </summary>
		/// <param name="e">イベント引数。</param>
		protected override void OnClosed(EventArgs e)
		{
			// Removing the handler drops the static wrapper's reference to this window, so display
			// changes after closing no longer reach it.
			SystemEventsWrapper.Instance.DisplaySettingsChanged -= this.SystemEventsWrapper_DisplaySettingsChanged;

			base.OnClosed(e);
		}
		#endregion

		#region private イベントハンドラ

		private void SystemEventsWrapper_DisplaySettingsChanged(object sender, EventArgs e)
		{
			// Repeats the constructor's fit calculation, queued to this window's dispatcher at
			// Input priority. Unlike the constructor, it also restores scale 1 once the screen has
			// enough room again.
			this.Dispatcher.BeginInvoke(new Action(delegate
			{
				Rect workArea = SystemParameters.WorkArea;
				Size workAreaSize = new Size(
					workArea.Width - SystemParameters.FixedFrameVerticalBorderWidth * 2 - RootGrid.Margin.Left - RootGrid.Margin.Right,
					workArea.Height - SystemParameters.WindowCaptionHeight - SystemParameters.FixedFrameHorizontalBorderHeight * 2 - RootGrid.Margin.Top - RootGrid.Margin.Bottom);

				double scale = Math.Min(workAreaSize.Width / RootGrid.Width, workAreaSize.Height / RootGrid.Height);
				if (scale < 1)
				{
					RootGrid.LayoutTransform = new ScaleTransform(scale, scale);
				}
				else
				{
					RootGrid.LayoutTransform = new ScaleTransform(1, 1);
				}
			}), DispatcherPriority.Input);
		}
		#endregion

		#region public メソッド

		/// <summary>
		/// 文字列リソースを渡して設定画面の文字列を初期化します。
		/// </summary>
		/// <param name="stringResources">設定画面用の文字列リソース。</param>
		/// <param name="applicationName">アプリケーション名。</param>
		/// <param name="versionString">バージョン文字列。</param>
		public void SetStringResources(SettingWindowStringResources stringResources, string applicationName, string versionString)
		{
			// Kept for the dialogs and message boxes opened later, which take their texts from it.
			m_stringResources = stringResources;

			this.Title = m_stringResources.this_Text;
			HelpLinkLabel.Text = m_stringResources.btnHelp_Text;
			RegisterApplicationButton.Content = m_stringResources.btnRef_Text;
			UnregisterCommandButton.Content = m_stringResources.btnDel_Text;
			ChangeApplicationNameButton.Content = m_stringResources.btnRen_Text;
			ResetCommandButton.Content = m_stringResources.btnResetButtons_Text;
			ResetApplicationSettingsButton.Content = m_stringResources.btnResetGeneral_Text;
			IsTopMostCheckBox.Content = m_stringResources.chkForegroud_Text;
			UseInternetModeCheckBox.Content = m_stringResources.chkIEst_Text;
			AutoLaunchAtWindowsStartCheckBox.Content = m_stringResources.chkStartup_Text;
			OpenFavoriteInNewTabCheckBox.Content = m_stringResources.chkOpensFavoriteInNewTab_Text;
			AdjustIEBoundsCheckBox.Content = m_stringResources.chkAdjustIEBounds_Text;
			MakeWebThumbnailOnBackgroundCheckBox.Content = m_stringResources.chkMakeWebThumbnailOnBackground_Text;
			IsToolbarCheckBox.Content = m_stringResources.chkIsToolBar_Text;
			LeftEdgeRadioButton.Content = m_stringResources.LeftEdgeRadioButton_Text;
			RightEdgeRadioButton.Content = m_stringResources.RightEdgeRadioButton_Text;
			DescriptionLabel.Text = m_stringResources.DescriptionLabel_Text;
			DescriptionGroupBox.Header = m_stringResources.DescriptionGroupBoxName;
			ApplicationSettingsGroupBox.Header = m_stringResources.ApplicationSettingsGroupBoxName;
			ButtonSettingDescriptionLabel1.Text = m_stringResources.ButtonSettingDescription1;
			ButtonSettingDescriptionLabel2.Text = m_stringResources.ButtonSettingDescription2;
			ApplicationSettingTabItem.Header = m_stringResources.ApplicationSettingTabName;
			ButtonSettingTabItem.Header = m_stringResources.ButtonSettingTabName;
			AcceptButton.Content = m_stringResources.btnOK_Text;
			CancelButton.Content = m_stringResources.btnCancel_Text;
			// The application name and version are shown as passed, not taken from the resources.
			ApplicationNameLabel.Text = applicationName;
			VersionNameLabel.Text = m_stringResources.Version;
			VersionLabel.Text = versionString;
		}

		/// <summary>
		/// ユーザー設定を渡して設定画面の初期化を行います。
		/// </summary>
		/// <param name="settings">ユーザー設定の初期値。</param>
		/// <param name="controlCommands">ボタンが押された時に呼び出されるコントロールメソッドの一覧。</param>
		/// <param name="isIEMode">IEモードで起動しているかどうか。</param>
		public void SetSettings(UserSettings settings, IList<CommandButtonBase> controlCommands, bool isIEMode)
		{
			// Kept so AcceptButton_Click can write into the same object, letting the caller see
			// the changes.
			m_userSetings = settings;
			m_controlCommands = controlCommands;

			SetApplicationSettings(m_userSetings);

			List<CommandButtonBase> launcherCommands = settings.LauncherModeCommands;
			// Outside IE mode the button tab opens first; otherwise the tab chosen by the markup
			// stays selected.
			if (!isIEMode)
			{
				ButtonSettingTabItem.IsSelected = true;
			}
			// Only the launcher-mode commands fill the slots; OK refills this same list.
			InitializeRegisterdCommands(launcherCommands);
		}
		#endregion

		#region private イベントハンドラ
		private void HelpLinkLabel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (Process process = new Process())
				{
					string currentDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
					process.StartInfo.WorkingDirectory = currentDirectory;
					// The help file named in the resources is resolved next to the entry assembly,
					// and any failure to start it is caught and ignored.
					process.StartInfo.FileName = Path.Combine(currentDirectory, m_stringResources.HelpFileName);
					process.Start();
				}
			}
			catch
			{
			}
		}

		private void ResetApplicationSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			// A new UserSettings supplies the defaults. Only the general check boxes are reset,
			// and the stored settings stay untouched until OK.
			SetApplicationSettings(new UserSettings());
		}

		private void SetApplicationSettings(UserSettings settings)
		{
			UseInternetModeCheckBox.IsChecked = settings.IsChangeForm;
			AdjustIEBoundsCheckBox.IsChecked = settings.AdjustIEBounds;
			OpenFavoriteInNewTabCheckBox.IsChecked = settings.OpensFavoriteInNewTab;
			AutoLaunchAtWindowsStartCheckBox.IsChecked = settings.IsStartup;
			IsTopMostCheckBox.IsChecked = settings.IsForeground;
			MakeWebThumbnailOnBackgroundCheckBox.IsChecked = settings.MakeWebThumbnailOnBackground;
			IsToolbarCheckBox.IsChecked = settings.IsToolBar;
			
			// Any value other than 0 selects the right edge.
			if (settings.ToolBarEdge == 0)
				LeftEdgeRadioButton.IsChecked = true;
			else
				RightEdgeRadioButton.IsChecked = true;
		}

		private void InitializeRegisterdCommands(IList<CommandButtonBase> registeredCommnds)
		{
			InitializeRegisterdCommands(registeredCommnds, null);
		}

		/// <summary>
		/// Binds commands to slots in child order. Slot n gets registeredCommnds[n], slots past the
		/// list's end get a new empty LaunchApplicationCommandButton, and commands past the last
		/// slot are not shown. The slot holding selectCommand (compared by reference) is checked;
		/// otherwise the first slot is checked.
		/// </summary>
		private void InitializeRegisterdCommands(IList<CommandButtonBase> registeredCommnds, CommandButtonBase selectCommand)
		{
			// Unchecking first makes the later IsChecked = true raise Checked even when the same
			// slot is picked again. RegisteredCommandRadioButton_Checked then refreshes the edit
			// buttons for the new DataContext.
			if (m_checkedRegisteredCommandRadioButton != null)
			{
				m_checkedRegisteredCommandRadioButton.IsChecked = false;
				m_checkedRegisteredCommandRadioButton = null;
			}

			RadioButton firstRadioButton = null;
			int commandIndex = 0;
			foreach (UIElement element in RegisteredCommandLayoutGrid.Children)
			{
				RadioButton radioButton = element as RadioButton;
				if (radioButton != null)
				{
					if (commandIndex < registeredCommnds.Count)
					{
						radioButton.DataContext = registeredCommnds[commandIndex];
					}
					else
					{
						radioButton.DataContext = new LaunchApplicationCommandButton();
					}

					if (firstRadioButton == null || (selectCommand != null && selectCommand == radioButton.DataContext))
					{
						firstRadioButton = radioButton;
					}

					commandIndex++;
				}
			}

			// With no slots, no Checked event fires, so the edit buttons are updated directly and
			// end up disabled.
			if (firstRadioButton != null)
			{
				firstRadioButton.IsChecked = true;
			}
			else
			{
				UpdateRegisteredCommandEditButtonState();
			}
		}

		private void RegisterApplicationButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_checkedRegisteredCommandRadioButton == null)
			{
				return;
			}

			// Every slot's command goes to the selection dialog along with the checked one; only
			// the checked slot is replaced, and only when the dialog returns true.
			List<CommandButtonBase> registededButtons = new List<CommandButtonBase>();
			foreach (UIElement uiElem in RegisteredCommandLayoutGrid.Children)
			{
				RadioButton radioButton = uiElem as RadioButton;
				if (radioButton != null)
				{
					CommandButtonBase commandButton = radioButton.DataContext as CommandButtonBase;
					if (commandButton != null)
					{
						registededButtons.Add(commandButton);
					}
				}
			}

			SelectApplicationWindow window = new SelectApplicationWindow(m_stringResources, this.m_controlCommands, registededButtons, m_checkedRegisteredCommandRadioButton.DataContext as CommandButtonBase);
			window.Owner = this;
			bool? dialogResult = window.ShowDialog();
			if (dialogResult == true)
			{
				SetCommandToCheckedRegisteredCommandRadioButton(window.SelectedCommand);
			}
		}

		private void UnregisterCommandButton_Click(object sender, RoutedEventArgs e)
		{
			// On OK the checked slot gets a new empty launch command; nothing changes if no slot
			// is checked.
			if (System.Windows.MessageBox.Show(
				this,
				m_stringResources.askDelete_Text,
				m_stringResources.askDeleteCaption_Text,
				MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				SetCommandToCheckedRegisteredCommandRadioButton(new LaunchApplicationCommandButton());
			}
		}

		private void ChangeApplicationNameButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_checkedRegisteredCommandRadioButton == null)
			{
				return;
			}

			CommandButtonBase commandButton = m_checkedRegisteredCommandRadioButton.DataContext as CommandButtonBase;
			if (commandButton != null)
			{
				EditApplicationNameWindow window = new EditApplicationNameWindow(m_stringResources);
				window.Owner = this;
				// The dialog edits a copy, so Cancel leaves the slot's command as it was; on OK
				// the edited copy replaces it.
				window.DataContext = commandButton.Clone();
				bool? dialogResult = window.ShowDialog();
				if (dialogResult == true)
				{
					SetCommandToCheckedRegisteredCommandRadioButton((CommandButtonBase)window.DataContext);
				}
			}
		}

		private void ResetCommandButton_Click(object sender, RoutedEventArgs e)
		{
			// Only the slots are reset, to the default list, and the change is kept only if OK is
			// pressed later.
			IList<CommandButtonBase> defaultCommands = UserSettings.DefaultLauncherModeCommands;

			InitializeRegisterdCommands(defaultCommands);
		}

		/// <summary>
		/// Covers three cases. With no slot checked, all three buttons are disabled; a slot without
		/// a command allows only register; otherwise register and rename follow IsChangeable, and
		/// rename also needs CanChangeText.
		/// </summary>
		private void UpdateRegisteredCommandEditButtonState()
		{
			if (m_checkedRegisteredCommandRadioButton == null)
			{
				RegisterApplicationButton.IsEnabled = false;
				UnregisterCommandButton.IsEnabled = false;
				ChangeApplicationNameButton.IsEnabled = false;
				return;
			}

			CommandButtonBase commandButton = m_checkedRegisteredCommandRadioButton.DataContext as CommandButtonBase;
			if (commandButton == null)
			{
				RegisterApplicationButton.IsEnabled = true;
				UnregisterCommandButton.IsEnabled = false;
				ChangeApplicationNameButton.IsEnabled = false;
				return;
			}

			RegisterApplicationButton.IsEnabled = commandButton.IsChangeable;
			ChangeApplicationNameButton.IsEnabled = commandButton.CanChangeText && commandButton.IsChangeable;
			// Clearing is allowed only for a changeable action command, or for a changeable launch
			// command whose Installed is true.
			if (commandButton.IsChangeable && (commandButton is ActionCommandButton || (commandButton is LaunchApplicationCommandButton && ((LaunchApplicationCommandButton)commandButton).Installed)))
			{
				UnregisterCommandButton.IsEnabled = true;
			}
			else
			{
				UnregisterCommandButton.IsEnabled = false;
			}
		}

		private void RegisteredCommandRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			// OriginalSource is the radio button that became checked, which lets one handler serve
			// every slot.
			m_checkedRegisteredCommandRadioButton = e.OriginalSource as RadioButton;

			UpdateRegisteredCommandEditButtonState();
		}

		private void SetCommandToCheckedRegisteredCommandRadioButton(CommandButtonBase command)
		{
			if (m_checkedRegisteredCommandRadioButton == null)
			{
				return;
			}

			// Replacing the DataContext rebinds the slot's content, and the button states are then
			// recomputed for the new command.
			m_checkedRegisteredCommandRadioButton.DataContext = command;
			UpdateRegisteredCommandEditButtonState();
		}
		#endregion

		#region private コントロールイベントハンドラ 登録されたメニュー

		private void CommandRadioButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb == null)
			{
				return;
			}
			// Only marks a possible drag; the press itself still reaches the radio button.
			m_commandButtonDragStarting = true;
			m_dragStartPoint = e.GetPosition(rb);
		}

		private void CommandRadioButton_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (m_commandButtonDragStarting)
			{
				RadioButton rb = sender as RadioButton;
				Point position = e.GetPosition(rb);
				// A drag starts once the pointer has moved at least the system minimum distance
				// from the press point on either axis.
				if (Math.Abs(m_dragStartPoint.X - position.X) >= SystemParameters.MinimumHorizontalDragDistance
					|| Math.Abs(m_dragStartPoint.Y - position.Y) >= SystemParameters.MinimumVerticalDragDistance)
				{
					// The dragged slot becomes the checked one.
					rb.IsChecked = true;
					CommandButtonBase command = rb.DataContext as CommandButtonBase;
					if (command != null)
					{
						DataObject data = new DataObject();
						data.SetData(typeof(CommandButtonBase), command);
						// Cleared before DoDragDrop, so pointer moves during or after the drag
						// cannot start a second drag.
						m_commandButtonDragStarting = false;
						// Releases the mouse capture the pressed radio button takes on press, so
						// drag events can reach the other slots.
						Mouse.Capture(null);

						try
						{
							if (m_dragingDataImageAdorner != null)
							{
								m_dragingDataImageAdorner.Image = GetCommandButtonImage(command);
								// The adorner is sized to the rendered bitmap's pixel size.
								m_dragingDataImageAdorner.ImageSize = new Size(m_dragingDataImageAdorner.Image.PixelWidth, m_dragingDataImageAdorner.Image.PixelHeight);
								m_dragingDataImageAdorner.Visibility = Visibility.Visible;
							}

							// DoDragDrop blocks until the drag ends, so the cleanup below runs
							// after either a drop or a cancel.
							DragDrop.DoDragDrop(rb, data, DragDropEffects.Move);
							InsertionBar.Visibility = Visibility.Hidden;
							if (m_dragingDataImageAdorner != null)
							{
								m_dragingDataImageAdorner.Visibility = Visibility.Hidden;
							}
						}
						catch (COMException ex)
						{
							// COM errors during the drag are only traced, and the slots stay as
							// they were.
							Trace.WriteLine(ex.ToString());
						}
					}
				}
			}
		}

		private void CommandRadioButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (m_commandButtonDragStarting)
			{
				// A release without enough movement cancels the pending drag, so a plain click
				// stays a click.
				m_commandButtonDragStarting = false;
			}
		}

		/// <summary>
		/// Renders the command as it looks on a button, for the drag image. It loads the shared
		/// button visual, binds the command, lays it out off-screen at the size of the command's
		/// normal background bitmap, and renders at 96 DPI so one unit is one pixel. Freezing makes
		/// the bitmap read-only.
		/// </summary>
		private BitmapSource GetCommandButtonImage(CommandButtonBase command)
		{
			Grid visualTreeRoot = (Grid)Application.LoadComponent(new Uri("/WpfControlLibrary;component/CommandButtonVisual.xaml", UriKind.Relative));
			visualTreeRoot.BeginInit();
			visualTreeRoot.DataContext = command;
			visualTreeRoot.EndInit();

			Size gridSize = new Size(command.NormalBackgroundBitmapSource.PixelWidth, command.NormalBackgroundBitmapSource.PixelHeight);
			visualTreeRoot.Measure(gridSize);
			visualTreeRoot.Arrange(new Rect(gridSize));
			visualTreeRoot.UpdateLayout();
			RenderTargetBitmap bmp = new RenderTargetBitmap((int)visualTreeRoot.ActualWidth, (int)visualTreeRoot.ActualHeight, 96, 96, PixelFormats.Pbgra32);
			bmp.Render(visualTreeRoot);
			bmp.Freeze();
			return bmp;
		}

		private void RootGrid_DragEnter(object sender, DragEventArgs e)
		{
			// Outside the slot grid nothing can be dropped, so the cursor shows no-drop.
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		private void RootGrid_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		private void RegisteredCommandLayoutGrid_DragEnter(object sender, DragEventArgs e)
		{
			// Marking the event handled keeps the effect chosen here from being reset by handlers
			// further up the route.
			CheckDragData(e);

			e.Handled = true;
		}

		private void RegisteredCommandLayoutGrid_DragOver(object sender, DragEventArgs e)
		{
			CheckDragData(e);

			e.Handled = true;
		}

		/// <summary>
		/// Decides whether a drop is allowed and where the insertion bar goes. A move is allowed
		/// only for CommandButtonBase data over a slot; anything else hides the bar.
		/// </summary>
		private void CheckDragData(DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			if (e.Data.GetDataPresent(typeof(CommandButtonBase)))
			{
				Point position = GetRegisteredCommandLayoutGridPosition(e);
				if (position.Y < 0)
				{
					InsertionBar.Visibility = Visibility.Hidden;
				}
				else
				{
					e.Effects = DragDropEffects.Move;
					// The fractional Y is rounded to the nearest row boundary. For example, Y 2.6
					// (row 2, 60% down) gives 3, so the bar sits at the top of row 3, between rows
					// 2 and 3, while Y 2.4 gives the top of row 2.
					int row = (int)Math.Round(position.Y, MidpointRounding.AwayFromZero);
					// Past the last boundary the bar stays in the last row but aligns to its
					// bottom. For example, with 4 rows, Y 3.7 rounds to 4 and becomes row 3 at the
					// bottom.
					if (row >= RegisteredCommandLayoutGrid.RowDefinitions.Count)
					{
						row = RegisteredCommandLayoutGrid.RowDefinitions.Count - 1;
						InsertionBar.VerticalAlignment = VerticalAlignment.Bottom;
					}
					else
					{
						InsertionBar.VerticalAlignment = VerticalAlignment.Top;
					}
					if (row < 0)
					{
						row = 0;
					}

					// The column is the slot's column, with the fraction truncated and the result
					// clamped to the grid's columns.
					int column = Math.Min((int)position.X, RegisteredCommandLayoutGrid.ColumnDefinitions.Count - 1);
					if (column < 0)
					{
						column = 0;
					}

					Grid.SetColumn(InsertionBar, column);
					Grid.SetRow(InsertionBar, row);
					InsertionBar.Visibility = Visibility.Visible;
				}
			}
			else
			{
				InsertionBar.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Returns the pointer's grid position as the column plus the fraction across the slot and
		/// the row plus the fraction down it. For example, 30% across and 60% down the slot in
		/// column 1, row 2 gives (1.3, 2.6), and (-1, -1) means the pointer is over no slot.
		/// </summary>
		private Point GetRegisteredCommandLayoutGridPosition(DragEventArgs e)
		{
			foreach (UIElement uiElement in RegisteredCommandLayoutGrid.Children)
			{
				if (uiElement is RadioButton)
				{
					Point point = e.GetPosition(uiElement);
					// Each slot is tested in its own coordinates against its rendered size.
					Rect rect = new Rect(uiElement.RenderSize);
					if (rect.Contains(point))
					{
						int column = Grid.GetColumn(uiElement);
						int row = Grid.GetRow(uiElement);
						return new Point(column + point.X / uiElement.RenderSize.Width, row + point.Y / uiElement.RenderSize.Height);
					}
				}
			}
			return new Point(-1, -1);
		}

		private void RegisteredCommandLayoutGrid_Drop(object sender, DragEventArgs e)
		{
			CommandButtonBase draggedCommand = e.Data.GetData(typeof(CommandButtonBase)) as CommandButtonBase;
			// Data that is not a command is ignored.
			if (draggedCommand == null)
			{
				return;
			}

			// The list mirrors the slots in child order, the same order
			// InitializeRegisterdCommands binds them in, and the dragged command is found by
			// reference.
			List<CommandButtonBase> commands = new List<CommandButtonBase>();
			int draggedCommandIndex = 0;
			int currentIndex = 0;
			foreach (UIElement uiElem in RegisteredCommandLayoutGrid.Children)
			{
				RadioButton radioButton = uiElem as RadioButton;
				if (radioButton != null)
				{
					commands.Add(radioButton.DataContext as CommandButtonBase);
					if (radioButton.DataContext == draggedCommand)
					{
						draggedCommandIndex = currentIndex;
					}
					currentIndex++;
				}
			}
			// The target index is the bar's column times the row count plus its row, as the slots
			// fill column 0 first, and Bottom means after the column's last row. Removing the item
			// first shifts later indexes down by one. For example, moving index 1 to the top of
			// row 3 in column 0 gives 3 - 1 = 2, which places it just before the item that was at 3.
			int targetIndex = Grid.GetColumn(InsertionBar) * RegisteredCommandLayoutGrid.RowDefinitions.Count + Grid.GetRow(InsertionBar);
			if (InsertionBar.VerticalAlignment == VerticalAlignment.Bottom)
			{
				targetIndex++;
			}
			if (draggedCommandIndex < targetIndex)
			{
				targetIndex--;
			}

			commands.RemoveAt(draggedCommandIndex);
			commands.Insert(targetIndex, draggedCommand);

			// Passing the moved command as the one to select keeps it checked in its new slot.
			InitializeRegisterdCommands(commands, draggedCommand);
		}

		private void RegisteredCommandLayoutGrid_DragLeave(object sender, DragEventArgs e)
		{
			// Leaving the slot grid hides the bar, and a later DragOver shows it again.
			InsertionBar.Visibility = Visibility.Hidden;
		}
		#endregion

		#region private コントロールイベントハンドラ ＯＫ／キャンセルボタン

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			// Unchecked and indeterminate check boxes are both stored as false through GetBool.
			m_userSetings.IsChangeForm = GetBool(UseInternetModeCheckBox.IsChecked);
			m_userSetings.AdjustIEBounds = GetBool(AdjustIEBoundsCheckBox.IsChecked);
			m_userSetings.OpensFavoriteInNewTab = GetBool(OpenFavoriteInNewTabCheckBox.IsChecked);
			m_userSetings.IsStartup = GetBool(AutoLaunchAtWindowsStartCheckBox.IsChecked);
			m_userSetings.IsForeground = GetBool(IsTopMostCheckBox.IsChecked);
			m_userSetings.MakeWebThumbnailOnBackground = GetBool(MakeWebThumbnailOnBackgroundCheckBox.IsChecked);
			m_userSetings.IsToolBar = GetBool(IsToolbarCheckBox.IsChecked);
			if (LeftEdgeRadioButton.IsChecked == true)
			{
				m_userSetings.ToolBarEdge = 0;
			}
			else
			{
				m_userSetings.ToolBarEdge = 2;
			}

			// The settings' own list is cleared and refilled in slot order. Empty slots are stored
			// as their empty launch commands, and slots without a command are skipped.
			List<CommandButtonBase> registededButtons = m_userSetings.LauncherModeCommands;
			registededButtons.Clear();
			foreach (UIElement uiElem in RegisteredCommandLayoutGrid.Children)
			{
				RadioButton radioButton = uiElem as RadioButton;
				if (radioButton != null)
				{
					CommandButtonBase commandButton = radioButton.DataContext as CommandButtonBase;
					if (commandButton != null)
					{
						registededButtons.Add(commandButton);
					}
				}
			}

			// Setting DialogResult closes the window and makes ShowDialog return true; Cancel does
			// the same with false, and the settings object is then left as it was.
			this.DialogResult = true;
		}

		private bool GetBool(bool? value)
		{
			return value.HasValue && value.Value;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
		#endregion
		#region FindVisualParent

		/// <summary>
		/// Finds a Parent of a given item on the visual tree.
		/// </summary>
		/// <typeparam name="parent">A Direct or Indirect Parent Type, i.e.,
		/// Parent="DataGrid", but Parent="FrameworkElement", For Example</typeparam>
		/// <param name="child">A direct or indirect child of the
		/// parent item.</param>
		/// <returns>The first parent item that matches the submitted
		/// type parameter. If not matching item can be found,
		/// a null parent is being returned.</returns>
		public static parent FindVisualParent<parent>(DependencyObject child)
		  where parent : DependencyObject
		{
			// Guard against Death by Null Reference
			if (child == null)
			{
				return null;
			}

			// The walk starts at the parent, so child itself is never returned even if it matches.
			// It stops at the first match, or at the root, where it returns null.
			DependencyObject parentObject = child;
			parent returnValue = null;

			while (returnValue == null)
			{
				// get the parent
				parentObject = VisualTreeHelper.GetParent(parentObject);

				// we've reached the end of the tree
				if (parentObject == null)
				{
					break;
				}

				// check if the parent matches the type were looing for
				var possibleParent = parentObject as parent;
				if (possibleParent != null)
				{
					returnValue = possibleParent;
				}
			}

			return returnValue;
		}
		#endregion
	}
}
