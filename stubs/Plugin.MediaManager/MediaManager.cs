// Stand-in for Plugin.MediaManager: CrossMediaManager. The stand-in phone has no speaker: playing prints one line
// and nothing is ever playing.
using System;
using System.Threading.Tasks;

namespace MediaManager
{
    public interface IMediaManager
    {
        bool IsPlaying();

        Task Play(string uri);

        Task Pause();

        Task Stop();
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new SilentMediaManager();
    }

    internal sealed class SilentMediaManager : IMediaManager
    {
        public bool IsPlaying()
        {
            return false;
        }

        public Task Play(string uri)
        {
            Console.WriteLine($"[player] {uri}");
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            return Task.CompletedTask;
        }
    }
}

// The app imports these namespaces without using a name from them; each needs a type to exist.
namespace MediaManager.Media
{
    internal static class NamespaceMarker
    {
    }
}

namespace MediaManager.Playback
{
    internal static class NamespaceMarker
    {
    }
}

namespace MediaManager.Player
{
    internal static class NamespaceMarker
    {
    }
}
