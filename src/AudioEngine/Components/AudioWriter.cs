/*
 * Writes a range of an AudioSource's samples to a FLAC or WAV file, with the format chosen from
 * the path's extension. Save dispatches to saveFlac or saveWav. Each of those checks free disk
 * space, seeks the source to the start of the range and reads about one second per pass into a
 * buffer typed by bit depth: byte for 8, short for 16, float for 32. When the source has two or
 * more channels, each frame is cut down to one or two output channels before it is written.
 * StopSaving sets a flag that is checked at the top of every pass, and a save that sees it clears
 * it, closes its writer and returns -1.
 */
using System;
using System.IO;
using Un4seen.Bass.Misc;
using Minolio.SoundProcessor.AudioEngine.Sources;
using Minolio.SoundProcessor.AudioEngine.Components.Encoders;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    class AudioWriter
    {
        /// <summary>
        /// The source being saved; each save moves its Position to the range start and reads
        /// forward from there.
        /// </summary>
        AudioSource audioSource;
        /// <summary>
        /// Cancel request set by StopSaving and reset to false by the save loop that acts on it.
        /// </summary>
        bool onStopSaving;

        public AudioWriter(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }

        public void StopSaving()
        {
            onStopSaving = true;
        }

        /// <summary>
        /// Lowercases letters one character at a time and copies every other character unchanged,
        /// so "FLAC" becomes "flac".
        /// </summary>
        private string toLower(string str)
        {
            string result = "";

            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsLetter(str, i))
                    result += char.ToLower(str[i]);
                else
                    result += str[i];
            }

            return result;
        }

        /// <summary>
        /// Returns 1 on success, -1 on failure or cancel, and also 1 for an extension that is
        /// neither flac nor wav, in which case nothing is written; "song.mp3" gives 1.
        /// </summary>
        public int Save(string path, int sourceIndex, int sourceCount, int channels)
        {
            string format = Path.GetExtension(path);

            // The Contains check makes sure there is a leading dot before the first character is
            // removed, so ".WAV" becomes "WAV" and then "wav".
            if (format.Contains(".")) format = format.Remove(0, 1);

            format = toLower(format);

            if (format == "flac")
            {
                return saveFlac(path, sourceIndex, sourceCount, channels);
            }

            if (format == "wav")
            {
                return saveWav(path, sourceIndex, sourceCount, channels);
            }

            return 1;
        }

        /// <summary>
        /// Streams the range into a FlacWriter; any bit depth other than 8, 16 or 32 reaches the
        /// final return -1.
        /// </summary>
        private int saveFlac(string path, int sourceIndex, int sourceCount, int channels)
        {
            if (audioSource == null)
            {
                return -1;
            }

            int outputChannels = audioSource.Info.Channels;
            // A mono source stays mono, while a source with two or more channels takes the
            // caller's count; the copy loops below fill only the first one or two channels of each
            // output frame.
            if (outputChannels >= 2) outputChannels = channels;

            long freeSpace = new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace;

            // Estimated bytes are sourceCount times bytes per sample times output channels, plus a
            // 1,000,000-byte margin, and the long cast keeps the product from overflowing int. For
            // example, 441000 at 16 bits and 2 channels needs 441000 × 2 × 2 + 1000000 = 2,764,000
            // bytes. If that exceeds the free space, -1 is returned before any file is created.
            if ((long)sourceCount * audioSource.Info.BitDepth / 8 * outputChannels + 1000000 > freeSpace) return -1;

            // The FLAC writer gets 16 bits when the source is 32-bit float and the source's own
            // bit depth otherwise.
            FlacWriter flacWriter = new FlacWriter(path, outputChannels, audioSource.Info.SampleRate, audioSource.Info.BitDepth == 32 ? 16 : audioSource.Info.BitDepth);

            int readData;

            audioSource.Position = sourceIndex;

            {
                // Each bit depth has its own branch with the same loop, differing only in the
                // element type of the buffers.
                if (audioSource.Info.BitDepth == 8)
                {
                    // Each read is one second of interleaved source samples; fileData holds the
                    // same second after it is cut down to outputChannels.
                    byte[] data = new byte[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    byte[] fileData = new byte[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        // Checked once per one-second chunk, so a cancel takes effect before the
                        // next read, not in the middle of a write.
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            flacWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        // A read of zero ends the loop early, and the file is still closed and 1
                        // returned.
                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            // Trims the overshoot so nothing past sourceIndex + sourceCount is
                            // written. With sourceIndex 0, sourceCount 100000 and Position 132300
                            // after the read, readData shrinks by 32300.
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    // Turns the frame start i into the frame's offset in fileData.
                                    // For a 4-channel source with 2 output channels, i = 8 is
                                    // frame 2, which maps to index 4 and receives data[8] and
                                    // data[9]; with 1 output channel only the first sample of each
                                    // frame is kept.
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                // The length passed is the number of frames read times
                                // outputChannels, so only the filled part of fileData is written.
                                flacWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels);
                            }
                            else
                            {
                                // A mono source is written straight from the read buffer, with no
                                // per-frame copy.
                                flacWriter.Write(data, readData);
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from the writer closes the file and turns the save
                            // into a -1 result.
                            flacWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        // A failure while closing also makes the whole save report -1.
                        flacWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }

                // Same loop as the 8-bit branch, working on 16-bit samples.
                if (audioSource.Info.BitDepth == 16)
                {
                    short[] data = new short[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    short[] fileData = new short[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            flacWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                flacWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels);
                            }
                            else
                            {
                                flacWriter.Write(data, readData);
                            }
                        }
                        catch (Exception)
                        {
                            flacWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        flacWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }

                // Same loop over float samples, although the writer was opened as 16-bit for this
                // depth.
                if (audioSource.Info.BitDepth == 32)
                {
                    float[] data = new float[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    float[] fileData = new float[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            flacWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                flacWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels);
                            }
                            else
                            {
                                flacWriter.Write(data, readData);
                            }
                        }
                        catch (Exception)
                        {
                            flacWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        flacWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }
            }
            // Reached only for bit depths other than 8, 16 and 32.
            return -1;
        }
        /// <summary>
        /// Mirrors saveFlac with a WaveWriter, which is opened with the source bit depth unchanged,
        /// and whose Write length is in bytes for the 16- and 32-bit branches.
        /// </summary>
        private int saveWav(string path, int sourceIndex, int sourceCount, int channels)
        {
            if (audioSource == null)
            {
                return -1;
            }

            int outputChannels = audioSource.Info.Channels;
            // As in saveFlac, only multichannel sources take the requested channel count.
            if (outputChannels >= 2) outputChannels = channels;
            
            long freeSpace = new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace;

            // Uses the same space estimate and 1,000,000-byte margin as the FLAC path.
            if ((long)sourceCount * audioSource.Info.BitDepth / 8 * outputChannels + 1000000 > freeSpace) return -1;

            WaveWriter wavWriter = new WaveWriter(path, outputChannels, audioSource.Info.SampleRate, audioSource.Info.BitDepth, true);


            int readData;

            audioSource.Position = sourceIndex;

            {
                if (audioSource.Info.BitDepth == 8)
                {
                    byte[] data = new byte[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    byte[] fileData = new byte[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            wavWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                // For 8-bit samples the element count equals the byte count, so no
                                // scaling is needed.
                                wavWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels);
                            }
                            else
                            {
                                wavWriter.Write(data, readData);
                            }
                        }
                        catch (Exception)
                        {
                            wavWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        wavWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }

                if (audioSource.Info.BitDepth == 16)
                {
                    short[] data = new short[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    short[] fileData = new short[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            wavWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                // Multiplying by 2 turns the count of 16-bit samples into bytes.
                                // For example, readData 88200 from a stereo source with 2 output
                                // channels writes 176400 bytes.
                                wavWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels * 2);
                            }
                            else
                            {
                                // Mono 16-bit data is likewise written as readData × 2 bytes.
                                wavWriter.Write(data, readData * 2);
                            }
                        }
                        catch (Exception)
                        {
                            wavWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        wavWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }

                if (audioSource.Info.BitDepth == 32)
                {
                    float[] data = new float[audioSource.Info.SampleRate * audioSource.Info.Channels];
                    float[] fileData = new float[audioSource.Info.SampleRate * outputChannels];

                    do
                    {
                        if (onStopSaving)
                        {
                            onStopSaving = false;
                            wavWriter.Close();

                            return -1;
                        }

                        readData = audioSource.GetData(data, data.Length);

                        if (readData == 0) break;

                        if (audioSource.Position > sourceIndex + sourceCount)
                        {
                            readData -= (int)(audioSource.Position - sourceIndex - sourceCount);
                        }

                        try
                        {
                            if (audioSource.Info.Channels >= 2)
                            {
                                for (int i = 0; i < readData; i += audioSource.Info.Channels)
                                {
                                    int index = i / audioSource.Info.Channels * outputChannels;

                                    fileData[index] = data[i];
                                    if (outputChannels == 2) fileData[index + 1] = data[i + 1];
                                }

                                // Multiplying by 4 turns float samples into bytes, so 88200 stereo
                                // samples become 352800 bytes.
                                wavWriter.Write(fileData, readData / audioSource.Info.Channels * outputChannels * 4);
                            }
                            else
                            {
                                // Mono float data is written as readData × 4 bytes.
                                wavWriter.Write(data, readData * 4);
                            }
                        }
                        catch (Exception)
                        {
                            wavWriter.Close();
                            return -1;
                        }

                    } while (audioSource.Position < sourceIndex + sourceCount);
                    try
                    {
                        wavWriter.Close();
                    }
                    catch (Exception)
                    {
                        return -1;
                    }

                    return 1;
                }
            }
            // Reached only for bit depths other than 8, 16 and 32.
            return -1;
        }
    }
}
