using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A status a unit can carry in battle (stun, buff, taunt...), referenced by id from the match
	/// updates; ids fit in one byte.
	/// </summary>
	[Serializable]
	public class StatusEffectDef : TinyDefinition
	{
		public eCustomStatusBehavior customBehavior;

		public override System.Collections.Generic.List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (id < 0 || id > byte.MaxValue)
			{
				errors.Add("StatusEffectDef id " + id + " does not fit in the one byte the match updates send");
			}
			return errors;
		}
	}
}
