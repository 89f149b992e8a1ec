/*
 * Turns a range of a loaded audio source into text. It cuts the range into short mono chunks,
 * encodes each as a FLAC file and posts it to an online speech-recognition service. Handling the
 * source's LoadFile event sizes one-second read buffers and picks a power-of-two decimation
 * factor, so a file must be loaded before Start runs. Start reads a buffer at a time, tracks a
 * loudness level, and downmixes and decimates the samples in place with the compress methods. It
 * sends the chunk after ten reads, after a quiet read once five have passed, or at the end of the
 * range. Recognized phrases become Cmnt entries in the shared comments list, and Stop raises a
 * flag that Start checks only between chunks.
 */
using System;
using System.IO;
using System.Net;
using Minolio.SoundProcessor.AudioEngine;
using Minolio.SoundProcessor.GUI;

namespace Minolio.SoundProcessor.AudioEngine.Components
{
    internal class SpeechRecognizer
    {
        /// <summary>
        /// Source that Start reads and seeks, and whose Info sets the buffer sizes, the decimation
        /// factor and the bit-depth branch.
        /// </summary>
        private AudioSource audioSource;
        /// <summary>
        /// Power of two that divides the sample rate down to 20000 Hz or less. It is only set in
        /// the LoadFile handler, so Start relies on a file having been loaded.
        /// </summary>
        private int srFactor;
        /// <summary>
        /// One second of interleaved 8-bit samples, used only when the source's bit depth is 8.
        /// </summary>
        private byte[] buffer8;
        /// <summary>
        /// One second of interleaved 16-bit samples, used only when the source's bit depth is 16.
        /// </summary>
        private short[] buffer16;
        /// <summary>
        /// Results of the current run. Start replaces it with a new list and sets it to null when a
        /// request fails, so readers must expect null.
        /// </summary>
        public Comments comments;
        /// <summary>
        /// Set by Stop and cleared by Start once it has finished the current chunk and returns
        /// early.
        /// </summary>
        private bool onStop;

        /// <summary>
        /// Folder for the temporary FLAC chunk files, created on demand by Start.
        /// </summary>
        private static string localDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Minolio";
        /// <summary>
        /// Splitting a reply on these yields three pieces: the text before the utterance, the
        /// utterance itself, and the confidence text with the reply's tail.
        /// </summary>
        private static string[] replySeparators = new[] {":[{\"utterance\":\"", "\",\"confidence\":", "}]}\n"};

        public SpeechRecognizer(AudioSource audioSource)
        {
            this.audioSource = audioSource;
            audioSource.LoadFile +=
                (object sender, EventArgs e) =>
                {
                    // SampleRate*Channels samples is one second of audio per read; for 44100 Hz
                    // stereo that is 88200 samples.
                    buffer8 = new byte[audioSource.Info.SampleRate*audioSource.Info.Channels];
                    buffer16 = new short[audioSource.Info.SampleRate*audioSource.Info.Channels];
                    srFactor = 1;
                    // Doubles the factor until the rate fits: 44100 gives 22050, still above
                    // 20000, then 11025 with srFactor 4. A 16000 Hz source keeps srFactor 1.
                    while (audioSource.Info.SampleRate/srFactor > 20000)
                    {
                        srFactor *= 2;
                    }
                };
            comments = new Comments();
        }

        /// <summary>
        /// Mean of the absolute per-frame channel average, used as a rough loudness. For example, a
        /// stereo frame of 138 and 118 becomes 10 and -10, averages to 0 and adds nothing.
        /// </summary>
        private double getLevel8(byte[] data, int dataLength)
        {
            var channels = audioSource.Info.Channels;
            var frames = dataLength/channels;
            double average = 0;
            for (var i = 0; i < frames; i++)
            {
                var sum = 0;
                for (var c = 0; c < channels; c++)
                {
                    // Unsigned bytes are centred on 128, so the offset is taken off first.
                    sum += data[i*channels + c] - 128;
                }
                sum /= channels;
                sum = Math.Abs(sum);
                average += sum;
            }
            // With fewer samples than channels, frames is 0 and the double division gives NaN.
            average /= frames;
            return average;
        }

        //data = 8bit int
        private int compress8(byte[] data, int dataLength)
        {
            // Downmixes to mono and decimates inside the same array, returning how many mono
            // samples are now valid at its start. Trailing frames that do not fill a whole group
            // of srFactor are dropped.
            var channels = audioSource.Info.Channels;
            var frames = dataLength/channels;
            var newFrames = frames/srFactor;

            // Writing to data[i] is safe in place because the write index never passes the read
            // index i*channels.
            for (var i = 0; i < frames; i++)
            {
                var sum = 0;
                for (var c = 0; c < channels; c++)
                {
                    sum += data[i*channels + c];
                }
                sum /= channels;
                data[i] = (byte) sum;
            }

            // Averages each group of srFactor mono samples into one; 88200 stereo samples with
            // srFactor 4 give 44100 frames and 11025 output samples.
            for (var i = 0; i < newFrames; i++)
            {
                var sum = 0;
                for (var c = 0; c < srFactor; c++)
                {
                    sum += data[i*srFactor + c];
                }
                sum /= srFactor;
                data[i] = (byte) sum;
            }
            return newFrames;
        }

        /// <summary>
        /// 16-bit samples are signed and centred on zero, so unlike getLevel8 no offset is removed.
        /// </summary>
        private double getLevel16(short[] data, int dataLength)
        {
            var channels = audioSource.Info.Channels;
            var frames = dataLength / channels;
            double average = 0;
            for (var i = 0; i < frames; i++)
            {
                var sum = 0;
                for (var c = 0; c < channels; c++)
                {
                    sum += data[i * channels + c];
                }
                sum /= channels;
                sum = Math.Abs(sum);
                average += sum;
            }
            average /= frames;
            return average;
        }

        //data = 16bit int
        private int compress16(short[] data, int dataLength)
        {
            // Same two passes as compress8. The sums are kept in an int so that two 30000 samples
            // add to 60000 without wrapping before the division brings them back to 30000.
            var channels = audioSource.Info.Channels;
            var frames = dataLength/channels;
            var newFrames = frames / srFactor;

            for (var i = 0; i < frames; i++)
            {
                var sum = 0;
                for (var c = 0; c < channels; c++)
                {
                    sum += data[i*channels + c];
                }
                sum /= channels;
                data[i] = (short) sum;
            }

            for (var i = 0; i < newFrames; i++)
            {
                var sum = 0;
                for (var c = 0; c < srFactor; c++)
                {
                    sum += data[i * srFactor + c];
                }
                sum /= srFactor;
                data[i] = (short)sum;
            }
            return newFrames;
        }

        /// <summary>
        /// Posts the whole FLAC file and returns the recognized phrase, or "" when the reply is
        /// unrecognizable or its confidence is below 0.5. Failures in sending or receiving throw to
        /// the caller, with a 10-second timeout.
        /// </summary>
        private static string googleSpeechRequest(string flacName, int sampleRate, bool isRu)
        {
            var url = "https://www.google.com/speech-api/v1/recognize?xjerr=1&client=chromium&lang=" + (isRu ? "ru-RU" : "en-US") + "&maxresults=1";
            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = 10000;
            var convertFile = File.ReadAllBytes(flacName);
            // The rate here must match the rate the FlacWriter was given, so Start passes the same
            // SampleRate / srFactor value to both.
            request.ContentType = "audio/x-flac; rate=" + sampleRate;
            request.ContentLength = convertFile.Length;

            var stream = request.GetRequestStream();
            stream.Write(convertFile, 0, convertFile.Length);
            stream.Close();

            var response = request.GetResponse();
            stream = response.GetResponseStream();
            var reader = new StreamReader(stream);

            var phrase = reader.ReadToEnd();

            reader.Close();
            stream.Close();
            response.Close();

            if (phrase == null)
            {
                return null;
            }
            if (phrase == "" || phrase == null)
            {
                return "";
            }
            // A reply with one hypothesis splits into three non-empty pieces; any other shape,
            // such as an empty result list, fails the length check and yields "".
            var results = phrase.Split(replySeparators, StringSplitOptions.RemoveEmptyEntries);
            if (results == null || results.Length != 3 || results[2].Length < 3)
            {
                return "";
            }
            var confidence = 0;
            // The character at index 2 of the third piece is the first decimal digit of the
            // confidence: for a confidence text of 0.87 it is 8, which passes the >= 5 test.
            if (!int.TryParse(results[2][2].ToString(), out confidence))
            {
                return "";
            }
            return confidence >= 5 ? results[1] : "";
        }

        /// <summary>
        /// Start checks the flag only after a chunk has been sent, so a stop takes effect at the
        /// next chunk boundary.
        /// </summary>
        public void Stop()
        {
            onStop = true;
        }

        /// <summary>
        /// Recognizes sourceCount positions starting at sourceIndex and returns the comments found.
        /// It returns null if a request fails, and an empty list if there is no source or the bit
        /// depth is neither 8 nor 16.
        /// </summary>
        public Comments Start(int sourceIndex, int sourceCount, bool isRu)
        {
            if (audioSource == null)
            {
                return new Comments();
            }

            if (!Directory.Exists(localDataDir))
            {
                Directory.CreateDirectory(localDataDir);
            }
            // Picks the first unused numbered name: if 1.flac and 2.flac already exist, the chunk
            // file is 3.flac.
            var index = 0;
            do
            {
                ++index;
            } while (File.Exists(localDataDir + "\\" + index + ".flac"));
            var fileName = localDataDir + "\\" + index + ".flac";

            comments = new Comments();

            // The 8-bit and 16-bit branches are identical apart from the buffer type and the level
            // and compress methods they call.
            if (audioSource.Info.BitDepth == 8)
            {
                // The file is written mono at the reduced rate, matching what compress8 leaves in
                // the buffer.
                var writer = new FlacWriter(fileName, 1, audioSource.Info.SampleRate / srFactor, audioSource.Info.BitDepth);
                var comment = new Cmnt();
                double level = 0;
                double average = 0;
                int count = 0;

                // The first chunk starts exactly at sourceIndex; later chunks start wherever the
                // source position stands after the previous one.
                audioSource.Position = sourceIndex;
                comment.SourceIndex = (int)audioSource.Position;

                do
                {
                    int readLength = audioSource.GetData(buffer8, buffer8.Length);
                    if (readLength != 0)
                    {
                        try
                        {
                            // The level is taken over the whole buffer, including stale data past
                            // readLength on a short last read.
                            level = getLevel8(buffer8, buffer8.Length);
                            average += level;
                            var newLength = compress8(buffer8, readLength);
                            writer.Write(buffer8, newLength);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    count++;
                    // average/count is the mean level of the chunk so far. After five reads with
                    // levels 20, 22, 25, 24 and 9 the mean is 20, so the quiet fifth read ends the
                    // chunk, which tends to cut at pauses.
                    if (count >= 10 || (count >= 5 && level < average / count) || audioSource.Position >= sourceIndex + sourceCount)
                    {
                        writer.Close();
                        try
                        {
                            comment.Comment = googleSpeechRequest(fileName, audioSource.Info.SampleRate / srFactor, isRu);
                            if (comment.Comment == null)
                            {
                                comments = null;
                                return null;
                            }
                        }
                        catch (Exception)
                        {
                            // A request that throws before returning also lands here with Comment
                            // still null, so any network error aborts the whole run; the chunk's
                            // file is deleted first.
                            if (comment.Comment == null)
                            {
                                File.Delete(fileName);
                                comments = null;
                                return null;
                            }
                        }
                        // The chunk's length is the distance the source position moved while its
                        // buffers were read.
                        comment.SourceCount = (int)(audioSource.Position - comment.SourceIndex);
                        if (comment.Comment != "")
                        {
                            // The form's timer reads and clears the list under the same lock.
                            lock (this)
                            {
                                comments.Add(comment);
                            }
                        }
                        // The chunk file is removed whether or not a phrase was found, and the
                        // next chunk reuses the same name.
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        // Clearing the flag lets the next Start run without stopping at once.
                        if (onStop)
                        {
                            onStop = false;
                            return comments;
                        }
                        // Each new chunk gets a fresh writer, counters and Cmnt whose start is the
                        // current position.
                        if (audioSource.Position < sourceIndex + sourceCount)
                        {
                            writer = new FlacWriter(fileName, 1, audioSource.Info.SampleRate / srFactor, audioSource.Info.BitDepth);
                            count = 0;
                            average = 0;
                            comment = new Cmnt();
                            comment.SourceIndex = (int)audioSource.Position;
                        }
                    }
                } while (audioSource.Position < sourceIndex + sourceCount);
            }
            
            // Mirrors the 8-bit branch with buffer16, getLevel16 and compress16.
            if (audioSource.Info.BitDepth == 16)
            {
                var writer = new FlacWriter(fileName, 1, audioSource.Info.SampleRate / srFactor, audioSource.Info.BitDepth);
                var comment = new Cmnt();
                double level = 0;
                double average = 0;
                int count = 0;

                audioSource.Position = sourceIndex;
                comment.SourceIndex = (int)audioSource.Position;

                do
                {
                    var readLength = audioSource.GetData(buffer16, buffer16.Length);
                    if (readLength != 0)
                    {
                        try
                        {
                            level = getLevel16(buffer16, buffer16.Length);
                            average += level;
                            var newLength = compress16(buffer16, readLength);
                            writer.Write(buffer16, newLength);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    count++;
                    if (count >= 10 || (count >= 5 && level < average / count) || audioSource.Position >= sourceIndex + sourceCount)
                    {
                        writer.Close();
                        try
                        {
                            comment.Comment = googleSpeechRequest(fileName, audioSource.Info.SampleRate / srFactor, isRu);
                            if (comment.Comment == null)
                            {
                                comments = null;
                                return null;
                            }
                        }
                        catch (Exception)
                        {
                            if (comment.Comment == null)
                            {
                                File.Delete(fileName);
                                comments = null;
                                return null;
                            }
                        }
                        comment.SourceCount = (int)(audioSource.Position - comment.SourceIndex);
                        if (comment.Comment != "")
                        {
                            // The form's timer reads and clears the list under the same lock.
                            lock (this)
                            {
                                comments.Add(comment);
                            }
                        }
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }

                        if (onStop)
                        {
                            onStop = false;
                            return comments;
                        }
                        if (audioSource.Position < sourceIndex + sourceCount)
                        {
                            writer = new FlacWriter(fileName, 1, audioSource.Info.SampleRate / srFactor, audioSource.Info.BitDepth);
                            count = 0;
                            average = 0;
                            comment = new Cmnt();
                            comment.SourceIndex = (int)audioSource.Position;
                        }
                    }
                } while (audioSource.Position < sourceIndex + sourceCount);
            }
            // Reached when the range is exhausted, or directly for other bit depths with the empty
            // list made above.
            return comments;
        }
    }
}
