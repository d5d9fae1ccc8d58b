using System.Windows;
using System.Windows.Controls;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// 登録されたコマンドボタンの名前を変更するウィンドウ。DataContext のコマンドの Text を編集します。
	/// </summary>
	public partial class EditApplicationNameWindow : Window
	{
		public EditApplicationNameWindow(SettingWindowStringResources stringResources)
		{
			InitializeComponent();

			this.Title = stringResources.renameSoftCaption_Text;
			this.NameLabel.Content = stringResources.renameSoftName_Text;
			this.AcceptButton.Content = stringResources.renameSoftOkBtn_Text;
			this.CancelButton.Content = stringResources.renameSoftCanBtn_Text;
		}

		private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty name cannot be accepted.
			this.AcceptButton.IsEnabled = !string.IsNullOrEmpty(this.NameTextBox.Text);
		}

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			// The copy takes the name only here, so its Text getter never refills a cleared box.
			this.NameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
	}
}
