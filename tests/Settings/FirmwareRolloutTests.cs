using System.Linq;
using Xunit;

namespace DisplayWidgetCenter.Tests.Settings
{
    public class FirmwareRolloutTests
    {
        [Fact]
        public void AUnitOutsideTheFallbackGroupTriesItsOwnGroupFirst()
        {
            var candidates = DisplayFWUpdateManager.GenerateSameGroupThenFallbackCandidates(205, 10, 100, 1);

            Assert.Equal(Enumerable.Range(206, 10).Reverse().Concat(Enumerable.Range(106, 10).Reverse()), candidates);
            // A unit already in the fallback group gets only its own group's versions.
            Assert.Equal(Enumerable.Range(106, 10).Reverse(), DisplayFWUpdateManager.GenerateSameGroupThenFallbackCandidates(105, 10, 100, 1));
        }

        [Fact]
        public void TheSerialsLastDigitDelaysTheUpdateAndABadSerialWaitsAWeek()
        {
            int baseDays = DisplayFWUpdateManager.GetDelayDaysByRollingUpgradeRule("1230");

            Assert.Equal(baseDays + 7, DisplayFWUpdateManager.GetDelayDaysByRollingUpgradeRule("1237"));
            Assert.Equal(baseDays + 7, DisplayFWUpdateManager.GetDelayDaysByRollingUpgradeRule("AB12"));
        }
    }
}
