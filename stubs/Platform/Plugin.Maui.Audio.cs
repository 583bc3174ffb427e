// Stand-in for Plugin.Maui.Audio (not served here). There is no sound output on this machine: a player takes the
// stream, and Play writes a line to the console instead of sounding.
namespace Plugin.Maui.Audio
{
    public interface IAudioPlayer : IDisposable
    {
        bool IsPlaying { get; }
        void Play();
    }

    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream);
    }

    public class AudioManager : IAudioManager
    {
        public static IAudioManager Current { get; } = new AudioManager();

        public IAudioPlayer CreatePlayer(Stream audioStream) => new AudioPlayer(audioStream ?? throw new ArgumentNullException(nameof(audioStream)));

        sealed class AudioPlayer : IAudioPlayer
        {
            readonly Stream _stream;
            public AudioPlayer(Stream stream) => _stream = stream;
            public bool IsPlaying => false;
            public void Play() => Console.WriteLine($"[audio] played {_stream.Length} bytes");
            public void Dispose() => _stream.Dispose();
        }
    }
}
