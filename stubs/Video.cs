// Stand-in for MonoGame's Video and VideoPlayer, which throw NotImplementedException on DesktopGL.
// These types take the place of MonoGame's in this program (the compiler prefers a type of the
// program's own over an imported one of the same name). A video is only its duration; the player
// plays it against the clock and gives a blank frame.
namespace Microsoft.Xna.Framework.Media
{
    using System;
    using System.Diagnostics;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>A video: its length and a blank frame.</summary>
    public sealed class Video
    {
        internal Video(TimeSpan duration, Texture2D frame)
        {
            Duration = duration;
            Frame = frame;
        }

        public TimeSpan Duration { get; private set; }

        internal Texture2D Frame { get; private set; }
    }

    /// <summary>Reads a video .xnb: its duration in milliseconds (int32).</summary>
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            Texture2D frame = new Texture2D(graphics.GraphicsDevice, 1, 1);
            frame.SetData(new[] { Color.Black });
            return new Video(duration, frame);
        }
    }

    /// <summary>Plays a video's duration against the clock.</summary>
    public sealed class VideoPlayer
    {
        private readonly Stopwatch m_clock = new Stopwatch();
        private Video m_video;

        public TimeSpan PlayPosition
        {
            get { return m_video == null || m_clock.Elapsed < m_video.Duration ? m_clock.Elapsed : m_video.Duration; }
        }

        public MediaState State
        {
            get { return m_video != null && m_clock.IsRunning && m_clock.Elapsed < m_video.Duration ? MediaState.Playing : MediaState.Stopped; }
        }

        public void Play(Video video)
        {
            m_video = video;
            m_clock.Restart();
        }

        public void Stop()
        {
            m_clock.Reset();
        }

        /// <summary>The current frame, always blank.</summary>
        public Texture2D GetTexture()
        {
            return m_video == null ? null : m_video.Frame;
        }
    }
}
