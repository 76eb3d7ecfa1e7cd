/*
 * A plain set of public bool flags, one per color preset name. All of them start false and the
 * class has no logic, so other code must set them.
 */
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    public class ColorPresetIndexList
    {
        public bool ct4000K;
        public bool ct5000K;
        public bool ct6500K_Warm;
        public bool ct7500K_Normal;
        public bool ct8200K;
        public bool ct9300K_Cool;
        public bool ct10000K;
        public bool ctUser1;
        public bool ct5500K;
        public bool ct6000K;
        public bool ct7000K;
        public bool ct8000K;
        public bool ct6308K_P3;
        public bool ct12000K;
        public bool ctMModel;
    }
}
