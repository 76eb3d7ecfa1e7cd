using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Drawing;
using Serilog;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// 표시 배율을 얻는 클래스
    /// </summary>
    public class GetDisplayScaling
    {
        // get display scaling with calculate physical device and logical device with Graphics class.
        // value: ScalingValue: 1.75 = 175%, 1.50 = 150%, 1.25 = 125%, 1.00 = 100% display scaling

        private const int DesktopVertRes = 117;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// 파라미터: lpPoint: 현재 스크린의 왼쪽 상단을 기준으로의 x,y좌표
        /// 반환: 성공하면 true, 실패하면 false
        /// https://learn.microsoft.com/ko-kr/windows/win32/api/winuser/nf-winuser-getcursorpos
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        /// <summary>
        /// Overwritten on every IsReScalerWindowSize call.
        /// </summary>
        public static double ScalingValue;

        /// <summary>
        /// 물리 화면 높이를 논리 작업 영역 높이로 나눈 배율
        /// </summary>
        /// <returns></returns>
        private static double GetScreenScalingFactor()
        {
            System.Drawing.Graphics g = null;
            IntPtr desktop = IntPtr.Zero;
            float ScreenScalingFactor = 1.0f;

            try
            {
                // A zero handle gives a Graphics for the whole desktop.
                g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                desktop = g.GetHdc();
                double logicalScreenHeight = System.Windows.SystemParameters.WorkArea.Height;
                int physicalScreenHeight = GetDeviceCaps(desktop, DesktopVertRes);
                // Physical rows divided by the WPF work-area height, which is in
                // device-independent units and leaves out the taskbar. For example, 1620 / 1040
                // gives about 1.56.
                ScreenScalingFactor = (float)physicalScreenHeight / (float)logicalScreenHeight;
                Log.Information("[DisplayWidgetCenter::GetScreenScalingFactor] PhysicalScreenHeight: " + physicalScreenHeight.ToString() + "  LogicalScreenHeight: " + logicalScreenHeight.ToString());
            }
            finally
            {
                if (desktop != IntPtr.Zero)
                {
                    // The device context must go back to the same Graphics before it is disposed,
                    // so this release has to come first.
                    g.ReleaseHdc(desktop);
                }

                if (g != null)
                {
                    g.Dispose();
                }
            }

            return ScreenScalingFactor;
        }

        /// <summary>
        /// 현재 마우스 커서가 프라이머리 화면에 있을경우
        /// </summary>
        /// <returns>primary screen(true) or sub secreen(false)</returns>
        private static bool IsPrimaryScreen()
        {
            System.Drawing.Point MousePosition;
            GetCursorPos(out MousePosition);

            // 서브모니터 또는 왼쪽 하단에 위치한 모니터를 말하는것
            if ( MousePosition.X > System.Windows.Forms.Screen.AllScreens[0].WorkingArea.Width
              || MousePosition.Y > System.Windows.Forms.Screen.AllScreens[0].WorkingArea.Height )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// overing 1960, 1100
        /// </summary>
        private static bool IsOverFullHD()
        {
            System.Drawing.Point screenResolution = new System.Drawing.Point();
            screenResolution.X = System.Windows.Forms.Screen.AllScreens[0].WorkingArea.Width;
            screenResolution.Y = System.Windows.Forms.Screen.AllScreens[0].WorkingArea.Height;
            // Both limits are strict, so a working area of exactly 1960 by 1100 still counts as
            // not over.
            if (screenResolution.X > 1960 || screenResolution.Y > 1100)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 시스템 배율과 해상도에 따라 리스케일러 창(WPF) 크기를 변경해야 하는지 판단합니다.
        /// </summary>
        /// <returns>창 크기 변경이 필요하면 true</returns>
        public static bool IsReScalerWindowSize()
        {
            ScalingValue = GetScreenScalingFactor();
            bool isPrimaryScreenAndOverFullHD = IsPrimaryScreen();

            // FullHD 이하 해상도에서 125% 이상의 시스템 배율을 가진 사용자들 리스케일러 창이 아래로 넘어가는 경우 해결
            if (ScalingValue >= 1.25 && IsOverFullHD() != true)
            {
                Log.Information("[DisplayWidgetCenter::IsReScalerWindowSize] Set ScalingValue >= 1.25");
                return true;
            }
            
            // 200% 이상의 시스템 배율을 가진 사용자들 리스케일러 창이 아래로 넘어가는 경우 해결
            // 4K에서도 200% OSD지원합니다.
            else if (ScalingValue >= 2)
            {
                Log.Information("[DisplayWidgetCenter::IsReScalerWindowSize] Set ScalingValue > 2");
                return true;
            }
            
            Log.Information("[DisplayWidgetCenter::IsReScalerWindowSize] Set Windows Size normal");
            return false;
        }
    }
}
