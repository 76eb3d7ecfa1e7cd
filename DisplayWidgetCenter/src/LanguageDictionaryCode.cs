namespace DisplayWidgetCenter
{
    /// <summary>
    /// The monitor's OSD language codes (VCP 0xCC, DeviceStatus.DeviceLanguageCode) that pages
    /// compare against, numbered as LanguageManager loads the dictionaries (6 Japanese, 7 Korean,
    /// 13 Simplified Chinese).
    /// </summary>
    public static class LanguageDictionaryCode
    {
        public enum LanguageCode : uint
        {
            JAPAN_JA = VCPLanguage.jp,
            KOREA_KO = VCPLanguage.ko,
            CHINA_ZH = VCPLanguage.zhs,
        }
    }
}
