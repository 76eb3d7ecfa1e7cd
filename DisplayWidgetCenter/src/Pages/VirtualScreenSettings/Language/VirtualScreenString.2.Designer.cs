namespace DisplayWidgetCenter.Pages.VirtualScreenSettings.Language {
    using System;
    
    
    /// <summary>
    ///   一個強型別的資源類別，用於尋找當地語系化的字串等等。
    /// </summary>
    // 這個類別是自動利用 StronglyTypedResourceBuilder
    // 類別透過類似 ResGen 或 Visual Studio 的工具來產生。
    // 若要加入或移除member，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (使用 /str 引數)，或重建您的 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class VirtualScreenString {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal VirtualScreenString() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取的 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DisplayWidgetCenter.Pages.VirtualScreenSettings.Language.VirtualScreenString", typeof(VirtualScreenString).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Add_String {
            get {
                return ResourceManager.GetString("Add_String", resourceCulture);
            }
        }
        
        public static string Apply_String {
            get {
                return ResourceManager.GetString("Apply_String", resourceCulture);
            }
        }
        
        public static string Custom1Mode_String {
            get {
                return ResourceManager.GetString("Custom1Mode_String", resourceCulture);
            }
        }
        
        public static string Custom1ModeSettings_String {
            get {
                return ResourceManager.GetString("Custom1ModeSettings_String", resourceCulture);
            }
        }
        
        public static string Custom2Mode_String {
            get {
                return ResourceManager.GetString("Custom2Mode_String", resourceCulture);
            }
        }
        
        public static string Custom2ModeSettings_String {
            get {
                return ResourceManager.GetString("Custom2ModeSettings_String", resourceCulture);
            }
        }
        
        public static string ExtendMode_String {
            get {
                return ResourceManager.GetString("ExtendMode_String", resourceCulture);
            }
        }
        
        public static string ExtendModeDescript_String {
            get {
                return ResourceManager.GetString("ExtendModeDescript_String", resourceCulture);
            }
        }
        
        public static string ExtendModeSettings_String {
            get {
                return ResourceManager.GetString("ExtendModeSettings_String", resourceCulture);
            }
        }
        
        public static string FPSMode_String {
            get {
                return ResourceManager.GetString("FPSMode_String", resourceCulture);
            }
        }
        
        public static string GameMode_String {
            get {
                return ResourceManager.GetString("GameMode_String", resourceCulture);
            }
        }
        
        public static string GameModeSettings_String {
            get {
                return ResourceManager.GetString("GameModeSettings_String", resourceCulture);
            }
        }
        
        public static string Identify_String {
            get {
                return ResourceManager.GetString("Identify_String", resourceCulture);
            }
        }
        
        public static string MainScreen_String {
            get {
                return ResourceManager.GetString("MainScreen_String", resourceCulture);
            }
        }
        
        public static string OpenSystemSettings_String {
            get {
                return ResourceManager.GetString("OpenSystemSettings_String", resourceCulture);
            }
        }
        
        public static string Preview_String {
            get {
                return ResourceManager.GetString("Preview_String", resourceCulture);
            }
        }
        
        public static string UnlimitedMode_String {
            get {
                return ResourceManager.GetString("UnlimitedMode_String", resourceCulture);
            }
        }
        
        public static string UnlimitedModeSettings_String {
            get {
                return ResourceManager.GetString("UnlimitedModeSettings_String", resourceCulture);
            }
        }
        
        public static string WorkMode_String {
            get {
                return ResourceManager.GetString("WorkMode_String", resourceCulture);
            }
        }
        
        public static string WorkModeSettings_String {
            get {
                return ResourceManager.GetString("WorkModeSettings_String", resourceCulture);
            }
        }
    }
}
