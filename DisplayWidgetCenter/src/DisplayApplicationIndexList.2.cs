/*
 * One bool per display application mode, named by hex index and grouped by comments into
 * categories; there is no logic, all flags default to false, and DisplayVariables keeps one such
 * set plus a list of them.
 */
namespace DisplayWidgetCenter
{
    /// <summary>
    /// Fields jump from Index0B to Index0E and from Index14 to Index16, so there are no fields for
    /// 0C, 0D or 15.
    /// </summary>
    public class DisplayApplicationIndexList
    {
        // Gaming
        public bool Index01;
        public bool Index02;
        public bool Index03;
        public bool Index04;

        // Scenery
        public bool Index05;
        public bool Index06;
        public bool Index07;

        // Office
        public bool Index08;
        public bool Index09;

        // Photography
        public bool Index0A;
        public bool Index0B;

        // Vivid
        public bool Index0E;
        public bool Index0F;

        // Manual
        public bool Index10;
        public bool Index11;
        public bool Index12;

        // SPLENDID-Scenery
        public bool Index13;
        public bool Index14;
        public bool Index16;
        public bool Index17;

        // SPLENDID-Office
        public bool Index18;
        public bool Index19;
        public bool Index1A;
        public bool Index1B;
        public bool Index1C;
        public bool Index1D;
        public bool Index1E;
        public bool Index1F;
        public bool Index20;
    }
}
