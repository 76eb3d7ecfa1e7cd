using System;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// Correlated colour temperature by Robertson's method: the CIE 1960 (u, v) of the colour is
    /// placed between two of the tabulated isotemperature lines and the reciprocal temperature is
    /// interpolated between them.
    /// </summary>
    public static class ColorTemperatureCalculator
    {
        // Reciprocal temperatures of the isotemperature lines, in mireds (10^6 / K).
        private static readonly double[] Mireds =
        {
            0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 125, 150, 175, 200, 225,
            250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525, 550, 575, 600
        };

        // Where each isotemperature line crosses the Planckian locus (u, v) and its slope t.
        private static readonly UVT[] Lines =
        {
            new UVT { u = 0.18006, v = 0.26352, t = -0.24341 },
            new UVT { u = 0.18066, v = 0.26589, t = -0.25479 },
            new UVT { u = 0.18133, v = 0.26846, t = -0.26876 },
            new UVT { u = 0.18208, v = 0.27119, t = -0.28539 },
            new UVT { u = 0.18293, v = 0.27407, t = -0.30470 },
            new UVT { u = 0.18388, v = 0.27709, t = -0.32675 },
            new UVT { u = 0.18494, v = 0.28021, t = -0.35156 },
            new UVT { u = 0.18611, v = 0.28342, t = -0.37915 },
            new UVT { u = 0.18740, v = 0.28668, t = -0.40955 },
            new UVT { u = 0.18880, v = 0.28997, t = -0.44278 },
            new UVT { u = 0.19032, v = 0.29326, t = -0.47888 },
            new UVT { u = 0.19462, v = 0.30141, t = -0.58204 },
            new UVT { u = 0.19962, v = 0.30921, t = -0.70471 },
            new UVT { u = 0.20525, v = 0.31647, t = -0.84901 },
            new UVT { u = 0.21142, v = 0.32312, t = -1.0182 },
            new UVT { u = 0.21807, v = 0.32909, t = -1.2168 },
            new UVT { u = 0.22511, v = 0.33439, t = -1.4512 },
            new UVT { u = 0.23247, v = 0.33904, t = -1.7298 },
            new UVT { u = 0.24010, v = 0.34308, t = -2.0637 },
            new UVT { u = 0.24792, v = 0.34655, t = -2.4681 },
            new UVT { u = 0.25591, v = 0.34951, t = -2.9641 },
            new UVT { u = 0.26400, v = 0.35200, t = -3.5814 },
            new UVT { u = 0.27218, v = 0.35407, t = -4.3633 },
            new UVT { u = 0.28039, v = 0.35577, t = -5.3762 },
            new UVT { u = 0.28863, v = 0.35714, t = -6.7262 },
            new UVT { u = 0.29685, v = 0.35823, t = -8.5955 },
            new UVT { u = 0.30505, v = 0.35907, t = -11.324 },
            new UVT { u = 0.31320, v = 0.35968, t = -15.628 },
            new UVT { u = 0.32129, v = 0.36011, t = -23.325 },
            new UVT { u = 0.32931, v = 0.36038, t = -40.770 },
            new UVT { u = 0.33724, v = 0.36051, t = -116.45 },
        };

        /// <summary>
        /// Returns the correlated colour temperature in kelvin, rounded. Throws when X+15Y+3Z is
        /// not positive or the colour lies outside the table (below about 1667 K).
        /// </summary>
        public static int XYZtoCorColorTemp(double X, double Y, double Z)
        {
            double denominator = X + 15 * Y + 3 * Z;
            if (denominator <= 0)
            {
                throw new ArgumentException("The XYZ values have no chromaticity.");
            }
            double us = 4 * X / denominator;
            double vs = 6 * Y / denominator;

            // Signed distance from each line; the colour lies between the first two lines whose
            // distances differ in sign.
            double previous = 0;
            for (int i = 0; i < Lines.Length; i++)
            {
                double distance = ((vs - Lines[i].v) - Lines[i].t * (us - Lines[i].u)) / Math.Sqrt(1 + Lines[i].t * Lines[i].t);
                if (i > 0 && (distance < 0) != (previous < 0))
                {
                    double fraction = previous / (previous - distance);
                    double mired = Mireds[i - 1] + fraction * (Mireds[i] - Mireds[i - 1]);
                    return (int)Math.Round(1e6 / mired);
                }
                previous = distance;
            }
            throw new ArgumentOutOfRangeException(nameof(X), "The colour is outside the range of the isotemperature lines.");
        }
    }
}
