namespace DisplayWidgetCenter.Pages.SpatialScreenSettings.Language {
    /// <summary>
    ///   一個強型別的資源類別，用於尋找當地語系化的字串等等。
    /// </summary>
    // 這個類別是自動利用 StronglyTypedResourceBuilder
    // 類別透過類似 ResGen 或 Visual Studio 的工具來產生。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (使用 /str 選項)，或重建您的 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SpatialScreenString {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SpatialScreenString() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取的 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DisplayWidgetCenter.Pages.SpatialScreenSettings.Language.SpatialScreenString", typeof(SpatialScreenString).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對象是所有
        ///   使用這個強型別資源類別的資源查閱。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Apply_String {
            get {
                return ResourceManager.GetString("Apply_String", resourceCulture);
            }
        }
        
        internal static string AudioProtocolDescripte_String {
            get {
                return ResourceManager.GetString("AudioProtocolDescripte_String", resourceCulture);
            }
        }
        
        internal static string AudioProtocolTitle_String {
            get {
                return ResourceManager.GetString("AudioProtocolTitle_String", resourceCulture);
            }
        }
        
        internal static string AutoTransparancy_String {
            get {
                return ResourceManager.GetString("AutoTransparancy_String", resourceCulture);
            }
        }
        
        internal static string Brightness_String {
            get {
                return ResourceManager.GetString("Brightness_String", resourceCulture);
            }
        }
        
        internal static string BrightnessDescript_String {
            get {
                return ResourceManager.GetString("BrightnessDescript_String", resourceCulture);
            }
        }
        
        internal static string ColorTemperature_String {
            get {
                return ResourceManager.GetString("ColorTemperature_String", resourceCulture);
            }
        }
        
        internal static string ColorTemperatureDescript_String {
            get {
                return ResourceManager.GetString("ColorTemperatureDescript_String", resourceCulture);
            }
        }
        
        internal static string ElectrochromicDimming_String {
            get {
                return ResourceManager.GetString("ElectrochromicDimming_String", resourceCulture);
            }
        }
        
        internal static string ElectrochromicDimmingDescript_String {
            get {
                return ResourceManager.GetString("ElectrochromicDimmingDescript_String", resourceCulture);
            }
        }
        
        internal static string Enhanced_String {
            get {
                return ResourceManager.GetString("Enhanced_String", resourceCulture);
            }
        }
        
        internal static string Extreme_String {
            get {
                return ResourceManager.GetString("Extreme_String", resourceCulture);
            }
        }
        
        internal static string FrameRateBoostDescripte_String {
            get {
                return ResourceManager.GetString("FrameRateBoostDescripte_String", resourceCulture);
            }
        }
        
        internal static string FrameRateBoostTitle_String {
            get {
                return ResourceManager.GetString("FrameRateBoostTitle_String", resourceCulture);
            }
        }
        
        internal static string FullSBS_String {
            get {
                return ResourceManager.GetString("FullSBS_String", resourceCulture);
            }
        }
        
        internal static string HalfSBS_String {
            get {
                return ResourceManager.GetString("HalfSBS_String", resourceCulture);
            }
        }
        
        internal static string IncreaseBrightness_String {
            get {
                return ResourceManager.GetString("IncreaseBrightness_String", resourceCulture);
            }
        }
        
        internal static string IncreaseBrightnessDescript_String {
            get {
                return ResourceManager.GetString("IncreaseBrightnessDescript_String", resourceCulture);
            }
        }
        
        internal static string InstallXRealSDK_String {
            get {
                return ResourceManager.GetString("InstallXRealSDK_String", resourceCulture);
            }
        }
        
        internal static string InstallXRealSDKMessage_String {
            get {
                return ResourceManager.GetString("InstallXRealSDKMessage_String", resourceCulture);
            }
        }
        
        internal static string Instant3D_String {
            get {
                return ResourceManager.GetString("Instant3D_String", resourceCulture);
            }
        }
        
        internal static string InstantTransparent_String {
            get {
                return ResourceManager.GetString("InstantTransparent_String", resourceCulture);
            }
        }
        
        internal static string IPDAdjustment_String {
            get {
                return ResourceManager.GetString("IPDAdjustment_String", resourceCulture);
            }
        }
        
        internal static string LeftSide_String {
            get {
                return ResourceManager.GetString("LeftSide_String", resourceCulture);
            }
        }
        
        internal static string Natural_String {
            get {
                return ResourceManager.GetString("Natural_String", resourceCulture);
            }
        }
        
        internal static string OFF_String {
            get {
                return ResourceManager.GetString("OFF_String", resourceCulture);
            }
        }
        
        internal static string OverclockingDescripte_String {
            get {
                return ResourceManager.GetString("OverclockingDescripte_String", resourceCulture);
            }
        }
        
        internal static string OverclockingTitle_String {
            get {
                return ResourceManager.GetString("OverclockingTitle_String", resourceCulture);
            }
        }
        
        internal static string RecheckSDKDownloadString {
            get {
                return ResourceManager.GetString("RecheckSDKDownloadString", resourceCulture);
            }
        }
        
        internal static string Reset_String {
            get {
                return ResourceManager.GetString("Reset_String", resourceCulture);
            }
        }
        
        internal static string RightSide_String {
            get {
                return ResourceManager.GetString("RightSide_String", resourceCulture);
            }
        }
        
        internal static string ScreenCenter_String {
            get {
                return ResourceManager.GetString("ScreenCenter_String", resourceCulture);
            }
        }
        
        internal static string ScreenDistance_String {
            get {
                return ResourceManager.GetString("ScreenDistance_String", resourceCulture);
            }
        }
        
        internal static string ScreenLeveling_String {
            get {
                return ResourceManager.GetString("ScreenLeveling_String", resourceCulture);
            }
        }
        
        internal static string ScreenLevelingX_String {
            get {
                return ResourceManager.GetString("ScreenLevelingX_String", resourceCulture);
            }
        }
        
        internal static string ScreenLevelingY_String {
            get {
                return ResourceManager.GetString("ScreenLevelingY_String", resourceCulture);
            }
        }
        
        internal static string ScreenLevelingZ_String {
            get {
                return ResourceManager.GetString("ScreenLevelingZ_String", resourceCulture);
            }
        }
        
        internal static string ScreenSize_String {
            get {
                return ResourceManager.GetString("ScreenSize_String", resourceCulture);
            }
        }
        
        internal static string SideView_String {
            get {
                return ResourceManager.GetString("SideView_String", resourceCulture);
            }
        }
        
        internal static string Soft_String {
            get {
                return ResourceManager.GetString("Soft_String", resourceCulture);
            }
        }
        
        internal static string SpatialLock_String {
            get {
                return ResourceManager.GetString("SpatialLock_String", resourceCulture);
            }
        }
        
        internal static string Stabilizer_String {
            get {
                return ResourceManager.GetString("Stabilizer_String", resourceCulture);
            }
        }
        
        internal static string TextOptimization_String {
            get {
                return ResourceManager.GetString("TextOptimization_String", resourceCulture);
            }
        }
        
        internal static string TextOptimizationDescript_String {
            get {
                return ResourceManager.GetString("TextOptimizationDescript_String", resourceCulture);
            }
        }
        
        internal static string ThreeD_String {
            get {
                return ResourceManager.GetString("ThreeD_String", resourceCulture);
            }
        }
        
        internal static string ThreeDEffect_String {
            get {
                return ResourceManager.GetString("ThreeDEffect_String", resourceCulture);
            }
        }
        
        internal static string UpdateVersion_String {
            get {
                return ResourceManager.GetString("UpdateVersion_String", resourceCulture);
            }
        }
        
        internal static string UpdateXRealSDKMessage_String {
            get {
                return ResourceManager.GetString("UpdateXRealSDKMessage_String", resourceCulture);
            }
        }
    }
}
