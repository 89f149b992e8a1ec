/*
 * Computes an in-place iterative radix-2 FFT of one size fixed at construction. The constructor
 * builds a bit-reversal table and cosine and sine tables once. PerformFFT scatters its input
 * through the reversal table into the output arrays, then runs butterfly stages of size 2, 4, …, n
 * that read the cosine and sine tables. GetPowerSpectrum runs a forward transform into two work
 * arrays owned by the instance and shared by all its calls.
 */
using System;

namespace Minolio.SoundProcessor.Model.AudioEngine.Primitives
{
    /// <summary>
    /// Radix-2 complex FFT of a fixed power-of-two size n.
    /// </summary>
    class MindFuckedFFT
    {
        readonly int n;
        readonly int[] reversed;
        readonly double[] cos;
        readonly double[] sin;
        readonly float[] real;
        readonly float[] imag;

        public MindFuckedFFT(int n)
        {
            this.n = n;
            int bits = 0;
            while ((1 << bits) < n) bits++;
            reversed = new int[n];
            // For n = 8 (bits = 3), index 1 (001) maps to 4 (100), and index 6 (110) maps to 3
            // (011).
            for (int i = 0; i < n; i++)
                for (int b = 0; b < bits; b++)
                    if ((i & (1 << b)) != 0) reversed[i] |= 1 << (bits - 1 - b);
            cos = new double[n / 2];
            sin = new double[n / 2];
            // A stage of size s reads entry k·n/s, which is the angle 2πk/s: for n = 8 and s = 4,
            // k = 1 reads entry 2, a quarter turn.
            for (int k = 0; k < n / 2; k++)
            {
                cos[k] = Math.Cos(2 * Math.PI * k / n);
                sin[k] = Math.Sin(2 * Math.PI * k / n);
            }
            real = new float[n];
            imag = new float[n];
        }

        /// <summary>
        /// n-point transform; imagIn may be null (a real input). inverse = 1 gives the inverse
        /// transform scaled by 1/n.
        /// </summary>
        public void PerformFFT(int inverse, float[] realIn, float[] imagIn, float[] realOut, float[] imagOut)
        {
            for (int i = 0; i < n; i++)
            {
                // realOut and imagOut must be different arrays from the inputs, since this scatter
                // would overwrite samples not yet read.
                realOut[reversed[i]] = realIn[i];
                imagOut[reversed[i]] = imagIn == null ? 0f : imagIn[i];
            }

            // The forward transform uses the twiddle cos − i·sin, and the inverse uses cos +
            // i·sin.
            double sign = inverse == 1 ? 1 : -1;
            for (int size = 2; size <= n; size *= 2)
            {
                int stride = n / size;
                for (int start = 0; start < n; start += size)
                    for (int k = 0; k < size / 2; k++)
                    {
                        double wr = cos[k * stride], wi = sign * sin[k * stride];
                        int even = start + k, odd = even + size / 2;
                        double tr = wr * realOut[odd] - wi * imagOut[odd];
                        double ti = wr * imagOut[odd] + wi * realOut[odd];
                        // odd is written first because both new values are built from the old even
                        // value.
                        realOut[odd] = (float)(realOut[even] - tr);
                        imagOut[odd] = (float)(imagOut[even] - ti);
                        realOut[even] = (float)(realOut[even] + tr);
                        imagOut[even] = (float)(imagOut[even] + ti);
                    }
            }

            if (inverse == 1)
                for (int i = 0; i < n; i++)
                {
                    realOut[i] /= n;
                    imagOut[i] /= n;
                }
        }

        /// <summary>
        /// Power (re² + im²) of bins 0..n/2 of a real input of n samples.
        /// </summary>
        public void GetPowerSpectrum(float[] input, float[] power)
        {
            // Bins above n/2 of a real input mirror those below, so power needs n/2 + 1 entries:
            // 513 for n = 1024.
            PerformFFT(0, input, null, real, imag);
            for (int k = 0; k <= n / 2; k++)
                power[k] = real[k] * real[k] + imag[k] * imag[k];
        }
    }
}
