/*
 * A preview frame that the parent moves in physical screen pixels and that the user can drag with
 * the left mouse button. Extended styles set once its handle exists keep it from being activated
 * and out of the taskbar. A drag raises DragStarted and then blocks in DragMove until the button
 * is released. It then reports the final physical rectangle through DragCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace DisplayWidgetCenter;

/// <summary>
/// PIPDragPreviewWindow.xaml の相互作用ロジック
/// </summary>
public partial class PIPDragPreviewWindow : Window
{
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(IntPtr hwnd, int index);

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;

    /// <summary>
    /// True only while DragMove is running; further mouse-downs during that time are ignored.
    /// </summary>
    public bool IsDragging { get; private set; } = false;

    // DragMove() 開始通知（親ウィンドウは取得ボタン無効化・既存の追従Timer停止に使用）
    public event EventHandler? DragStarted;

    // 離した瞬間まで物理座標から親ウィンドウ座標へ逆変換できないため、ドロップ時に親ウィンドウへ物理座標を返す
    public event EventHandler<Rect>? DragCompleted;

    /// <summary>
    /// Zero until Window_SourceInitialized runs; ShowPreview does nothing while it is zero.
    /// </summary>
    private IntPtr selfHandle = IntPtr.Zero;
    public PIPDragPreviewWindow()
    {
        InitializeComponent();
    }

    private void Window_SourceInitialized(object? sender, EventArgs e)
    {
		// SourceInitialized後にWS_EX_TOOLWINDOW,WS_EX_NOACTIVATE追加でタスクバー/タスクやスイッチボタン非表示
		selfHandle = new WindowInteropHelper(this).Handle;
		int estyle = GetWindowLong(selfHandle, GWL_EXSTYLE);
		SetWindowLong(selfHandle, GWL_EXSTYLE, estyle | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW);
	}

    // プレビュー枠の移動・表示。Visibility切替・MoveWindowはウィンドウホットパスなので対象ウィンドウだけに絞る(OCP-BR-020)
    public void ShowPreview(Rect physicalRect)
    {
        if (selfHandle == IntPtr.Zero)
        {
            return;
        }
        if (Visibility != Visibility.Visible)
        {
            Visibility = Visibility.Visible;
        }
        // Coordinates are truncated to whole pixels, e.g. a Left of 10.7 becomes 10.
        WindowController.MoveWindow(selfHandle, (int)physicalRect.Left, (int)physicalRect.Top, (int)physicalRect.Width, (int)physicalRect.Height, true);
    }

    public void HidePreview()
    {
        Visibility = Visibility.Hidden;
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (IsDragging)
        {
            return;
        }

        IsDragging = true;
        DragStarted?.Invoke(this, EventArgs.Empty);

        try
        {
            // ウィンドウにフォーカスが無い場合MouseDownでDragMoveできないことがあるので、MouseDown中に自前でドラッグ可能ウィンドウに切り替えてボタンを離すまでブロックする
            DragMove();
        }
        catch (InvalidOperationException ex)
        {
            // マウスボタンが押されていない状態でDragMoveすると例外が出るので、ログに残して続行する
            Serilog.Log.Warning("[DisplayWidgetCenter::PIPDragPreviewWindow] DragMove failed: " + ex.Message);
        }
        finally
        {
            // Reset in finally so that a failed DragMove still allows the next drag.
            IsDragging = false;
        }

        // Rect.Empty is sent when the final window rectangle cannot be read, so subscribers must
        // check IsEmpty.
        Rect resultRect = Rect.Empty;
        if (WindowController.GetWindowRect(selfHandle, out var finalRect))
        {
            // Converts edges to a size, e.g. Left 100 and Right 400 give a width of 300.
            resultRect = new Rect(finalRect.Left, finalRect.Top, finalRect.Right - finalRect.Left, finalRect.Bottom - finalRect.Top);
        }

        DragCompleted?.Invoke(this, resultRect);
    }
}
