// Stand-in for the Unity engine: audio (sources that play clips, clips whose length comes from a WAV header).
using System;

namespace UnityEngine {

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1;
	public float pitch = 1;
	public bool loop;
	// Nothing is heard; the source only remembers whether it was started.
	internal bool playing;

	public void Play() {
		playing = clip != null;
	}

	public void Stop() {
		playing = false;
	}
}

public class AudioClip : Object {
	float seconds;

	public float length { get { return seconds; } }

	// RIFF/WAVE: the fmt chunk gives channels, rate and sample size, the data chunk the byte count.
	internal static AudioClip FromWav(byte[] data) {
		if (data == null || data.Length < 12 || Tag(data, 0) != "RIFF" || Tag(data, 8) != "WAVE") return null;
		int channels = 0, rate = 0, bits = 0;
		long dataBytes = -1;
		int pos = 12;
		while (pos + 8 <= data.Length) {
			string id = Tag(data, pos);
			long size = BitConverter.ToUInt32(data, pos + 4);
			int body = pos + 8;
			if (id == "fmt " && body + 16 <= data.Length) {
				channels = BitConverter.ToUInt16(data, body + 2);
				rate = BitConverter.ToInt32(data, body + 4);
				bits = BitConverter.ToUInt16(data, body + 14);
			} else if (id == "data") {
				dataBytes = Math.Min(size, data.Length - body);
			}
			pos = (int)Math.Min(data.Length, body + size + (size & 1));
		}
		if (channels <= 0 || rate <= 0 || bits <= 0 || dataBytes < 0) return null;
		AudioClip clip = new AudioClip();
		clip.seconds = (float)(dataBytes / ((double)rate * channels * (bits / 8.0)));
		return clip;
	}

	static string Tag(byte[] d, int at) {
		return at + 4 <= d.Length ? System.Text.Encoding.ASCII.GetString(d, at, 4) : "";
	}
}
}
