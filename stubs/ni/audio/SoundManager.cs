// Stand-in for the ni framework's sound player: no audio device; it keeps what was asked to play.
using System.Collections.Generic;

namespace ni.audio
{
	public partial class SoundManager
	{
		public readonly List<string> playedSounds = new List<string>();
		public string currentMusic;

		public void playSound(string name, bool loop, int channel, bool isMusic = false)
		{
			playedSounds.Add(name);
		}

		public void stopAllSounds()
		{
		}

		public void stopMusic(bool fade)
		{
			currentMusic = null;
		}

		public void fadeToMusic(string name, bool loop)
		{
			currentMusic = name;
		}
	}
}
