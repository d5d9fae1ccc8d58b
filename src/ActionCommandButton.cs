/*
 * Wraps a delegate as a command button: Execute runs the action given to the constructor, or does
 * nothing if there is none. Two buttons count as equal when their ActionType and IsControlCommand
 * match, whatever their text or action. The constructors pass every bitmap to the base class.
 * Clone gives a shallow copy that shares the same delegate and bitmaps.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Com.Pelvitia.PC.JALVOTIALauncher.WpfControl
{
	/// <summary>
	/// アクション用コマンドボタンのクラス。
	/// </summary>
    public class ActionCommandButton : CommandButtonBase
    {
		#region メンバ変数

		//実行するアクション
		private Action m_action;

		#endregion

		#region コンストラクタ

		public ActionCommandButton()
		{
		}

		/// <summary>
		/// The shorter overloads pass null for each bitmap they omit and chain to the full
		/// constructor.
		/// </summary>
		public ActionCommandButton(string text, ActionType actionType, Action action)
			: this(text, actionType, action, null, null, null, null, null)
		{
		}

		public ActionCommandButton(string text, ActionType actionType, Action action, Bitmap iconBitmap)
			: this(text, actionType, action, iconBitmap, null, null, null, null)
		{
		}

		public ActionCommandButton(string text, ActionType actionType, Action action, Bitmap iconBitmap, Bitmap normalBitmap, Bitmap pushedBitmap, Bitmap mouseOverBitmap, Bitmap disabledBitmap)
			: base(iconBitmap, normalBitmap, pushedBitmap, mouseOverBitmap, disabledBitmap)
		{
			Text = text;
			ActionType = actionType;
			m_action = action;

			//アイコンがなければ、IconBitmap、IconBitmapSourceを無効にする
			if (iconBitmap == null)
			{
				// Both are reset after the base constructor has run, so a button built without an
				// icon ends with neither property set.
				IconBitmap = null;
				IconBitmapSource = null;
			}
		}
		#endregion

		#region プロパティ

		public override bool CanChangeText
		{
			get { return false; }
		}

		/// <summary>
		/// 動作タイプを取得、設定する。
		/// </summary>
		public ActionType ActionType { get; set; }

		#endregion

		#region メソッド

		//虎の巻に従って、Equalsをオーバーライドしておく
		//http://msdn.microsoft.com/ja-jp/library/336aedhh.aspx
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			ActionCommandButton p = obj as ActionCommandButton;
			if (p == null)
			{
				return false;
			}

			//ActionTypeとIsControlCommandが同じなら同一とみなす
			if (p.ActionType == this.ActionType && p.IsControlCommand == this.IsControlCommand)
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Equal buttons always share an ActionType, so hashing on it alone keeps the hashes of
			// equal objects equal. Buttons that differ only in IsControlCommand get the same hash.
			return (int)this.ActionType;
		}

		//複製を生成する
		public new ActionCommandButton Clone()
		{
			// MemberwiseClone is shallow, so the copy shares m_action and every reference-typed
			// field with the original.
			return (ActionCommandButton)this.MemberwiseClone();
		}

		protected override object CreateClone()
		{
			// Routes the base class's cloning through the typed Clone, so both return the same
			// shallow copy.
			return Clone();
		}

		/// <summary>
		/// コマンドを実行する。
		/// </summary>
		public override void Execute()
		{
			// A button built with the parameterless constructor or given a null action does
			// nothing when executed.
			if (m_action != null)
			{
				m_action();
			}
		}
		#endregion
	}

}
