// Stand-in for the Unity engine: UnityEngine.Video. A device stand-in that opens the file at url, takes
// its length from the MP4 header (mvhd) and plays it on the simulated clock at a fixed frame rate.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public sealed class VideoClip : Object { }

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;

		string _url;
		double pos, len;
		bool playing, prepared;
		Texture tex;

		public string url { get => _url; set { _url = value; Stop(); } }
		public bool isLooping { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; }
		public ushort controlledAudioTrackCount { get; set; }
		/// <summary>
		/// No audio track is routed here; both calls do nothing.
		/// </summary>
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

		public float frameRate => prepared ? 30f : 0f;
		public ulong frameCount => prepared ? (ulong)Math.Round(len * 30) : 0;
		public double length => prepared ? len : 0;
		public bool isPlaying => playing;
		/// <summary>
		/// The texture is always 1280 by 720 here; Unity's matches the video's size.
		/// </summary>
		public Texture texture => prepared ? (tex ??= new RenderTexture(1280, 720, 0)) : null;
		public double time => prepared ? pos : 0;

		// Seeking is ignored until prepared, as on the device.
		public long frame
		{
			get => prepared ? Math.Min((long)(pos * 30 + 1e-6), (long)frameCount - 1) : -1;
			set { if (prepared) pos = Math.Clamp(value, 0, (long)frameCount - 1) / 30.0; }
		}

		public void Play()
		{
			if (!prepared)
			{
				// A missing file leaves the player unprepared without notice here; Unity reports
				// such errors through errorReceived.
				if (string.IsNullOrEmpty(_url) || !File.Exists(_url)) return;
				len = ReadLength(_url);
				pos = 0;
				prepared = true;
			}
			playing = true;
		}

		public void Pause() => playing = false;

		public void Stop() { playing = false; prepared = false; pos = 0; }

		void Update()
		{
			if (!playing) return;
			pos += Time.deltaTime;
			if (pos < len) return;
			if (isLooping) pos %= len;
			else { pos = len; playing = false; }
			loopPointReached?.Invoke(this);
		}

		// Duration = mvhd duration / timescale, found in moov; 10 s when the file has none.
		static double ReadLength(string path)
		{
			try
			{
				using var f = File.OpenRead(path);
				return Find(f, 0, f.Length) ?? 10;
			}
			catch (IOException) { return 10; }
		}

		static double? Find(Stream f, long at, long end)
		{
			var b = new byte[20];
			while (at + 8 <= end)
			{
				f.Position = at;
				f.ReadExactly(b, 0, 8);
				long size = BE(b, 0, 4), head = 8;
				string type = Encoding.ASCII.GetString(b, 4, 4);
				if (size == 1) { f.ReadExactly(b, 0, 8); size = BE(b, 0, 8); head = 16; }
				else if (size == 0) size = end - at;
				if (size < head) return null;
				if (type == "moov") return Find(f, at + head, at + size);
				if (type == "mvhd")
				{
					f.ReadExactly(b, 0, 20);
					bool v1 = b[0] == 1;
					if (v1) { f.Position = at + head + 20; f.ReadExactly(b, 0, 12); }
					else Array.Copy(b, 12, b, 0, 8);
					long scale = BE(b, 0, 4), dur = BE(b, 4, v1 ? 8 : 4);
					return scale > 0 && dur > 0 ? (double)dur / scale : null;
				}
				at += size;
			}
			return null;
		}

		static long BE(byte[] b, int o, int n)
		{
			long v = 0;
			for (int i = 0; i < n; i++) v = v << 8 | b[o + i];
			return v;
		}
	}
}
