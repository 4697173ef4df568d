// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP GET through HttpClient (so the usual proxy
// settings apply). The request runs in the background; isDone turns true at the start of the frame
// after the answer came. While requests are in flight each frame lasts at least Host.FrameTime of wall
// time (or until an answer comes), so game-time timeouts stay meaningful. Not the real engine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly object sync = new object();
        static readonly List<WWW> inFlight = new List<WWW>();
        static readonly ManualResetEventSlim answered = new ManualResetEventSlim(false);
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool completed;
        bool done;
        byte[] data = new byte[0];
        string errorText;

        public WWW(string url)
        {
            this.url = url;
            lock (sync) inFlight.Add(this);
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (var client = new HttpClient())
                    using (var response = await client.GetAsync(url, cancel.Token))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    errorText = e.Message;
                }
                completed = true;
                answered.Set();
            });
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : 0f;
        public string error => done ? errorText : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(data) : "";
        public override bool keepWaiting => !done;

        // A placeholder texture made from the bytes (size from a PNG header; not decoded).
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D();
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
            lock (sync) inFlight.Remove(this);
        }

        internal static void Pace(float frameTime)
        {
            bool waiting;
            lock (sync) waiting = inFlight.Count > 0;
            if (waiting)
            {
                double left = frameTime * 1000.0 - (clock.Elapsed.TotalMilliseconds - lastFrame);
                if (left > 0) answered.Wait(TimeSpan.FromMilliseconds(left));
            }
            lastFrame = clock.Elapsed.TotalMilliseconds;
        }

        internal static void Latch()
        {
            lock (sync)
            {
                answered.Reset();
                foreach (var w in inFlight.ToArray())
                {
                    if (!w.completed) continue;
                    w.done = true;
                    inFlight.Remove(w);
                }
                if (inFlight.Exists(w => w.completed)) answered.Set();
            }
        }

        internal static void Reset() { lock (sync) inFlight.Clear(); }
    }
}
