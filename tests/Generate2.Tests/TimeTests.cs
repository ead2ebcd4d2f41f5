/*
 * Exercises the time library: conversions between instrument, PC and common time, the offsets
 * behind them, and the process-wide TimeReference. TimeConverter is tested on a hand-made offset
 * table. The TimeProvider tests register originators whose handlers report time pairs, and call
 * TimeReference.SNTPUpdate to control when the 1 s timer rounds run and when SNTP expires. Because
 * this state is shared, the class defines the non-parallel TimeReference collection and joins it,
 * and NSHTests joins it as well.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// Time library. TimeReference is process-wide, so these run alone, one by one.
    /// </summary>
    [CollectionDefinition("TimeReference", DisableParallelization = true)]
    [Collection("TimeReference")]
    public class TimeTests
    {
        /// <summary>
        /// With this offset, PC time t lines up with common time m_pcOffset + t in the provider
        /// tests.
        /// </summary>
        private static readonly long m_pcOffset = PCInstrumentTime.InitialCommonTimeOffsetTicks;

        [Fact]
        public void TimeConverterConvertsThroughOffsetTable()
        {
            // Offsets are keyed by originator, and common time is instrument time plus the offset.
            // So 100 on originator 7 gives 600, and PC time (originator 1) 100 gives 1100.
            var tc = new TimeConverter { TimeOffsets = new Dictionary<long, long> { { 1, 1000 }, { 7, 500 }, { 9, long.MinValue } } };
            Assert.Equal(600, tc.ConvertToCommonTime(new InstrumentTime(100, 7)).Ticks);
            Assert.Equal(1100, tc.ConvertToCommonTime(new PCInstrumentTime(100)).Ticks);
            // Converting to originator 7 subtracts 500: 600 becomes 100. An originator-0
            // instrument time is treated like common time.
            Assert.Equal(new InstrumentTime(100, 7), tc.ConvertToInstrumentTime(new InstrumentTime(600, 0), 7));
            Assert.Equal(new InstrumentTime(100, 7), tc.ConvertToInstrumentTime(new CommonTime(600), 7));
            // PC -400 plus 1000 is common 600, and minus 500 gives 100 on originator 7. The next
            // line runs the same path backwards.
            Assert.Equal(new InstrumentTime(100, 7), tc.ConvertToInstrumentTime(new PCInstrumentTime(-400), 7));
            Assert.Equal(-400, tc.ConvertToPCInstrumentTime(new InstrumentTime(100, 7)).Ticks);
            // A time with originator -1 comes back unchanged rather than being converted.
            Assert.Equal(new InstrumentTime(5, -1), tc.ConvertToInstrumentTime(new InstrumentTime(5, -1), 7));
            // 8 has no offset, 9 an unusable one.
            Assert.Equal(CommonTime.MinValue, tc.ConvertToCommonTime(new InstrumentTime(5, 8)));
            Assert.Equal(InstrumentTime.MinValue, tc.ConvertToInstrumentTime(new InstrumentTime(5, 9), 7));
            Assert.Equal(PCInstrumentTime.MinValue, tc.ConvertToPCInstrumentTime(new InstrumentTime(5, 8)));
        }

        [Fact]
        public void TimeProviderConvertsThroughOverriddenOffsets()
        {
            var tp = new TimeProvider();
            TimeReference.SNTPUpdate(m_pcOffset, 600); // holds off the 1 s timer's rounds for 10 s
            // PC 100 and instrument 7's 50 are both common time m_pcOffset + 100.
            tp.OverrideCommonTime(new PCInstrumentTime(100), 7, new InstrumentTime(50, 7), new CommonTime(m_pcOffset + 100));
            // The override gives originator 7 an offset of m_pcOffset + 50, so instrument 100
            // becomes m_pcOffset + 150.
            Assert.Equal(m_pcOffset + 150, tp.ConvertToCommonTime(new InstrumentTime(100, 7)).Ticks);
            // PC 200 is common m_pcOffset + 200, which is instrument 150 on originator 7.
            Assert.Equal(new InstrumentTime(150, 7), tp.ConvertToInstrumentTime(new PCInstrumentTime(200), 7));
            Assert.Equal(200, tp.ConvertToPCInstrumentTime(new CommonTime(m_pcOffset + 200)).Ticks);
            // Originator 8 has no offset, so the conversion gives MinValue.
            Assert.Equal(InstrumentTime.MinValue, tp.ConvertToInstrumentTime(new CommonTime(m_pcOffset), 8));
        }

        [Fact]
        public void OffsetRoundTakesTheTimeTheOriginatorReports()
        {
            var tp = new TimeProvider();
            // The handler reports instrument 5000 at common m_pcOffset + 9000, an offset of
            // m_pcOffset + 4000.
            RequestTimeOffsetFromTimeOriginatorDelegate answer = () => tp.NewTimeOffsetHandler(77, new InstrumentTime(5000, 77),
                new CommonTime(m_pcOffset + 9000), InstrumentTime.MinValue, false, null);
            tp.RegisterTimeOriginator(77, answer);
            try
            {
                // Registering the same originator a second time throws ArgumentException.
                Assert.Throws<ArgumentException>(() => tp.RegisterTimeOriginator(77, answer));
                TimeReference.SNTPUpdate(m_pcOffset, 600);
                // With the reported offset, 5100 + 4000 gives m_pcOffset + 9100. The PC time 9100
                // maps back to 5100.
                Assert.Equal(m_pcOffset + 9100, tp.ConvertToCommonTime(new InstrumentTime(5100, 77)).Ticks);
                Assert.Equal(new InstrumentTime(5100, 77), tp.ConvertToInstrumentTime(new PCInstrumentTime(9100), 77));
            }
            finally
            {
                // Deregistering in finally keeps originator 77 from answering rounds in later
                // tests.
                tp.DeregisterTimeOriginator(77);
            }
        }

        [Fact]
        public void TimerRoundTakesTheOriginatorsNewOffset()
        {
            var tp = new TimeProvider();
            int asked = 0;
            // Round 1 reports common 9000 for instrument 5000, later rounds 9500.
            tp.RegisterTimeOriginator(78, () => tp.NewTimeOffsetHandler(78, new InstrumentTime(5000, 78),
                new CommonTime(m_pcOffset + (Interlocked.Increment(ref asked) == 1 ? 9000 : 9500)), InstrumentTime.MinValue, false, null));
            try
            {
                // Timer rounds (1 s) begin 10 s after the last SNTP update; the third request follows two whole rounds.
                Assert.True(SpinWait.SpinUntil(() => asked >= 3, 20000));
                // The later answer's offset is 9500 - 5000 = 4500, so 5100 gives m_pcOffset +
                // 9600. This shows it replaced the first answer.
                Assert.Equal(m_pcOffset + 9600, tp.ConvertToCommonTime(new InstrumentTime(5100, 78)).Ticks);
            }
            finally
            {
                tp.DeregisterTimeOriginator(78);
            }
        }

        [Fact]
        public void TimeSourceFollowsPrioritiesAndExpiry()
        {
            var tp = new TimeProvider { HaveNshOrEsh = false };
            tp.SetTimeSource(ETimeSource.UTC);
            tp.SetTimeSource(ETimeSource.UTCExpired);
            tp.SetTimeSource(ETimeSource.PTP);
            // UTC stays in place when UTCExpired and then PTP are set after it.
            Assert.Equal(ETimeSource.UTC, tp.TimeSource);
            tp.SetTimeSource(ETimeSource.SNTP);
            tp.SetTimeSource(ETimeSource.PTP);
            // SNTP replaces UTC, but PTP set afterwards does not replace SNTP.
            Assert.Equal(ETimeSource.SNTP, tp.TimeSource);
            // SNTP now expires at once; UTC expires after 3 s, then the getter's Unknown takes over.
            TimeReference.SNTPUpdate(m_pcOffset, 0);
            Assert.Equal(ETimeSource.SNTP, tp.TimeSource);
            Thread.Sleep(3100);
            Assert.Equal(ETimeSource.Unknown, tp.TimeSource);
            tp.SetTimeSource(ETimeSource.UTCExpired);
            // Once the source is Unknown, setting UTCExpired takes effect.
            Assert.Equal(ETimeSource.UTCExpired, tp.TimeSource);
            // A fresh SNTP update leaves TimeReference with current SNTP time for the tests that
            // follow.
            TimeReference.SNTPUpdate(m_pcOffset, 600);
        }

        [Fact]
        public void TimeIsStableWithoutNshOrWithRecentNshSync()
        {
            var tp = new TimeProvider { HaveNshOrEsh = false };
            try
            {
                Assert.True(tp.IsTimeStable());
                tp.HaveNshOrEsh = true;
                // With a hub flagged but no sync received yet, time is not stable.
                Assert.False(tp.IsTimeStable());
                tp.NshOrEshSyncReceived();
                tp.SetNshSyncStatusUtc(true);
                Assert.True(tp.IsTimeStable() && tp.IsNshOrEshTimeStable());
                // Reporting the hub's sync as UTC also sets the provider's time source to UTC.
                Assert.Equal(ETimeSource.UTC, tp.TimeSource);
            }
            finally
            {
                tp.HaveNshOrEsh = false;
            }
        }

        [Fact]
        public void PCTimeCountsTicksAndSaturates()
        {
            PCInstrumentTime start = PCInstrumentTime.Now;
            Thread.Sleep(100);
            Assert.InRange((PCInstrumentTime.Now - start).TotalMilliseconds, 90, 1000);
            // Arithmetic saturates: adding beyond MaxValue stays at MaxValue, and subtracting
            // below MinValue stays at MinValue.
            Assert.Equal(PCInstrumentTime.MaxValue, PCInstrumentTime.MaxValue + TimeSpan.FromSeconds(60));
            Assert.Equal(PCInstrumentTime.MinValue, PCInstrumentTime.MinValue - TimeSpan.FromSeconds(60));
            // The full span saturates to TimeSpan.MaxValue instead of overflowing.
            Assert.Equal(TimeSpan.MaxValue, PCInstrumentTime.MaxValue - PCInstrumentTime.MinValue);
        }

        [Fact]
        public void ExplicitCastTakesBackOnlyPCTime()
        {
            InstrumentTime pc = new PCInstrumentTime(42);
            // PC time is an InstrumentTime with originator 1, which the explicit cast back
            // requires.
            Assert.Equal(1, pc.Originator);
            Assert.Equal(42, ((PCInstrumentTime)pc).Ticks);
            // MinValue casts to PC MinValue, while another originator throws InvalidCastException.
            Assert.Equal(PCInstrumentTime.MinValue, (PCInstrumentTime)InstrumentTime.MinValue);
            Assert.Throws<InvalidCastException>(() => (PCInstrumentTime)new InstrumentTime(42, 7));
        }

        [Fact]
        public void ApproximateTimeIsMarkedValidOnACopyOfMinValue()
        {
            CommonTime approx = new TimeConverter().GetApproximateCommonTime();
            Assert.True(approx.IsValid);
            // Equality holds although only the approximate copy is valid, so comparing CommonTime
            // values ignores IsValid.
            Assert.Equal(CommonTime.MinValue, approx);
            Assert.False(CommonTime.MinValue.IsValid);
            Assert.True(new CommonTime(DateTime.UtcNow).IsValid);
        }
    }
}
