/*
 * Drives a pooled numeric field with a label, an optional slider and a value text. Spawn builds or
 * reuses an instance and resolves its child components once. SetContent sets the decimals, the
 * optional bounds and the callbacks. The slider and text handlers both go through SetValue, which
 * clamps the value, updates the label and calls onUpdate only on a real change. Destroy returns
 * the instance to the pool under the same name Spawn uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Func_Float = System.Func<float>;
using Action_Float = System.Action<float>;

public class CmpValueLabelPair : TinyCmp
{
	#region instafind
	private const string CMP_NAME = "CmpValueLabelPair";
	/// <summary>
	/// Static, so every instance shares the one prefab reference that ObjFromPrefab fills through
	/// its ref parameter.
	/// </summary>
	private static GameObject prefab;
	/// <summary>
	/// Set by Instafind and checked by Spawn, so a reused instance skips the component lookup.
	/// </summary>
	[System.NonSerialized] public bool instafound = false;
	[System.NonSerialized] public BoxCollider2D ValueBacking_BoxCollider2D;
	[System.NonSerialized] public BoxCollider2D SliderBacking_BoxCollider2D;
	[System.NonSerialized] public ChatInput ValueBacking_ChatInput;
	[System.NonSerialized] public UnityEngine.Transform CmpValueLabelPair_Transform;
	[System.NonSerialized] public UnityEngine.Transform Label_Transform;
	[System.NonSerialized] public UnityEngine.Transform Background_Transform;
	[System.NonSerialized] public UnityEngine.Transform ValueBacking_Transform;
	[System.NonSerialized] public UnityEngine.Transform ValueLabel_Transform;
	[System.NonSerialized] public UnityEngine.Transform SliderBacking_Transform;
	[System.NonSerialized] public UnityEngine.Transform SliderThumb_Transform;
	[System.NonSerialized] public UnityEngine.Transform SliderForeground_Transform;
	[System.NonSerialized] public UIButton SliderBacking_UIButton;
	[System.NonSerialized] public UIInput ValueBacking_UIInput;
	[System.NonSerialized] public UIKeyBinding ValueBacking_UIKeyBinding;
	[System.NonSerialized] public UILabel Label_UILabel;
	[System.NonSerialized] public UILabel ValueLabel_UILabel;
	[System.NonSerialized] public UISlider SliderBacking_UISlider;
	[System.NonSerialized] public UISliderColors SliderBacking_UISliderColors;
	[System.NonSerialized] public UISprite Background_UISprite;
	[System.NonSerialized] public UISprite ValueBacking_UISprite;
	[System.NonSerialized] public UISprite SliderBacking_UISprite;
	[System.NonSerialized] public UISprite SliderThumb_UISprite;
	[System.NonSerialized] public UISprite SliderForeground_UISprite;
	[System.NonSerialized] public ValueLabelReceiver CmpValueLabelPair_ValueLabelReceiver;
	#endregion
	
	#region api
	private Func_Float _onRefresh = null;
	private Action_Float _onUpdate = null;

	private bool _useMax = false;
	private bool _useMin = false;
	private bool _enableSlider = false;
	/// <summary>
	/// Float extremes act as no bound: Mathf.Clamp leaves any value unchanged while a bound is
	/// unset.
	/// </summary>
	private float _maxValue = float.MaxValue;
	private float _minValue = float.MinValue;

	private int _decimalPlaces = 0;
	/// <summary>
	/// Both heights are 0, so Height returns 0 whether or not the slider is enabled.
	/// </summary>
	private const float NONSLIDER_HEIGHT = 0;
	private const float SLIDER_HEIGHT = 0;


	private float _value = 0;

	private string _decimalFormat ="";
	#endregion

	private void Instafind()
	{
		Dictionary<string, UnityEngine.Component> d ;
		// Builds a name-keyed lookup of the GameObject's components; each Set call below copies
		// one entry into its matching field.
		InstaFinderUtils.Dic(gameObject, out d);
		this.instafound = true;
		InstaFinderUtils.Set(ref ValueBacking_BoxCollider2D, "ValueBacking_BoxCollider2D", d);
		InstaFinderUtils.Set(ref SliderBacking_BoxCollider2D, "SliderBacking_BoxCollider2D", d);
		InstaFinderUtils.Set(ref ValueBacking_ChatInput, "ValueBacking_ChatInput", d);
		InstaFinderUtils.Set(ref CmpValueLabelPair_Transform, "CmpValueLabelPair_Transform", d);
		InstaFinderUtils.Set(ref Label_Transform, "Label_Transform", d);
		InstaFinderUtils.Set(ref Background_Transform, "Background_Transform", d);
		InstaFinderUtils.Set(ref ValueBacking_Transform, "ValueBacking_Transform", d);
		InstaFinderUtils.Set(ref ValueLabel_Transform, "ValueLabel_Transform", d);
		InstaFinderUtils.Set(ref SliderBacking_Transform, "SliderBacking_Transform", d);
		InstaFinderUtils.Set(ref SliderThumb_Transform, "SliderThumb_Transform", d);
		InstaFinderUtils.Set(ref SliderForeground_Transform, "SliderForeground_Transform", d);
		InstaFinderUtils.Set(ref SliderBacking_UIButton, "SliderBacking_UIButton", d);
		InstaFinderUtils.Set(ref ValueBacking_UIInput, "ValueBacking_UIInput", d);
		InstaFinderUtils.Set(ref ValueBacking_UIKeyBinding, "ValueBacking_UIKeyBinding", d);
		InstaFinderUtils.Set(ref Label_UILabel, "Label_UILabel", d);
		InstaFinderUtils.Set(ref ValueLabel_UILabel, "ValueLabel_UILabel", d);
		InstaFinderUtils.Set(ref SliderBacking_UISlider, "SliderBacking_UISlider", d);
		InstaFinderUtils.Set(ref SliderBacking_UISliderColors, "SliderBacking_UISliderColors", d);
		InstaFinderUtils.Set(ref Background_UISprite, "Background_UISprite", d);
		InstaFinderUtils.Set(ref ValueBacking_UISprite, "ValueBacking_UISprite", d);
		InstaFinderUtils.Set(ref SliderBacking_UISprite, "SliderBacking_UISprite", d);
		InstaFinderUtils.Set(ref SliderThumb_UISprite, "SliderThumb_UISprite", d);
		InstaFinderUtils.Set(ref SliderForeground_UISprite, "SliderForeground_UISprite", d);
		InstaFinderUtils.Set(ref CmpValueLabelPair_ValueLabelReceiver, "CmpValueLabelPair_ValueLabelReceiver", d);
	}

	public static CmpValueLabelPair Spawn(UnityEngine.Transform parent)
	{
		CmpValueLabelPair cmp = TinyCmp.ObjFromPrefab<CmpValueLabelPair>(ref prefab, CMP_NAME, parent);
		if(!cmp.instafound) { cmp.Instafind(); }
		return cmp;
	}

	public float Height()
	{
		return (_enableSlider) ? SLIDER_HEIGHT : NONSLIDER_HEIGHT;
	}
		
	/// <summary>
	/// Clears the bounds and slider state first so nothing carries over from an earlier use. The
	/// callbacks are assigned only after the first text is written, so the initial value never
	/// fires onUpdate.
	/// </summary>
	public void SetContent(Action_Float onUpdate, int decimals, float value, float? min = null, float? max = null, Func_Float onRefresh = null)
	{
		_decimalPlaces = decimals;
		_maxValue = float.MaxValue;
		_minValue = float.MinValue;
		_useMin = false;
		_useMax = false;


		_enableSlider = false;


		_decimalFormat = "0";
		if(_decimalPlaces > 0)
		{
			// For decimals = 2, ".".PadRight(3, '0') gives ".00" and the format becomes "0.00", so
			// 3.14159 shows as "3.14". A value of 0 or below keeps "0" and shows whole numbers.
			_decimalFormat += ".".PadRight(decimals + 1, '0');
		}

		if(max != null)
		{
			_useMax = true;
			_maxValue = (float)max;
		}
		

		if(min!=null)
		{
			_useMin= true;
			_minValue = (float)min;
		}

		// The slider needs both bounds; a single bound still clamps but keeps the slider hidden.
		_enableSlider = _useMin && _useMax;
		if(_enableSlider)
		{
			SliderBacking_Transform.SetActive(true);
		}
		else
		{
			SliderBacking_Transform.SetActive(false);
		}	
		// Example: min 0, max 10 and value 15 store and show 10.
		_value = Mathf.Clamp(value, _minValue, _maxValue);
		SetValueText();
		_onRefresh = onRefresh;
		_onUpdate = onUpdate;
	}


	/// <summary>
	/// With max 10 and a stored value of 10, SetValue(15) clamps to 10, sees no change and neither
	/// updates the label nor calls onUpdate.
	/// </summary>
	private void SetValue(float val)
	{
		float oldVal = _value;
		_value = Mathf.Clamp(val, _minValue, _maxValue);
		if(oldVal != _value)
		{
			SetValueText();
			if (_onUpdate != null)
			{
				_onUpdate(_value);
			}
		}
	}

	private void SetValueText()
	{
		ValueLabel_UILabel.text = _value.ToString (_decimalFormat);
	}

	private void OnSliderUpdate()
	{

		// The slider's 0..1 fraction maps onto the bounds: with min 0 and max 100, a slider at
		// 0.25 gives 25.
		SetValue(Mathf.Lerp(_minValue, _maxValue, SliderBacking_UISlider.value));
	}

	private void OnInputUpdate()
	{
		string text = ValueLabel_UILabel.text;
		float temp = 0;
		// Text that fails to parse leaves the value as it was. A parsed number still passes
		// through SetValue for clamping.
		if(float.TryParse(text, out temp))
		{
			SetValue(temp);
		}
	}

	public override void Destroy()
	{
		base.Destroy();
		// Returns the instance to the pool under CMP_NAME, the key Spawn loads it with.
		TinyObjectPooling.Despawn(this, CMP_NAME);
	}
}
