using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Frame rate readout for debug builds: counts the frames ticked and writes the frames per
	/// second to its label once a second.
	/// </summary>
	public class FPS
	{
		UILabel _label;
		float _time;
		int _frames;

		public FPS(UILabel label)
		{
			_label = label;
		}

		public void Tick(float dt)
		{
			_time += dt;
			_frames++;
			if (_time >= 1f)
			{
				_label.text = Mathf.RoundToInt(_frames / _time) + " fps";
				_time = 0;
				_frames = 0;
			}
		}
	}
}
