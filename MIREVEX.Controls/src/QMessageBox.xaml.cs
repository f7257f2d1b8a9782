/*
 * Shows a modal message dialog and returns the button that was pressed, through a family of static
 * Show overloads that differ only in how many options the caller passes. Each overload first
 * re-runs itself on the UI thread through the application dispatcher when it is called from
 * another thread. It then either falls back to the standard WPF MessageBox when no main window
 * exists, or builds a dialog, sets its buttons, icon, default button and labels in that order, and
 * blocks in ShowDialog. The result travels through the single static field _messageBoxResult:
 * Loaded resets it to None, a button click writes its value and closes the dialog, and Show reads
 * it after ShowDialog returns. Mouse handlers swap the application-wide override cursor while the
 * pointer is over the dialog, and restore it when the pointer leaves or the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using MIREVEX.CommonClasses;
namespace MIREVEX.Controls
{

	/// <summary>
	/// 汎用メッセージボックス
	/// </summary>
	public partial class QMessageBox
	{
		/// <summary>
		/// クリックされたボタンを返す
		/// </summary>
		private static QMessageBoxResult _messageBoxResult;
		#region コンストラクタ

		/// <summary>
		/// Private, so dialogs are built only by the Show overloads, which configure and show them
		/// straight away. A null owner is replaced by the main window, which the XAML's CenterOwner
		/// uses for placement. The Show overloads only get here when MainWindow is non-null, so
		/// Owner is never left null.
		/// </summary>
		private QMessageBox(Window owner)
		{
			// InitializeComponent must run first, because the object initializers in Show touch
			// the named TextBlocks right after construction.
			InitializeComponent();
			//基準になる親ウインドウがない場合はMainWindowを基準に
			Owner = owner ?? Application.Current.MainWindow;
			BringIntoView();
		}

		#endregion

		#region メソッド

		#region 「OK」ボタンのみ

		/// <summary>
		///  メッセージを表示する
		/// Display a message
		/// <param name="text">メッセージ本文</param>
		/// <param name="owner">基準となる親ウインドウ</param>
		/// <returns>「押されたボタン」を返す</returns>
		/// </summary>
		public static QMessageBoxResult Show(string text, Window owner = null)
		{
			// Dispatcher.Invoke is synchronous: the calling thread waits until the nested Show has
			// run on the UI thread and stored the pressed button in the static field, so the next
			// line reads that dialog's result.
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { _messageBoxResult = QMessageBox.Show(text, owner); }));
				return _messageBoxResult;
			}

			//MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
			if (null == Application.Current.MainWindow)
			{
				// Without a main window the standard box is shown instead. Its answer comes back
				// as a return value rather than through the button handlers, so it is stored in
				// the field here.
				_messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, String.Empty, QMessageBoxButton.OK, QMessageBoxImage.None, QMessageBoxResult.OK);
			}
			else
			{
				// The object initializer sets Text on the named TextBlocks of the new dialog; an
				// empty caption leaves the bold title row blank, but the row is still there.
				var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = String.Empty }, MessageBlock = { Text = text } };
				// SetVisibility also sets IsDefault on the shown buttons; with OK only, the ×
				// button is hidden as well.
				wpfMessageBox.SetVisibility(QMessageBoxButton.OK);
				wpfMessageBox.SetImage(QMessageBoxImage.None);
				// ShowDialog blocks until a button handler sets DialogResult or the window is
				// closed by another route.
				wpfMessageBox.ShowDialog();
			}
			// The shared field is read after the dialog is gone, and any dialog shown later
			// overwrites it.
			return _messageBoxResult;
		}

		#endregion

		#region 「OK」ボタンのみ+タイトル

		/// <summary>
		///  メッセージ＋タイトルを表示する
		/// Display a message with the title
		/// <param name="text">メッセージ本文</param>
		/// <param name="caption">ダイアログボックスのタイトル</param>
		/// <param name="owner">基準となる親ウインドウ</param>
		/// <returns>「押されたボタン」を返す</returns>
		/// </summary>
		public static QMessageBoxResult Show(string text, string caption, Window owner = null)
		{
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { _messageBoxResult = QMessageBox.Show(text, caption, owner); }));
				return _messageBoxResult;
			}

			//MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
			if (null == Application.Current.MainWindow)
			{
				// Same flow as the text-only overload, except that the caption goes to both the
				// fallback box and the title row.
				_messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, caption, QMessageBoxButton.OK, QMessageBoxImage.None, QMessageBoxResult.OK);
			}
			else
			{
				var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = caption }, MessageBlock = { Text = text } };
				wpfMessageBox.SetVisibility(QMessageBoxButton.OK);
				wpfMessageBox.SetImage(QMessageBoxImage.None);
				wpfMessageBox.ShowDialog();
			}
			return _messageBoxResult;
		}
		#endregion

		#region テキストタイトルボタンを指定可能

		/// <summary>
		/// 「メッセージ表示」「ダイアログボックスのタイトル」「表示するボタン」を指定して、表示する
		/// </summary>
		/// <param name="text">メッセージ</param>
		/// <param name="caption">ダイアログのタイトル</param>
		/// <param name="button">ダイアログのボタン</param>
		/// <param name="owner">親ウィンドウ</param>
		/// <returns>押されたボタン</returns>
		/// <remarks>ただし、MainWindowがnullの場合はMessageBoxを表示</remarks>
        public static QMessageBoxResult Show(string text, string caption, QMessageBoxButton button, Window owner = null)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { _messageBoxResult = QMessageBox.Show(text, caption, button, owner); }));
                return _messageBoxResult;
            }

            //MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
            if (null == Application.Current.MainWindow)
            {
                // The fallback turns button sets that have no standard form into the nearest one;
                // for example, YesYesToAllNoNoToAll becomes YesNo.
                _messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, caption, button, QMessageBoxImage.None, QMessageBoxResult.OK);
            }
            else
            {
                var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = caption }, MessageBlock = { Text = text } };
                wpfMessageBox.SetVisibility(button);
                wpfMessageBox.SetImage(QMessageBoxImage.None);
                wpfMessageBox.ShowDialog();
            }
            return _messageBoxResult;
        }
		#endregion

		#region テキスト・タイトル・ボタンを指定し、アイコン指定可能

		/// <summary>
		/// Adds the icon: SetImage loads one of four images for the dialog, and the fallback maps
		/// the same value to the standard MessageBoxImage.
		/// </summary>
		public static QMessageBoxResult Show(string text, string caption, QMessageBoxButton button, QMessageBoxImage icon, Window owner = null)
		{
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { _messageBoxResult = QMessageBox.Show(text, caption, button, icon, owner); }));
				return _messageBoxResult;
			}
            
            //MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
			if (null == Application.Current.MainWindow)
			{
                _messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, caption, button, icon, QMessageBoxResult.OK);
			}
			else
			{
				var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = caption }, MessageBlock = { Text = text } };
				wpfMessageBox.SetVisibility(button);
				// With QMessageBoxImage.None the Image source stays unset, but the fixed 32-pixel
				// width from the XAML still reserves room beside the text.
				wpfMessageBox.SetImage(icon);
				wpfMessageBox.ShowDialog();
			}

			return _messageBoxResult;
		}
		#endregion

		#region テキスト・タイトル・ボタンを指定し、アイコン・既定ボタン指定可能

		/// <summary>
		/// Adds the default button, which is applied after SetVisibility so that it overrides the
		/// IsDefault chosen by the button set.
		/// </summary>
		public static QMessageBoxResult Show(string text, string caption, QMessageBoxButton button, QMessageBoxImage icon, QMessageBoxResult defaultResult,  Window owner = null)
		{
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) (() => { _messageBoxResult = QMessageBox.Show(text, caption, button, icon, defaultResult, owner); }));
				return _messageBoxResult;
			}

			//MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
			if (null == Application.Current.MainWindow)
			{
				// The fallback accepts only OK, Cancel, Yes, No and None as defaults; any other
				// value, such as Retry, becomes OK.
				_messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, caption, button, icon, defaultResult);
			}
            else
            {
                var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = caption }, MessageBlock = { Text = text } };
                wpfMessageBox.SetVisibility(button);
                wpfMessageBox.SetImage(icon);
                // Order matters here. Called before SetVisibility, this choice could be undone:
                // YesNo with a default of No would end with both Yes and No marked IsDefault,
                // because SetVisibility sets btnYes.IsDefault without clearing btnNo.
                wpfMessageBox.SetDefaultResult(defaultResult);
                wpfMessageBox.ShowDialog();
            }
			return _messageBoxResult;
		}
		#endregion

		#region		テキスト・タイトル・ボタンを指定し、アイコン・既定ボタン指定可能	mappings引数追加

		/// <summary>
		/// Adds mappings that relabel buttons by their result value; the fallback box ignores them
		/// and shows the standard captions.
		/// </summary>
		public static QMessageBoxResult Show(string text, string caption, QMessageBoxButton button, QMessageBoxImage icon, QMessageBoxResult defaultResult, Dictionary<QMessageBoxResult, string> mappings, Window owner = null)
		{
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) (() => { _messageBoxResult = QMessageBox.Show(text, caption, button, icon, defaultResult, mappings, owner); }));
				return _messageBoxResult;
			}

			//MainWindowがnullでないかを確認する、nullの場合Messageboxに置き換える
			if (null == Application.Current.MainWindow)
			{
				_messageBoxResult = ShowMessageBoxInsteadOfQMessageBox(text, caption, button, icon, defaultResult);
			}
            else
            {
                var wpfMessageBox = new QMessageBox(owner) { MessageTitle = { Text = caption }, MessageBlock = { Text = text } };
                wpfMessageBox.SetVisibility(button);
                wpfMessageBox.SetImage(icon);
                wpfMessageBox.SetDefaultResult(defaultResult);

                //Mappingがnullでなかったら
                if (mappings != null)
                {
                    //・・・ボタン等を日本語化
                    UpdateButtonContent(mappings, QMessageBoxResult.OK,     wpfMessageBox.btnOk);
                    // Only OK, Yes, No, Retry and Cancel are looked up, so YesToAll and NoToAll
                    // keep their XAML captions even if mappings holds keys for them.
                    UpdateButtonContent(mappings, QMessageBoxResult.Yes,    wpfMessageBox.btnYes);
                    UpdateButtonContent(mappings, QMessageBoxResult.No,     wpfMessageBox.btnNo);
                    UpdateButtonContent(mappings, QMessageBoxResult.Retry,  wpfMessageBox.btnRetry);
                    UpdateButtonContent(mappings, QMessageBoxResult.Cancel, wpfMessageBox.btnCancel);
                }
                wpfMessageBox.ShowDialog();
            }

			return _messageBoxResult;
		}

		#endregion

		#region UpdateButtonContent

		/// <summary>
		/// ボタンの文言を更新する
		/// </summary>
		/// <param name="mappings"></param>
		/// <param name="key"></param>
		/// <param name="button"></param>
		private static void UpdateButtonContent(Dictionary<QMessageBoxResult, string> mappings, QMessageBoxResult key, System.Windows.Controls.Button button)
		{
			//日本語対応
			if (mappings.ContainsKey(key))
			{
				// The key is checked first, so a partial dictionary is fine. For example, a
				// mapping of Cancel to "Stop" relabels only Cancel, and every other button keeps
				// its XAML text.
				button.Content = mappings[key];
			}
		}

		#endregion

		#region		ShowMessgeBox

		/// <summary>
		/// 引数に値をセットして、Messageboxを表示する
		/// </summary>
		/// <param name="text"></param>
		/// <param name="caption"></param>
		/// <param name="qButton"></param>
		/// <param name="qIcon"></param>
		/// <param name="qDefaultResult"></param>
		/// <returns></returns>
		public static QMessageBoxResult ShowMessageBoxInsteadOfQMessageBox(string text, string caption, QMessageBoxButton qButton, QMessageBoxImage qIcon, QMessageBoxResult qDefaultResult)
		{

            //本体が使用するMessageBoxへ置き換えて表示する
            System.Windows.MessageBoxButton button;
            // Sets the standard box cannot show are replaced: YesYesToAllNoNoToAll loses its "to
            // all" buttons and becomes YesNo, and any unlisted set, RetryCancel included, becomes
            // OKCancel.
            switch (qButton)
            {
                case QMessageBoxButton.OK:
                    button = System.Windows.MessageBoxButton.OK;
                    break;
                case QMessageBoxButton.YesNo:
                    button = System.Windows.MessageBoxButton.YesNo;
                    break;
                case QMessageBoxButton.YesYesToAllNoNoToAll:
                    button = System.Windows.MessageBoxButton.YesNo;
                    break;
                case QMessageBoxButton.YesNoCancel:
                    button = System.Windows.MessageBoxButton.YesNoCancel;
                    break;
                // So a RetryCancel request in fallback mode shows OK and Cancel, and pressing OK
                // returns OK rather than Retry.
                default:
                    button = System.Windows.MessageBoxButton.OKCancel;
                    break;
            }

            System.Windows.MessageBoxImage icon;
            // Icons map one to one; None and any unlisted value show no icon.
            switch (qIcon)
            {
                case QMessageBoxImage.Error:
                    icon = System.Windows.MessageBoxImage.Error;
                    break;
                case QMessageBoxImage.Information:
                    icon = System.Windows.MessageBoxImage.Information;
                    break;
                case QMessageBoxImage.Question:
                    icon = System.Windows.MessageBoxImage.Question;
                    break;
                case QMessageBoxImage.Warning:
                    icon = System.Windows.MessageBoxImage.Warning;
                    break;

                case QMessageBoxImage.None:
                default:
                    icon = System.Windows.MessageBoxImage.None;
                    break;
            }

			System.Windows.MessageBoxResult defaultResult;
			// Retry, YesToAll and NoToAll have no standard counterpart and fall into the default
			// branch as OK.
			switch (qDefaultResult)
			{
				case QMessageBoxResult.Cancel:
					defaultResult = System.Windows.MessageBoxResult.Cancel;
					break;
				case QMessageBoxResult.No:
					defaultResult = System.Windows.MessageBoxResult.No;
					break;
				case QMessageBoxResult.None:
					defaultResult = System.Windows.MessageBoxResult.None;
					break;
				case QMessageBoxResult.Yes:
					defaultResult = System.Windows.MessageBoxResult.Yes;
					break;

				case QMessageBoxResult.OK:
				default:
					defaultResult = System.Windows.MessageBoxResult.OK;
					break;
			}


            // The standard box is modal and is called here without an owner window, so this path
            // runs even when MainWindow is null; its return value is the only result this path
            // has.
            var result = System.Windows.MessageBox.Show(text, caption, button, icon, defaultResult);

            // The standard box returns only the values handled below or something that falls to
            // OK, so Retry, YesToAll and NoToAll never come out of this method.
            switch (result)
            {
                case System.Windows.MessageBoxResult.Cancel:
                    return QMessageBoxResult.Cancel;

                case System.Windows.MessageBoxResult.No:
                    return QMessageBoxResult.No;

                case System.Windows.MessageBoxResult.None:
                    return QMessageBoxResult.None;

                case System.Windows.MessageBoxResult.Yes:
                    return QMessageBoxResult.Yes;

                case System.Windows.MessageBoxResult.OK:
                default:
                    return QMessageBoxResult.OK;
            }
		}
		#endregion

		#region ボタン表示状態更新

		/// <summary>
		/// ボタンのデフォルト値を変更する
		/// </summary>
		/// <param name="defaultResult"></param>
		private void SetDefaultResult(QMessageBoxResult defaultResult)
		{
			// Values without a case, such as None, YesToAll or NoToAll, leave the IsDefault state
			// from SetVisibility unchanged. Each case clears the other four, so exactly one of OK,
			// Yes, No, Retry and Cancel stays default. YesToAll and NoToAll are never made
			// default, so they need no reset.
			switch (defaultResult)
			{
				case QMessageBoxResult.Yes:
					btnOk.IsDefault = false;
					btnCancel.IsDefault = false;

					btnYes.IsDefault = true;
					//Task2012携帯ページ指定が2職種情報問合せで、Enterがきかない？というので対応
					btnYes.Focus();

					btnNo.IsDefault = false;
					btnRetry.IsDefault = false;
					break;

				case QMessageBoxResult.No:
					btnOk.IsDefault = false;
					btnCancel.IsDefault = false;

					btnYes.IsDefault = false;
					//Task2012携帯ページ指定が2職種情報問合せで、Enterがきかない？というので対応
					btnNo.IsDefault = true;
					btnNo.Focus();

					btnRetry.IsDefault = false;
					break;

				// With Cancel as default, Enter ends the dialog with Cancel, the same as Esc where
				// IsCancel is set.
				case QMessageBoxResult.Cancel:
					btnOk.IsDefault = false;
					btnCancel.IsDefault = true;
					//Task2012携帯ページ指定が2職種情報問合せで、Enterがきかない？というので対応
					btnCancel.Focus();

					btnYes.IsDefault = false;
					btnNo.IsDefault = false;
					btnRetry.IsDefault = false;
					break;

				case QMessageBoxResult.OK:
					btnOk.IsDefault = true;
					//Task2012携帯ページ指定が2職種情報問合せで、Enterがきかない？というので対応
					btnOk.Focus();

					btnCancel.IsDefault = false;
					btnYes.IsDefault = false;
					btnNo.IsDefault = false;
					btnRetry.IsDefault = false;
					break;
				// Retry is the only default that SetVisibility's RetryCancel case already chooses,
				// so this branch mainly adds the focus and clears the other buttons.
				case QMessageBoxResult.Retry:
					btnOk.IsDefault = false;
					btnCancel.IsDefault = false;
					btnYes.IsDefault = false;

					btnNo.IsDefault = false;
					btnRetry.IsDefault = true;
					//Task2012携帯ページ指定が2職種情報問合せで、Enterがきかない？というので対応
					btnRetry.Focus();
					break;
			}
		}

		/// <summary>
		/// Messagebox上の画像を変更する
		/// </summary>
		/// <param name="image"></param>
		private void SetImage(QMessageBoxImage image)
		{
			const string errorIcon = @"Images\Error.png";
			const string warningIcon = @"Images\Warning.png";
			const string questionIcon = @"Images\Question.png";
			const string infoIcon = @"Images\Information.png";
			// Each icon is a new BitmapImage built from a relative Uri; None and any other value
			// keep the XAML state of no image source.
			switch (image)
			{
				//エラー
				case QMessageBoxImage.Error:
					MessageImage.Source = new BitmapImage(new Uri(errorIcon, UriKind.Relative));
					break;
					//警告
				case QMessageBoxImage.Warning:
					MessageImage.Source = new BitmapImage(new Uri(warningIcon, UriKind.Relative));
					break;
					//質問
				case QMessageBoxImage.Question:
					MessageImage.Source = new BitmapImage(new Uri(questionIcon, UriKind.Relative));
					break;
					//情報
				case QMessageBoxImage.Information:
					MessageImage.Source = new BitmapImage(new Uri(infoIcon, UriKind.Relative));
					break;
			}
		}

		/// <summary>
		/// ボタンの表示状態を変更する
		/// </summary>
		/// <param name="button">表示するボタン</param>
		private void SetVisibility(QMessageBoxButton button)
		{
			// Every case sets the Visibility of all seven buttons and the SharedSizeGroup of all
			// seven columns. Values without a case leave the XAML state, in which all seven
			// buttons are visible and no column shares a size.
			switch (button)
			{
				#region OKボタンのみ

				case QMessageBoxButton.OK:
					btnOk.Visibility = Visibility.Visible;
					btnOk.IsDefault = true;
					btnCancel.Visibility = Visibility.Hidden;
					btnYes.Visibility = Visibility.Hidden;
					btnYesToAll.Visibility = Visibility.Hidden;
					btnNo.Visibility = Visibility.Hidden;
					btnNoToAll.Visibility = Visibility.Hidden;
					btnRetry.Visibility = Visibility.Hidden;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = "A";
					// Null takes a column out of group "A". The columns left in the group share
					// one width within the ButtonBar's shared-size scope, so in Yes/No/Cancel, for
					// example, all three buttons take the width of the widest caption.
					ColYes.SharedSizeGroup = null;
					ColYesToAll.SharedSizeGroup = null;
					ColNo.SharedSizeGroup = null;
					ColNoToAll.SharedSizeGroup = null;
					ColRetry.SharedSizeGroup = null;
					ColCancel.SharedSizeGroup = null;


					// The × button is hidden only for the sets without a visible Cancel (OK, YesNo
					// and YesYesToAllNoNoToAll). This matches WindowCloseCommand_Executed, which
					// allows a close only while Cancel is visible.
					new CloseButtonHider(this).Hide();
					break;

				#endregion

				#region OKボタンとCancelボタンのみ

				case QMessageBoxButton.OKCancel:
					btnOk.Visibility = Visibility.Visible;
					btnOk.IsDefault = true;
					btnCancel.Visibility = Visibility.Visible;
					// IsCancel makes Esc activate Cancel, so Esc goes through btnCancel_Click and
					// returns Cancel.
					btnCancel.IsCancel = true;
					btnYes.Visibility = Visibility.Hidden;
					btnYesToAll.Visibility = Visibility.Hidden;
					btnNo.Visibility = Visibility.Hidden;
					btnNoToAll.Visibility = Visibility.Hidden;
					btnRetry.Visibility = Visibility.Hidden;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = "A";
					ColYes.SharedSizeGroup = null;
					ColYesToAll.SharedSizeGroup = null;
					ColNo.SharedSizeGroup = null;
					ColNoToAll.SharedSizeGroup = null;
					ColRetry.SharedSizeGroup = null;
					ColCancel.SharedSizeGroup = "A";

					break;

				#endregion

				#region Yes/Noボタンのみ

				case QMessageBoxButton.YesNo:

					btnOk.Visibility = Visibility.Hidden;
					btnCancel.Visibility = Visibility.Hidden;

					btnYes.Visibility = Visibility.Visible;
					btnYes.IsDefault = true;
					btnYesToAll.Visibility = Visibility.Hidden;
					btnNo.Visibility = Visibility.Visible;
					btnNoToAll.Visibility = Visibility.Hidden;
					btnRetry.Visibility = Visibility.Hidden;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = null;
					ColYes.SharedSizeGroup = "A";
					ColYesToAll.SharedSizeGroup = null;
					ColNo.SharedSizeGroup = "A";
					ColNoToAll.SharedSizeGroup = null;
					ColRetry.SharedSizeGroup = null;
					ColCancel.SharedSizeGroup = null;



					new CloseButtonHider(this).Hide();

					break;

				#endregion

				#region Yes/No/Cancelボタンのみ

				case QMessageBoxButton.YesNoCancel:
					btnOk.Visibility = Visibility.Hidden;
					btnCancel.Visibility = Visibility.Visible;
					btnCancel.IsCancel = true;

					btnYes.Visibility = Visibility.Visible;
					btnYes.IsDefault = true;
					btnYesToAll.Visibility = Visibility.Hidden;
					btnNo.Visibility = Visibility.Visible;
					btnNoToAll.Visibility = Visibility.Hidden;
					btnRetry.Visibility = Visibility.Hidden;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = null;
					ColYes.SharedSizeGroup = "A";
					ColYesToAll.SharedSizeGroup = null;
					ColNo.SharedSizeGroup = "A";
					ColNoToAll.SharedSizeGroup = null;
					ColRetry.SharedSizeGroup = null;
					ColCancel.SharedSizeGroup = "A";

					break;

				#endregion

				#region Retry/Cancelボタンのみ

				case QMessageBoxButton.RetryCancel:
					btnOk.Visibility = Visibility.Hidden;
					btnCancel.Visibility = Visibility.Visible;
					btnCancel.IsCancel = true;

					btnYes.Visibility = Visibility.Hidden;
					btnYesToAll.Visibility = Visibility.Hidden;
					btnNo.Visibility = Visibility.Hidden;
					btnNoToAll.Visibility = Visibility.Hidden;
					btnRetry.Visibility = Visibility.Visible;
					// Retry is the default here, and Retry and Cancel share group "A", so both are
					// the same width.
					btnRetry.IsDefault = true;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = null;
					ColYes.SharedSizeGroup = null;
					ColYesToAll.SharedSizeGroup = null;
					ColNo.SharedSizeGroup = null;
					ColNoToAll.SharedSizeGroup = null;
					ColRetry.SharedSizeGroup = "A";
					ColCancel.SharedSizeGroup = "A";
					break;

				#endregion

				#region YesToAll/Yes/NoToAll/Noボタンのみ

				// All four choices share one width, so the longer "to All" captions also widen the
				// Yes and No buttons to match.
				case QMessageBoxButton.YesYesToAllNoNoToAll:
					btnOk.Visibility = Visibility.Hidden;
					btnCancel.Visibility = Visibility.Hidden;

					btnYes.Visibility = Visibility.Visible;
					btnYes.IsDefault = true;
					btnYesToAll.Visibility = Visibility.Visible;
					btnNo.Visibility = Visibility.Visible;
					btnNoToAll.Visibility = Visibility.Visible;
					btnRetry.Visibility = Visibility.Hidden;

					//Button間の隙間を作らないため、A同士を同じ列にする
					ColOk.SharedSizeGroup = null;
					ColYes.SharedSizeGroup = "A";
					ColYesToAll.SharedSizeGroup = "A";
					ColNo.SharedSizeGroup = "A";
					ColNoToAll.SharedSizeGroup = "A";
					ColRetry.SharedSizeGroup = null;
					ColCancel.SharedSizeGroup = null;

					new CloseButtonHider(this).Hide();

					break;

				#endregion
			}
		}

		#endregion

		#region ウィンドウクローズ時、返す戻り値変更

	    /// <summary>
	    /// Runs however the dialog was closed. Setting Owner to null removes the dialog from the
	    /// owner's OwnedWindows, and the cursor refresh undoes the Arrow set in MouseEnter even
	    /// when MouseLeave never fires for the closed window.
	    /// </summary>
	    private void WpfMessageBox_Closed(object sender, EventArgs e)
	    {
            //ここすっごく大事
            Owner = null;
            OverrideCursor.Refresh();
	    }

		#endregion

		#region ウィンドウロード時、返す戻り値を変更

		private void WpfMessageBox_Loaded(object sender, RoutedEventArgs e)
		{
            // Reset on every load so that a value left by an earlier dialog cannot leak out. A
            // close that clicks no button, such as the × button or the Close command, therefore
            // returns None.
            _messageBoxResult = QMessageBoxResult.None;
		}
		#endregion

		#region OnMouseEnter   OnMouseLeave   カーソル

		/// <summary>
		/// 親Windowでカーソルの表示を制御している
		/// カーソルの管理をやめてしまうと一瞬カーソルがぱたぱたするので、非常に見苦しくて、
		/// QSPIII上では管理している。それをResetしてやる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>

		private void WpfMessageBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Mouse.OverrideCursor applies to the whole application, so the arrow replaces any
			// cursor the owner forced, for example a wait cursor, while the pointer is over this
			// dialog.
			Mouse.OverrideCursor = Cursors.Arrow;
		}
		/// <summary>
		/// MouseEnterの逆
		/// カーソルを親に合わせてリフレッシュ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WpfMessageBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Hands cursor control back to the shared OverrideCursor helper when the pointer
			// leaves the dialog.
			OverrideCursor.Refresh();
		}
		#endregion

		#region 各ボタンがクリックされた場合に返す値を変更

		/// <summary>
		/// 「キャンセル」「×キー操作」「Escキー操作」を押されたときに、「キャンセル」を返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.Cancel;
			// Setting DialogResult to either true or false closes a window opened with ShowDialog.
			// Which one applies depends on the enum member's numeric value, and Show ignores it
			// and returns the static field.
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「いいえ」を押されたときに、「いいえ」返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.No;
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「OK」を押されたときに、「OK」返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.OK;
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「はい」を押されたときに、「はい」を返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.Yes;
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「リトライ」を押されたときに、「リトライ」を返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRetry_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.Retry;
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「全部はい」を押されたときに、「全部はい」を返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnYesToAll_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.YesToAll;
			// YesToAll and NoToAll can come only from this dialog, because the fallback box has no
			// such buttons.
			DialogResult = _messageBoxResult > 0;
		}

		/// <summary>
		/// 「全部、いいえ」を押されたときに、「全部、いいえ」を返す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnNoToAll_Click(object sender, RoutedEventArgs e)
		{
			_messageBoxResult = QMessageBoxResult.NoToAll;
			DialogResult = _messageBoxResult > 0;
		}
		#endregion

		#region     Ctrl + F4, Alt+F4を動作しないようにしている

		/// <summary>
		/// 　ウィンドウを閉じるコマンドが実行されたか
		/// Ctrl + F4, Alt+F4で動作しないようにしているので、何か行動しても、Executedしない。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WindowCloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            // ApplicationCommands.Close closes the dialog only while Cancel is visible, so sets
            // that need an explicit answer ignore it. A close here leaves the None set in Loaded
            // as the result.
            if (btnCancel.Visibility == System.Windows.Visibility.Visible)
            {
                Close();
            }
        }
		#endregion

		#endregion
	
	}
}
