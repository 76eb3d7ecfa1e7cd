/*
 * One bool per color temperature preset, grouped by comments into user-defined and preset-mode
 * temperatures; plain fields default to false, and DisplayVariables holds one single set plus a
 * list of them.
 */
namespace DisplayWidgetCenter
{
    public class ColorPresetIndexList
    {
        // User-define CT
        public bool ct4000K;
        public bool ct5000K;
        public bool ct6500K_Warm;
        public bool ct7500K_Normal;
        public bool ct8200K;
        public bool ct9300K_Cool;
        public bool ct10000K;

        public bool ctUser1;

        // preset mode CT
        public bool ct5500K;
        public bool ct6000K;
        public bool ct7000K;
        public bool ct8000K;
        public bool ct6308K_P3;
        public bool ct12000K;
        public bool ctMModel;
    }
}
