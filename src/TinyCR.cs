/*
 * Static helpers that build Unity coroutine enumerators, which animate transforms, sprite colours
 * and numeric values over time. The common pattern is to apply a start value, optionally wait a
 * start delay, and then advance an elapsed counter by a per-frame delta. Each frame, elapsed /
 * time becomes a 0..1 progress, which an optional AnimationCurve can reshape (an empty curve
 * counts as absent) before it is used to interpolate. Several routines then snap to the end value
 * and run a completion callback. The enumerators do nothing until the caller starts them as
 * coroutines; Pop is the only member that starts one itself. Some routines advance by
 * MonoBehaviorUtility.dt and others by Time.deltaTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TinyCR {
	#region TransformCRs

	#region Pop
	
	/// <summary>
	/// Briefly enlarges the transform to 1 + growth and shrinks it back to 1 over popTime. It keeps
	/// the sign of the current x scale, so a mirrored sprite stays mirrored: with growth 0.1 and a
	/// negative x scale, it scales from (-1.1, 1.1, 1) to (-1, 1, 1). Any existing scale magnitude
	/// and z scale are replaced. When the object is inactive in the hierarchy it starts nothing and
	/// returns null.
	/// </summary>
	public static Coroutine Pop(Transform transform, float popTime = 0.1f, float growth = 0.1f) {
		Coroutine popCR = null;
		if(transform.gameObject.activeInHierarchy) {
			var sign = Mathf.Sign(transform.localScale.x);
			var maxScale = 1f + growth;
			popCR = MonoBehaviorUtility.StartCR(Scale(transform, new Vector3(maxScale * sign, maxScale, 1f), 
				new Vector3(1f * sign, 1f, 1f), popTime));		
		}
		return popCR;
	}

	#endregion

	#region Shake

	private const float HALF_PI = Mathf.PI/2;
	/// <summary>
	/// Returns the horizontal offset for one shake frame. The caller's elapsed i gives the
	/// normalized time t used by both curves, while phase advances by Time.deltaTime scaled by
	/// frequency and the frequency curve.
	/// </summary>
	static float ShakeXOffsetCalculation(float i, float time, float magnitude, float frequency, AnimationCurve magnitudeCurve, AnimationCurve frequencyCurve, ref float phase) {
        float t = Mathf.Clamp01(i / time);
        float freqAnim = frequencyCurve != null && frequencyCurve.length > 0 ? frequencyCurve.Evaluate(t) : 1f;
        // phase accumulates across frames through the ref, so a frequency curve changes speed
        // smoothly instead of jumping the phase.
        phase += Time.deltaTime * frequency * freqAnim;

        // Maps sin(phase) from -1..1 into about 0.18..0.82, so the Lerp below yields roughly -0.64
        // to +0.64 of max rather than the full range. At phase 0 the value is 0.5 and the offset
        // is 0.
        float sin = (Mathf.Sin(phase) + HALF_PI) / (Mathf.PI);
        float mag = magnitudeCurve != null && magnitudeCurve.length > 0 ? magnitudeCurve.Evaluate(t) : 1f;
        float max = magnitude * mag;
        float min = -max;

        float finalX = Mathf.Lerp(min, max, sin);
        return finalX;
	}

	/// <summary>
	/// Oscillates the transform's local x around its starting value for time seconds, re-applying
	/// the original z every frame, and then restores the whole original local position.
	/// </summary>
	public static IEnumerator Shake(Transform transform, float magnitude, float frequency, float time, AnimationCurve magnitudeCurve = null, AnimationCurve frequencyCurve = null, float startDelay = 0f) {
		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}

		// The X offset is added to the original localPosition.x, and the original position is
		// restored at the end.
		Vector3 original = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		float z = original.z;
		float i = 0f;
		float phase = 0f;
		
		while(i < time) {
			i += MonoBehaviorUtility.dt;

			float finalX = ShakeXOffsetCalculation(i, time, magnitude, frequency, magnitudeCurve, frequencyCurve, ref phase);

			transform.SetLocalX(original.x + finalX);
			transform.SetLocalZ(z);
			yield return null;
		}

		transform.localPosition = original;
	}

	/// <summary>
	/// Randomly jitters rotation every frame for args.time seconds, and also position when
	/// posShakeAmount is above 0. It then restores the captured rotation, and the captured local
	/// position only if position was shaken. shakeModifier scales only the rotation jitter, and
	/// useWorldRot switches between world and local rotation.
	/// </summary>
	public static IEnumerator Shake(Transform transform, ShakeParams args, float shakeModifier = 1f, bool useWorldRot = false) {
        if (args.startDelay > 0)
        {
            yield return new WaitForSeconds(args.startDelay);
		}

        Vector3 originalPos = transform.localPosition;
        Vector2 curPosV = Vector2.zero;

        Quaternion originalRot = useWorldRot ? transform.rotation : transform.localRotation;
        Vector3 origEuler = originalRot.eulerAngles;

        float i = 0f;
        while (i < args.time)
        {
            i += Time.deltaTime;
            float t = Mathf.Clamp01(i / args.time);

            float shakeAmount = args.rotateCurve != null && args.rotateCurve.length > 0 ? args.rotateCurve.Evaluate(t) : 1f;
            float moveAmount = args.positionCurve != null && args.positionCurve.length > 0 ? args.positionCurve.Evaluate(t) : 1f;

            // Each frame picks a fresh random point inside a unit sphere, so consecutive offsets
            // are not continuous. Rotation offsets are Euler degrees around the original angles,
            // scaled by the curves at progress t.
            Vector3 rotationAmount = origEuler + UnityEngine.Random.insideUnitSphere * (args.shakeAmount * shakeAmount * shakeModifier);
            Vector3 positionAmount = originalPos + UnityEngine.Random.insideUnitSphere * (args.posShakeAmount * moveAmount);

            // With shakeOnZAxis only the z angle varies; otherwise the z angle is forced to 0
            // whatever the original was.
            if (args.shakeOnZAxis)
            {
                rotationAmount.x = origEuler.x;
                rotationAmount.y = origEuler.y;
            }
            else
            {
                rotationAmount.z = 0f;
            }

            if (args.smoothShake)
            {
                // Smooth mode moves a fraction Time.deltaTime * smoothAmount of the way toward the
                // new random target each frame instead of snapping. In z-axis mode the blended
                // result is rebuilt from its z angle alone, so x and y angles become 0.
                if (useWorldRot)
                {
                    var result = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rotationAmount), Time.deltaTime * args.smoothAmount);
                    if (args.shakeOnZAxis) {
                        result = Quaternion.Euler(0f, 0f, result.eulerAngles.z);
                    }
                    transform.rotation = result;
                }
                else
                {
                    var result = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(rotationAmount), Time.deltaTime * args.smoothAmount);
                    if(args.shakeOnZAxis) {
                        result = Quaternion.Euler(0f, 0f, result.eulerAngles.z);
                    }
                    transform.localRotation = result;
                }
            }
            else
            {
                if (useWorldRot)
                {
                    transform.rotation = Quaternion.Euler(rotationAmount);
                } 
                else
                {
                    transform.localRotation = Quaternion.Euler(rotationAmount);
                }
            }

            if(args.posShakeAmount > 0) {
                if(args.smoothShake) {
                    // Vector2.SmoothDamp works on x and y only, with curPosV carrying the velocity
                    // between frames. Assigning the Vector2 result gives a local z of 0.
                    transform.localPosition = Vector2.SmoothDamp(transform.localPosition, positionAmount, ref curPosV, args.posSmoothTime);
                } else {
                    transform.localPosition = positionAmount;
                }
            }
            yield return null;
        }

        // Position is restored only when it was shaken, while the rotation is restored in both
        // cases.
        if (args.posShakeAmount > 0f)
        {
            transform.localPosition = originalPos;
        }

        if (useWorldRot)
        {
            transform.rotation = originalRot;
        }
        else
        {
            transform.localRotation = originalRot;
        }
	}

	/// <summary>
	/// Applies one shared offset to every transform, each relative to its own start position
	/// captured after the delay, and restores all start positions at the end. locals and zeds are
	/// indexed in step with transforms.
	/// </summary>
	public static IEnumerator Shake(Transform[] transforms, float magnitude, float frequency, float time, AnimationCurve magnitudeCurve = null, AnimationCurve frequencyCurve = null, float startDelay = 0f) {
		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}

		List<Vector3> locals = new List<Vector3>();
		List<float> zeds = new List<float>();
		for(int i = 0; i < transforms.Length; ++i) {
			Transform cur = transforms[i];
			locals.Add(new Vector3(cur.localPosition.x, cur.localPosition.y, cur.localPosition.z));
			zeds.Add(cur.localPosition.z);
		}
		float i2 = 0f;
		float phase = 0f;
		
		while(i2 < time) {
			i2 += MonoBehaviorUtility.dt;

            float finalX = ShakeXOffsetCalculation(i2, time, magnitude, frequency, magnitudeCurve, frequencyCurve, ref phase);

			for(int i3 = 0; i3 < transforms.Length; ++i3) {
				transforms[i3].SetLocalX(locals[i3].x + finalX);
				transforms[i3].SetLocalZ(zeds[i3]);
			}
			yield return null;
		}

		for(int i = 0; i < transforms.Length; ++i) {
			transforms[i].localPosition = locals[i];
		}
	}

	#endregion

	#region Tint
	/// <summary>
	/// Sets startColor immediately, even before the delay, then blends toward endColor.
	/// LerpUnclamped lets curve values outside 0..1 overshoot. No colour is set after the loop, so
	/// the final colour is the one computed at progress 1.
	/// </summary>
	public static IEnumerator Tint(SpriteRenderer sprite, Color startColor, Color endColor, float time, AnimationCurve animCurve = null, float startDelay = 0f) {
		sprite.color = startColor;

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}
		
		var i = 0f;
		while(i < time) {
			i += MonoBehaviorUtility.dt; 				
			
			var progress = Mathf.Clamp01(i / time);
			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
			sprite.color = Color.LerpUnclamped(startColor, endColor, animVal);
			
			yield return null;
		}		
	}	
	#endregion

	#region MoveWorld
	/// <summary>
	/// Moves It in world space from the position it has when the move starts toward a target
	/// re-read from GetPos every frame, so the target may move during the tween. T grows by
	/// deltaTime / Duration without clamping: with Duration 0.5 at 60 fps it gains about 0.033 per
	/// frame, and on the last frame it may exceed 1 before the curve is evaluated.
	/// </summary>
	public static IEnumerator MoveItWorld(Transform It, Func<Vector3?> GetPos, float Duration, float Delay = 0, AnimationCurve Curve = null, Action OnFinished = null)
	{
		if (It) {
			if (Delay > 0) {
				yield return Wait(Delay);
			}
			// A Duration of 0 or less skips tweening and goes straight to the final placement.
			// CurrentPosition is read after the delay, not when the routine is created.
			if (Duration > 0) {
				Vector3 		CurrentPosition = It.position;
				float			Speed = 1 / Duration;
				float			T = 0;

				while (T < 1 && It) {
					T += Time.deltaTime * Speed;
					Vector3? TargetPos = GetPos();
					// A null target ends the loop early, but the final placement and OnFinished
					// still run.
					if (TargetPos == null) {
						break;
					}
					It.position = Vector3.LerpUnclamped(CurrentPosition, TargetPos.Value, Curve == null ? T : Curve.Evaluate(T));
					yield return null;
				}
			}
			// The loop also stops if It is destroyed, which is why It is checked again before the
			// final snap to GetPos().
			if (It) {
				It.SetPosition(GetPos());
			}

			OnFinished.SafeInvoke();
		}

		yield break;
	}

	#endregion

	#region Wait

	public static YieldInstruction Wait(float Seconds)
	{
		return new WaitForSeconds(Seconds);
	}

	#endregion


	#region Fade
	/// <summary>
	/// Pushes interpolated alpha values into alphaSetter. When the setter is null, only the timing
	/// and finishedAction take effect.
	/// </summary>
	public static IEnumerator Fade(Action<float> alphaSetter, float startAlpha, float endAlpha, float time, AnimationCurve animCurve = null, float startDelay = 0f, Action finishedAction = null) {		
			
		if(alphaSetter != null) {		
			alphaSetter(startAlpha);
		}
		
		if(startDelay > 0) {				
			yield return new WaitForSeconds(startDelay);
		}

		var i = 0f;
		while(i < time) {			
			i += Time.deltaTime;				
		
			var progress = Mathf.Clamp01(i / time);
			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;										
			var finalAlpha = Mathf.LerpUnclamped(startAlpha, endAlpha, animVal);
												
			if(alphaSetter != null) {
				alphaSetter(finalAlpha);
			}
			// Skips the yield on the iteration that reaches time, so the endAlpha assignment and
			// finishedAction happen in the same frame as the last interpolated value.
			if (i < time) {
				yield return null;
			} 
		}
		if(alphaSetter != null) {
			alphaSetter(endAlpha);
		}
		
		if(finishedAction != null) {
			finishedAction();
		}
	}	
	#endregion

	#region RetroAlphaFlicker(
	/// <summary>
	/// Alternates alpha between startAlpha and endAlpha, holding each value for maxFlickerTime *
	/// curve(progress) seconds. With the default linear progress, holds start near zero and
	/// lengthen; for example, maxFlickerTime 0.2 gives a 0.1 s hold halfway through. The first
	/// switch happens on the first frame and sets startAlpha. When time has elapsed, it sets
	/// endAlpha and calls onFinished.
	/// </summary>
	public static IEnumerator RetroAlphaFlicker(Action<float> setAlphaCallback,
		float startAlpha, float endAlpha, float maxFlickerTime,
		float time, AnimationCurve animCurve = null, Action onFinished = null, float startDelay = 0f) {

		int dir = 1;
		float curAlpha = startAlpha;
		float curFlickerTime = 0f;
		if(startDelay > 0) {
			yield return new WaitUntil(startDelay, MonoBehaviorUtility.NotPaused);
		}

		var i = 0f;
		while(i < time) {			
			i += MonoBehaviorUtility.dt;					
			curFlickerTime -= MonoBehaviorUtility.dt;
			if(curFlickerTime <= 0) {
				var progress = Mathf.Clamp01(i / time);
				var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
				curFlickerTime = maxFlickerTime * animVal;
				curAlpha = dir == 1 ? startAlpha : endAlpha;
				if(setAlphaCallback != null) {
					setAlphaCallback(curAlpha);
				}
				dir *= -1;
			}
			yield return null;
		}
		if(setAlphaCallback != null) {
			setAlphaCallback(endAlpha);
		}
		if(onFinished != null) {
			onFinished();
		}
	}
	#endregion

	#region Move

	/// <summary>
	/// Tweens localPosition from startPos to endPos. i is clamped, so the last frame evaluates at
	/// exactly progress 1. The per-axis formula extrapolates when the curve leaves 0..1.
	/// </summary>
	public static IEnumerator Move(Transform trans, Vector3 startPos, Vector3 endPos, float time, AnimationCurve animCurve = null, bool hideWhenFinished = false, float startDelay = 0f, Action finishAction = null, Func<bool> stopMovePredicate = null, bool pauseOnGamePause = false) {		
		trans.localPosition = startPos;

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}
        
		var i = 0f;
		while(i < time) {
		    i += Time.deltaTime;				
    
			i = Mathf.Clamp(i, 0, time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(i / time) : i / time;
			
			var x = startPos.x + (endPos.x - startPos.x) * animVal;
			var y = startPos.y + (endPos.y - startPos.y) * animVal;
			var z = startPos.z + (endPos.z - startPos.z) * animVal;

			trans.localPosition = new Vector3(x, y, z);

			// A true predicate ends the routine right after this frame's position is set, skipping
			// hideWhenFinished and finishAction.
			if(stopMovePredicate != null && stopMovePredicate()) {
				yield break;
			}

			if(pauseOnGamePause) {
				yield return new WaitWhile(MonoBehaviorUtility.IsPaused);
			} else {
				yield return null;
			}
		}

		if(trans != null && hideWhenFinished) {
			trans.gameObject.SetActive(false);
		}

		if(finishAction != null) {
			finishAction();
		}
        
		// The extra yield keeps the coroutine running for one more frame after finishAction.
		yield return null;
	}

	/// <summary>
	/// Re-reads both endpoints every frame, so either may move. The Vector2 casts drop z, which
	/// sets local z to 0 on assignment, and Vector2.Lerp clamps the curve value to 0..1, unlike the
	/// per-axis formula in the Vector3 overload.
	/// </summary>
	public static IEnumerator Move(Transform trans, Func<Vector3> startPos, Func<Vector3> endPos, float time, AnimationCurve animCurve = null, bool hideWhenFinished = false, float startDelay = 0f, Action finishAction = null, Func<bool> stopMovePredicate = null, bool pauseOnGamePause = false) {
		trans.localPosition = startPos();

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}
        
		var i = 0f;
		while(i < time) {
		    i += Time.deltaTime;				
    
			i = Mathf.Clamp(i, 0, time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(i / time) : i / time;

			var curStart = (Vector2) startPos();
			var curEnd = (Vector2) endPos();

			var finalPos = Vector2.Lerp(curStart, curEnd, animVal);
			
			trans.localPosition = finalPos;

			if(stopMovePredicate != null && stopMovePredicate()) {
				yield break;
			}

			if(pauseOnGamePause) {
				yield return new WaitWhile(MonoBehaviorUtility.IsPaused);
			} else {
				yield return null;
			}
		}

		if(trans != null && hideWhenFinished) {
			trans.gameObject.SetActive(false);
		}

		if(finishAction != null) {
			finishAction();
		}
        
		yield return null;
	}

	/// <summary>
	/// Uses the same timing as the Transform overload but passes each position to action, so any
	/// value can be animated. action is called without a null check, including before the delay.
	/// </summary>
	public static IEnumerator Move(Action<Vector3> action, Vector3 startPos, Vector3 endPos, float time, AnimationCurve animCurve = null, float startDelay = 0f, Action finishAction = null, Func<bool> stopMovePredicate = null, bool pauseOnGamePause = false) {
		action(startPos);

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}
        
		var i = 0f;
		while(i < time) {
		    i += Time.deltaTime;				
    
			i = Mathf.Clamp(i, 0, time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(i / time) : i / time;
			
			var x = startPos.x + (endPos.x - startPos.x) * animVal;
			var y = startPos.y + (endPos.y - startPos.y) * animVal;
			var z = startPos.z + (endPos.z - startPos.z) * animVal;

			action(new Vector3(x, y, z ));

			if(stopMovePredicate != null && stopMovePredicate()) {
				yield break;
			}

			if(pauseOnGamePause) {
				yield return new WaitWhile(MonoBehaviorUtility.IsPaused);
			} else {
				yield return null;
			}
		}

		if(finishAction != null) {
			finishAction();
		}
        
		yield return null;
	}

	/// <summary>
	/// Uses the curve value itself as the x and y scale and keeps z, so the curve defines absolute
	/// scale. Without a curve the scale grows linearly from near 0 to 1. There is no delay and no
	/// final snap.
	/// </summary>
	public static IEnumerator ScaleFromCurve(Transform trans, float time, AnimationCurve animCurve) {
		
		var i = 0f;
		while(i < time) {
			i += Time.deltaTime;
			i = Mathf.Clamp(i, 0, time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(i / time) : i / time;
			
			var x = animVal;
			var y = animVal;

			trans.localScale = new Vector3(x, y, trans.localScale.z);

			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Tweens localScale per axis and snaps to endScale afterwards, so the end scale is exact even
	/// when the curve does not finish at 1.
	/// </summary>
	public static IEnumerator Scale(Transform trans, Vector3 startScale, Vector3 endScale, float time, AnimationCurve animCurve = null, bool hideWhenFinished = false, float startDelay = 0f, bool bounceEffect = false) {
		trans.localScale = startScale;

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}

		var i = 0f;
		while(i < time) {
			i += Time.deltaTime;
			i = Mathf.Clamp(i, 0, time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(i / time) : i / time;
			
			var x = startScale.x + (endScale.x - startScale.x) * animVal;
			var y = startScale.y + (endScale.y - startScale.y) * animVal;
			var z = startScale.z + (endScale.z - startScale.z) * animVal;

			trans.localScale = new Vector3(x, y, z);

			if(i < time) {
				yield return null;
			} 
		}

		trans.localScale = endScale;
		yield return null;
	}

	/// <summary>
	/// Places trans at bez.A, follows bez.Evaluate over the eased progress, and finishes at bez.C.
	/// useWorldTransform switches all three between world and local position. A true
	/// stopMovePredicate skips the final placement and finishAction.
	/// </summary>
	public static IEnumerator MoveAlongBezier(Transform trans, TinyBezier2 bez, float time, AnimationCurve animCurve = null, float startDelay = 0f, Action finishAction = null, Func<bool> stopMovePredicate = null, bool pauseOnGamePause = false, bool useWorldTransform = false) {

        if(useWorldTransform) {
            trans.position = bez.A;
        } else {
		    trans.localPosition = bez.A;
	    }

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}

        float i = 0f;
        
        while(i < time) {            
            
			i += Time.deltaTime;			
			var percent = Mathf.Clamp01(i / time);

			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(percent) : percent;

			if(useWorldTransform) {
				trans.position = bez.Evaluate(animVal);
			} else {
				trans.localPosition = bez.Evaluate(animVal);
			}

			if(stopMovePredicate != null && stopMovePredicate()) {
				yield break;
			}

			// Waits only if the game is paused at this moment, and this wait comes in addition to
			// the normal frame yield below.
			if(pauseOnGamePause && MonoBehaviorUtility.IsPaused()) {
				yield return new WaitWhile(MonoBehaviorUtility.IsPaused);
			}			
            if(i < time) {
                yield return null;
            }            
        }
        if(useWorldTransform) {
            trans.position = bez.C;
		} else {
            trans.localPosition = bez.C;
		}

		finishAction.SafeInvoke();
    }
	#endregion

	#region Bulge
	/// <summary>
	/// Scales from min toward max over the first half of time using animCurveOut, then counts i
	/// back down to 0 using animCurveIn, so the in curve is read from its end toward its start. i
	/// is not clamped: with time 1 (ht 0.5), the out phase can end with i slightly above 0.5 and a
	/// scale just past max, and the in phase can end slightly below 0. The routine stops early if
	/// trans is destroyed, and finally snaps to min.
	/// </summary>
	public static IEnumerator Bulge(Transform trans, Vector3 min, Vector3 max, float time, AnimationCurve animCurveOut = null,
			AnimationCurve animCurveIn = null, float startDelay = 0f) {
		
		if(trans != null) {
			trans.localScale = min;
		}

		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}

		var i = 0f;
		var ht = time/2f;
		while(i < ht && trans != null) {

			i += Time.deltaTime; 

			var animVal = animCurveOut != null && animCurveOut.length > 0 ? animCurveOut.Evaluate(i / ht) : i / ht;

			var x = min.x + (max.x - min.x) * animVal;
			var y = min.y + (max.y - min.y) * animVal;
			var z = min.z + (max.z - min.z) * animVal;

			trans.localScale = new Vector3(x, y, z);

			yield return null;
		}
		while(i > 0 && trans != null) {

			i -= Time.deltaTime; 

			var animVal = animCurveIn != null && animCurveIn.length > 0 ? animCurveIn.Evaluate(i / ht) : i / ht;

			var x = min.x + (max.x - min.x) * animVal;
			var y = min.y + (max.y - min.y) * animVal;
			var z = min.z + (max.z - min.z) * animVal;

			trans.localScale = new Vector3(x, y, z);

			yield return null;
		}

		if(trans != null) {
			trans.localScale = min;
		}

		yield return null;
	}

	#endregion

	#endregion // TransformCRs


	#region Counters
	/// <summary>
	/// Counts from startInt to endInt, rounding each interpolated value with Mathf.RoundToInt,
	/// which sends halves to the even neighbour: from 0 to 10 at progress 0.25 the value 2.5
	/// becomes 2. After the loop endInt is delivered, and then finishedAction runs.
	/// </summary>
	public static IEnumerator IntCounter(Action<int> intSetter, int startInt, int endInt, float time, AnimationCurve animCurve = null, float startDelay = 0f, Action finishedAction = null) {
		
		if(intSetter != null) {		
			intSetter(startInt);
		}
		
		if(startDelay > 0) {				
			yield return new WaitForSeconds(startDelay);
		}

		var i = 0f;
		while(i < time) {
			i += Time.deltaTime;				
		
			var progress = Mathf.Clamp01(i / time);
			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
			var final = Mathf.RoundToInt(Mathf.LerpUnclamped(startInt, endInt, animVal));

			if(intSetter != null) {
				intSetter(final);
			}
			if (i < time) {
				yield return null;
			} 
		}
		if(intSetter != null) {
			intSetter(endInt);
		}
		
		if(finishedAction != null) {
			finishedAction();
		}
	}

	/// <summary>
	/// Works like IntCounter for floats. roundToInt rounds only the values produced inside the
	/// loop; the value delivered after the loop is endFloat, unrounded.
	/// </summary>
	public static IEnumerator FloatCounter(Action<float> floatSetter, float startFloat, float endFloat, float time, AnimationCurve animCurve = null, float startDelay = 0f, Action finishedAction = null, bool roundToInt = false) {
		
		if(floatSetter != null) {		
			floatSetter(startFloat);
		}
		
		if(startDelay > 0) {				
			yield return new WaitForSeconds(startDelay);
		}

		var i = 0f;
		while(i < time) {
			i += Time.deltaTime;				
		
			var progress = Mathf.Clamp01(i / time);
			var animVal = animCurve != null && animCurve.length > 0 ? animCurve.Evaluate(progress) : progress;
			var finalFloat = Mathf.LerpUnclamped(startFloat, endFloat, animVal);
			var final = roundToInt ? Mathf.RoundToInt(finalFloat) : finalFloat;

			if(floatSetter != null) {
				floatSetter(final);
			}
			if (i < time) {
				yield return null;
			} 
		}
		if(floatSetter != null) {
			floatSetter(endFloat);
		}
		
		if(finishedAction != null) {
			finishedAction();
		}
	}
	#endregion	
}
