/*
 * Band-pass control built from a bank of peaking EQ bands plus a low-pass effect on the stream. It
 * creates 51 bands with centers on a three-semitone scale. LeftIndex and RightIndex set the edges:
 * bands strictly between them get 0 dB and the other inner bands -15 dB. RightIndex also moves the
 * low-pass cutoff to its band's center. Both effects are removed, and the band list cleared, when
 * the stream disposes.
 */
using Minolio.SoundProcessor.Model.AudioEngine;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using System.Collections.Generic;
using System;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class BPF : AudioComponent
    {
        int fx;
        List<BASS_BFX_PEAKEQ> parameters;
        int lpffx;
        BASS_BFX_LPF lpfparameters;

        public BPF(AudioInfo info, AudioStream audioStream)
            : base(info, audioStream)
        {
            parameters = new List<BASS_BFX_PEAKEQ>();
            lpfparameters = new BASS_BFX_LPF();
            lpfparameters.fResonance = 1;

            // The peaking EQ gets priority 3; the low-pass below gets 4.
            fx = Bass.BASS_ChannelSetFX(audioStream, BASSFXType.BASS_FX_BFX_PEAKEQ, 3);

            // One below half the sample rate, used as the low-pass's starting cutoff.
            int sampleRate = info.SampleRate / 2 - 1;

            float fQ = 0f;              // peaking equalizer Q
            float fBandwidth = 5f;      // peaking equalizer bandwidth in octaves
            float fCenter = 0f;         // center frequency in Hz
            for (int i = 0; i <= 50; i++)
            {
                // The center is updated after each Add, so band 0 is at 0 Hz and band i at 27.5 *
                // 2^((3(i-1) - 9) / 12). Band 1 is about 16.35 Hz, band 4 is 27.5 Hz and band 50
                // is about 79.6 kHz.
                parameters.Add(new BASS_BFX_PEAKEQ(parameters.Count, fQ, fBandwidth, fCenter, 0f));
                fCenter = (float)(27.5 * Math.Pow(2, (i * 3.0 - 9.0) / 12));
            }

            // Edges start at the full range, bands 0 and 50; leftIndex defaults to 0.
            rightIndex = parameters.Count - 1;

            lpffx = Bass.BASS_ChannelSetFX(audioStream, BASSFXType.BASS_FX_BFX_LPF, 4);
            lpfparameters.fCutOffFreq = sampleRate;
            // No channels, so the low-pass has no effect until RightIndex selects an inner band.
            lpfparameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE;
            Bass.BASS_FXSetParameters(lpffx, lpfparameters);

            audioStream.Disposing += (sender, e) =>
            {
                if (fx != 0)
                {
                    Bass.BASS_ChannelRemoveFX(audioStream, fx);
                    fx = 0;
                    parameters.Clear();
                }
                if (lpffx != 0)
                {
                    Bass.BASS_ChannelRemoveFX(audioStream, lpffx);
                    lpffx = 0;
                }
            };
        }

        int leftIndex;
        public int LeftIndex
        {
            get { if (fx == 0) return 0; return leftIndex; }
            set
            {
                if (DisableControlling)
                    return;
                if (audioStream == null)
                    return;
                if (value < 0 || value >= parameters.Count || fx == 0)
                    return;

                // Bands 0 and the last are never changed. With left 10 and right 20, bands 11 to
                // 19 get 0 dB, while 1 to 10 and 20 to 49 get -15 dB.
                for (int i = 1; i < parameters.Count - 1; i++)
                {
                    if (i > value && i < rightIndex)
                        setGain(i, 0);
                    else
                        setGain(i, -15);
                }

                leftIndex = value;
            }
        }

        public int LeftFrequency
        {
            get
            {
                // Band 0's center is 0, so a left edge of 0 reads as 0 Hz.
                return (int)parameters[leftIndex].fCenter;
            }
        }

        int rightIndex;
        public int RightIndex
        {
            get { if (fx == 0) return parameters.Count - 1; return rightIndex; }
            set
            {
                if (DisableControlling)
                    return;
                if (audioStream == null)
                    return;
                if (value < 0 || value >= parameters.Count || fx == 0)
                    return;

                // Same gain pass as LeftIndex, with the new value as the upper edge and the stored
                // leftIndex as the lower.
                for (int i = 1; i < parameters.Count - 1; i++)
                {
                    if (i > leftIndex && i < value)
                        setGain(i, 0);
                    else
                        setGain(i, -15);
                }

                rightIndex = value;

                float cutOffFreq = parameters[rightIndex].fCenter;
                lpfparameters.fCutOffFreq = cutOffFreq;
                // The low-pass runs on all channels unless the right edge is the last band, the
                // full range.
                if (rightIndex != parameters.Count - 1)
                    lpfparameters.lChannel = BASSFXChan.BASS_BFX_CHANALL;
                else
                    lpfparameters.lChannel = BASSFXChan.BASS_BFX_CHANNONE;
                Bass.BASS_FXSetParameters(lpffx, lpfparameters);
            }
        }

        public int RightFrequency
        {
            get
            {
                return (int)parameters[rightIndex].fCenter;
            }
        }

        public int Bands { get { return parameters.Count; } }

        bool setGain(int index, float gain)
        {
            // Fails when the index is past the list or the EQ has been removed.
            if (index >= parameters.Count || fx == 0)
                return false;
            parameters[index].fGain = gain;
            // Gain is stored in the kept parameter set, then that band alone is pushed to the
            // effect.
            return Bass.BASS_FXSetParameters(fx, parameters[index]);
        }

        float getGain(int index)
        {
            if (index >= parameters.Count || fx == 0)
                return 0;
            return parameters[index].fGain;
        }
    }
}
