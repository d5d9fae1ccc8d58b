/*
 * Draws a filled, framed box that follows the pointer while something is dragged over the adorned
 * element, with an optional image scaled inside it. The constructor hooks PreviewDragOver, so each
 * drag-over step stores the pointer position and asks the adorner layer to redraw; setting Image
 * or ImageSize also redraws, but only while the adorner is visible.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// ドラッグ中にドラッグしているデータの画像を表示するアドーナです。
	/// </summary>
	internal class DragingDataImageAdorner : Adorner
	{
		/// <summary>
		/// 表示する画像。
		/// </summary>
		private BitmapSource m_image = null;

		/// <summary>
		/// 表示する画像のサイズ。
		/// </summary>
		private Size m_imageSize;

		/// <summary>
		/// マウスの位置。
		/// </summary>
		private Point m_mousePosition;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="adornedElement">被アドーナです。</param>
		public DragingDataImageAdorner(UIElement adornedElement)
			: base(adornedElement)
		{
			adornedElement.PreviewDragOver += new DragEventHandler(AdornedElement_PreviewDragOver);
		}

		/// <summary>
		/// 表示する画像。
		/// </summary>
		public BitmapSource Image
		{
			get
			{
				return m_image;
			}
			set
			{
				this.m_image = value;
				if(this.Visibility == System.Windows.Visibility.Visible)
				{
					AdornerLayer.GetAdornerLayer(AdornedElement).Update();
				}
			}
		}

		/// <summary>
		/// 表示する画像のサイズ。
		/// </summary>
		public Size ImageSize
		{
			get
			{
				return m_imageSize;
			}
			set
			{
				m_imageSize = value;
				if(this.Visibility == System.Windows.Visibility.Visible)
				{
					AdornerLayer.GetAdornerLayer(AdornedElement).Update();
				}
			}
		}

		/// <summary>
		/// Previewのドラッグのイベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントのブロードキャスタ。</param>
		/// <param name="e">ドラッグイベント引数。</param>
		private void AdornedElement_PreviewDragOver(object sender, DragEventArgs e)
		{
			m_mousePosition = e.GetPosition(AdornedElement);
			AdornerLayer.GetAdornerLayer(AdornedElement).Update();
		}

		/// <summary>
		/// 描画します。
		/// </summary>
		/// <param name="drawingContext">DrawingContext。</param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			var adornerBrush = new SolidColorBrush(Color.FromArgb(255, 100, 200, 255));
			var adornerBorderBrush = new SolidColorBrush(Color.FromArgb(255, 100, 100, 255));
			var adornerBorderPen = new Pen(adornerBorderBrush, 1.0d);

			// The box is centred horizontally on the pointer and sits mostly above it: for a
			// 100×50 size at pointer (200, 300) it spans x 150–250 and y 255–305. The frame is
			// drawn from rc2, which grows by 2 on every side.
			Rect rc = new Rect(m_mousePosition.X - (m_imageSize.Width / 2.0d), m_mousePosition.Y - (m_imageSize.Height * 0.9d), m_imageSize.Width, m_imageSize.Height);
			Rect rc2 = rc;
			rc2.Inflate(2.0d, 2.0d);
			drawingContext.DrawRectangle(adornerBrush, adornerBorderPen, rc2);

			if(m_image != null)
			{
				// The smaller of the two scale factors wins, so the image fits without distortion
				// and stays anchored at the box's top-left. A 200×50 image in a 100×50 box gives
				// factors 0.5 and 1, so the height shrinks to 25.
				double scaleSizeByWidth = m_imageSize.Width / m_image.Width;
				double scaleSizeByHeight = m_imageSize.Height / m_image.Height;
				if(scaleSizeByWidth < scaleSizeByHeight)
				{
					rc.Height = m_image.Height * scaleSizeByWidth;
				}
				else
				{
					rc.Width = m_image.Width * scaleSizeByHeight;
				}

				drawingContext.DrawImage(m_image, rc);
			}
			base.OnRender(drawingContext);
		}
	}
}
