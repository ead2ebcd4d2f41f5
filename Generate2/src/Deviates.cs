using System;

namespace Generate2
{
    /// <summary>
    /// Random deviates for the noise added to simulated values.
    /// </summary>
    public static class Deviates
    {
        private static readonly Random m_random = new Random();

        /// <summary>
        /// A normally distributed value of the given mean and standard deviation (Box-Muller).
        /// Safe to call from several timer threads at once.
        /// </summary>
        public static double GaussianDeviate(double dMean, double dStdDev)
        {
            double u1, u2;
            lock (m_random)
            {
                // 1 - NextDouble lies in (0, 1], so the logarithm stays finite.
                u1 = 1.0 - m_random.NextDouble();
                u2 = m_random.NextDouble();
            }
            return dMean + dStdDev * Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
        }
    }
}
