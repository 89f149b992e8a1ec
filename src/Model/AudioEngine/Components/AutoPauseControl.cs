/*
 * Cycles an AudioPlayer between playing and paused through repeated UpdateProgress calls. Progress
 * rises by interval / 10000 per call while playing and falls by the same amount while paused.
 * Rising above AutoPauseDuration pauses the player and dropping below zero resumes it, so
 * AutoPauseDuration is a 0 to 1 fraction of the 10000-unit limit. Resuming also goes through the
 * player's Pause call.
 */
using System;
using Minolio.SoundProcessor.Model.AudioEngine;
using System.Timers;

namespace Minolio.SoundProcessor.Model.AudioEngine.Components
{
    internal class AutoPauseControl
    {
        AudioPlayer audioPlayer;

        /// <summary>
        /// Interval units that make progress run from 0 to 1.
        /// </summary>
        public readonly int AutoPauseDurationLimit = 10 * 1000;

        float progress;
        public float Progress { get { return progress; } }

        bool paused;
        public bool Paused { get { return paused; } }

        float autoPauseDuration;
        public float AutoPauseDuration
        {
            get
            {
                return autoPauseDuration;
            }
            set
            {
                // Values are clamped to 0..1.
                if (value < 0)
                {
                    autoPauseDuration = 0;
                    return;
                }
                if (value > 1)
                {
                    autoPauseDuration = 1;
                    return;
                }
                autoPauseDuration = value;
            }
        }

        bool activated;

        public AutoPauseControl(AudioPlayer audioPlayer)
        {
            this.audioPlayer = audioPlayer;
        }

        public void UpdateProgress(int interval)
        {
            // A duration of 0.1 (1000 / 10000) or less turns the feature off and resets progress.
            if (this.autoPauseDuration <= 1000f / AutoPauseDurationLimit)
            {
                progress = 0;
                return;
            }

            if (audioPlayer.ActivePlaying || paused)
            {
                // With duration 0.5 and interval 100, progress rises 0.01 per call, so the 51st
                // call passes 0.5 and pauses; it then falls 0.01 per call back below zero.
                progress += paused
                    ? -interval * 1f / AutoPauseDurationLimit
                    : interval * 1f / (AutoPauseDurationLimit);

                if (progress < 0)
                {
                    // The player is resumed only if it isn't already playing.
                    paused = false;
                    if (!audioPlayer.ActivePlaying)
                        audioPlayer.Pause();
                }

                if (progress > this.AutoPauseDuration)
                {
                    paused = true;
                    if (audioPlayer.ActivePlaying)
                        audioPlayer.Pause();
                }

            }
        }
    }
}
