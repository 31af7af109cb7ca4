/*
 * Wraps Animator parameter access and queries about the state currently playing on a layer
 * (default layer 0). The timing methods all read GetCurrentAnimatorStateInfo and work from
 * normalizedTime, whose whole part counts completed loops and whose fraction is the position
 * within the current loop.
 */
using UnityEngine;

public static class TinyAnimatorExtensions
{
    /// <summary>
    /// Each parameter type has a pair of overloads: with a value argument it sets the parameter,
    /// without one it returns it.
    /// </summary>
    public static void Bools(this Animator animator, string name, bool value)
    {
        animator.SetBool(name, value);
    }

    public static bool Bools(this Animator animator, string name)
    {
        return animator.GetBool(name);
    }

    public static void Floats(this Animator animator, string name, float value)
    {
        animator.SetFloat(name, value);
    }

    public static float Floats(this Animator animator, string name)
    {
        return animator.GetFloat(name);
    }

    public static void Ints(this Animator animator, string name, int value)
    {
        animator.SetInteger(name, value);
    }

    public static int Ints(this Animator animator, string name)
    {
        return animator.GetInteger(name);
    }

	public static bool IsInState(this Animator animator, int layerIndex, string stateName)
	{
		return animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName);
	}
	
	/// <summary>
	/// Compares against fullPathHash, so the hash must be built from the layer-qualified path; a
	/// hash of the short state name will not match.
	/// </summary>
	public static bool IsInState(this Animator animator, int layerIndex, int stateHash)
	{
		return animator.GetCurrentAnimatorStateInfo(layerIndex).fullPathHash == stateHash;
	}
	
	/// <summary>
	/// These two overloads always test layer 0.
	/// </summary>
	public static bool IsInState(this Animator animator, string stateName)
	{
		return IsInState(animator, 0, stateName);
	}
	
	public static bool IsInState(this Animator animator, int stateHash)
	{
		return IsInState(animator, 0, stateHash);
	}
	
	public static float GetProgress(this Animator Animator, int Layer = 0)
	{
		AnimatorStateInfo CurrentClip = Animator.GetCurrentAnimatorStateInfo(Layer);
		// Subtracting the truncated whole part leaves the fraction: normalizedTime 2.25 gives
		// 0.25.
		float Progress = CurrentClip.normalizedTime - (int)CurrentClip.normalizedTime;
		return Progress;
	}
	
	public static int GetNumTimesPlayed(this Animator Animator, int Layer = 0)
	{
		AnimatorStateInfo CurrentClip = Animator.GetCurrentAnimatorStateInfo(Layer);
		// Truncation keeps only completed loops: normalizedTime 2.25 gives 2.
		int TimesPlayed = (int)CurrentClip.normalizedTime;
		return TimesPlayed;
	}

	public static float GetLength(this Animator Animator, int Layer = 0)
	{
		AnimatorStateInfo CurrentClip = Animator.GetCurrentAnimatorStateInfo(Layer);
		float Duration = CurrentClip.length;
		return Duration;
	}
	
	public static void Reset(this Animator This)
	{
		// Jumps layer 0 to normalized time 0, then sets speed to 0 so the animator stays frozen
		// until a caller restores speed.
		This.Play(0, 0, 0);
		This.speed = 0;
	}
	
	public static int GetNumTimesPlayed(this Animator Animator, string Animation, int Layer = 0)
	{
		AnimatorStateInfo CurrentClip = Animator.GetCurrentAnimatorStateInfo(Layer);
		// Returns 0 when a different state is playing, the same result as the named state before
		// its first loop completes.
		if (CurrentClip.IsName(Animation)) 
		{
			return (int)(CurrentClip.normalizedTime);
		}
		return 0;
	}
	
	public static AnimatorControllerParameter GetParameter(this Animator animator, string name)
	{
		// Linear scan that returns the first parameter with a matching name, or null when none
		// matches.
		for (int i = 0; i < animator.parameters.Length; i++)
			if (animator.parameters[i].name == name)
				return animator.parameters[i];

		return null;
	}
	
	public static AnimatorControllerParameter GetParameter(this Animator animator, int nameHash)
	{
		for (int i = 0; i < animator.parameters.Length; i++)
			if (animator.parameters[i].nameHash == nameHash)
				return animator.parameters[i];

		return null;
	}
	
	public static float TimeUntilCurrentStateEnds(this Animator animator, int layerIndex = 0)
	{
		var curState = animator.GetCurrentAnimatorStateInfo(layerIndex);

		// Keeps only the position within the current loop: with normalizedTime 1.75 and length 2s,
		// curTime is 0.75 and the result is 2 - 1.5 = 0.5s remaining.
		var curTime = curState.normalizedTime % 1;

		return curState.length - curTime * curState.length;
	}	
	
	public static float Length(this Animator animator, int layerIndex = 0)
	{
		return animator.GetCurrentAnimatorStateInfo(layerIndex).length;
	}	
	
	public static float TimeSinceStateStarted(this Animator animator, int layerIndex = 0)
	{
		var curState = animator.GetCurrentAnimatorStateInfo(layerIndex);

		// Same fraction as above scaled by length: 1.75 with a 2s clip gives 1.5s into the current
		// loop.
		var curTime = curState.normalizedTime % 1;

		return curTime * curState.length;
	}
}
