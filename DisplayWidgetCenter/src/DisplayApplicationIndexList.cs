/*
 * A mutable record of public bool flags named by hexadecimal index, used by DisplayVariables as
 * SplendidMode and as the SplendidModeList entries. Every flag starts false and nothing here sets
 * them. Because they are separate fields rather than an array, code cannot loop over them by
 * index; each one must be read or set by name.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    public class DisplayApplicationIndexList
    {
        public bool Index01;
        public bool Index02;
        public bool Index03;
        public bool Index04;
        public bool Index05;
        public bool Index06;
        public bool Index07;
        public bool Index08;
        public bool Index09;
        public bool Index0A;
        public bool Index0C;
        public bool Index0D;
        public bool Index0B;
        public bool Index0E;
        public bool Index0F;
        public bool Index10;
        public bool Index11;
        public bool Index12;
        public bool Index13;
        public bool Index14;
        public bool Index16;
        public bool Index17;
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
