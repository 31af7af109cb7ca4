using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The units' Spine animations with their processed events, loaded from
	/// ProcessedSpineAnimationDataFile.json. The animation definitions it lists belong to the
	/// game's Spine code.
	/// </summary>
	[Serializable]
	public class ProcessedSpineAnimationDataFile : TinyJSONDefinitionFile<ProcessedSpineAnimationDataFile>
	{
		public override TinyDataValidationResults Validate()
		{
			return new TinyDataValidationResults(new List<TinyDataMessage>());
		}
	}
}
