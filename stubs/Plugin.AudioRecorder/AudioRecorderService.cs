// Stand-in for Plugin.AudioRecorder: AudioRecorderService. The stand-in phone has no microphone: a recording
// starts and stops, and when it stops AudioInputReceived reports no file.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        private TaskCompletionSource<string> _recording;

        public bool StopRecordingOnSilence { get; set; }

        public TimeSpan AudioSilenceTimeout { get; set; }

        public bool IsRecording => _recording != null;

        /// <summary>
        /// Raised when a recording ends, with the recorded file's path; null here, as nothing is recorded.
        /// </summary>
        public event EventHandler<string> AudioInputReceived;

        /// <summary>
        /// Starts recording; the returned task gives the recording's file path (null) once it stops.
        /// </summary>
        public Task<Task<string>> StartRecording()
        {
            if (_recording == null)
            {
                _recording = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            return Task.FromResult(_recording.Task);
        }

        public Task StopRecording(bool continueProcessing = true)
        {
            var recording = _recording;
            if (recording == null)
            {
                return Task.CompletedTask;
            }
            _recording = null;
            recording.SetResult(null);
            if (continueProcessing)
            {
                AudioInputReceived?.Invoke(this, null);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The recorded audio; null, as there is none.
        /// </summary>
        public Stream GetAudioFileStream()
        {
            return null;
        }
    }
}
