/*
 * Drives one Spine-animated figure or chest in a scene, together with a shadow plane and an
 * optional selection light. Awake fills the component fields and creates the property blocks.
 * SetContent (for cards) or SetChest (for chests) then sets up the skeleton. Tick advances the
 * card animations, the selection light and the highlight pulse by one step. Show fades the
 * skeleton's alpha through a coroutine run by GAME.RunCR, PlayAnimSequence chains animations
 * through a coroutine on this component, and UseHighlight and Tick tint the Spine renderer through
 * matPropBlock.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Spine.Unity;
using UnityEngine.Rendering;

namespace PRIDALIN.ArenaStars
{
  public class SceneProp : MonoBehaviour
  {
    [NonSerialized] public MeshCollider ShadowPlane_Prefab_MeshCollider;
    [NonSerialized] public MeshFilter SpineRenderer_MeshFilter;
    [NonSerialized] public MeshFilter ShadowPlane_Prefab_MeshFilter;
    [NonSerialized] public MeshRenderer SpineRenderer_MeshRenderer;
    [NonSerialized] public MeshRenderer ShadowPlane_Prefab_MeshRenderer;
    [NonSerialized] public SceneProp SceneProp_SceneProp;
    [NonSerialized] public SkeletonAnimation SpineRenderer_SkeletonAnimation;
    [NonSerialized] public SortingGroup ShadowPlane_Prefab_SortingGroup;
    [NonSerialized] public SpineBillboard SpineRenderer_SpineBillboard;
    [NonSerialized] public Transform SceneProp_Transform;
    [NonSerialized] public Transform Visual3D_Transform;
    [NonSerialized] public Transform SpineRenderer_Transform;
    [NonSerialized] public Transform ShadowPlane_Prefab_Transform;

    void Awake()
    {
      // InstaFinderUtils.Dic builds a component map for this game object, and each Set call fills
      // one field from it using a key equal to the field's name, so renaming a field also means
      // changing its key.
      var gameObjectDictionary = new Dictionary<string, UnityEngine.Component>();

      InstaFinderUtils.Dic(this.gameObject, out gameObjectDictionary);
      InstaFinderUtils.Set(ref this.ShadowPlane_Prefab_MeshCollider, "ShadowPlane_Prefab_MeshCollider", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SpineRenderer_MeshFilter, "SpineRenderer_MeshFilter", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.ShadowPlane_Prefab_MeshFilter, "ShadowPlane_Prefab_MeshFilter", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SpineRenderer_MeshRenderer, "SpineRenderer_MeshRenderer", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.ShadowPlane_Prefab_MeshRenderer, "ShadowPlane_Prefab_MeshRenderer", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SceneProp_SceneProp, "SceneProp_SceneProp", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SpineRenderer_SkeletonAnimation, "SpineRenderer_SkeletonAnimation", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.ShadowPlane_Prefab_SortingGroup, "ShadowPlane_Prefab_SortingGroup", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SpineRenderer_SpineBillboard, "SpineRenderer_SpineBillboard", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SceneProp_Transform, "SceneProp_Transform", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.Visual3D_Transform, "Visual3D_Transform", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.SpineRenderer_Transform, "SpineRenderer_Transform", gameObjectDictionary);
      InstaFinderUtils.Set(ref this.ShadowPlane_Prefab_Transform, "ShadowPlane_Prefab_Transform", gameObjectDictionary);

      // spineSkeleton points at the same SkeletonAnimation component, so SetChest and SetContent
      // act on the one that was found here.
      spineSkeleton = SpineRenderer_SkeletonAnimation;
      // Spine renderer first, shadow plane second.
      renderers = new MeshRenderer[] { this.SpineRenderer_MeshRenderer, this.ShadowPlane_Prefab_MeshRenderer };
      matPropBlock = new MaterialPropertyBlock();
      matPropBlockSpineBillboard = new MaterialPropertyBlock();
    }

    public SkeletonAnimation spineSkeleton;
    public TeamFighterDef fighterDef;
    private PrincessDef _princessDef;

    private TinySpineAnimationInst _animations;
    public int index;
    public GenEffect selectionLight;
    /// <summary>
    /// showing records the requested state, and currentAlpha holds the last alpha written by
    /// SetRenderersAlpha; Show fades from currentAlpha, so an interrupted fade picks up from where
    /// it stopped.
    /// </summary>
    [NonSerialized] public bool showing = true;
    [NonSerialized] public float currentAlpha = 1.0f;
    /// <summary>
    /// Grows by unscaled time in Tick and drives the sine pulse of the highlight.
    /// </summary>
    public float accumTime;
    public bool useHighlight;
    [NonSerialized] public MeshRenderer[] renderers;

    public Coroutine currentAnimSequence;
    public Coroutine currentShowCR;
    private bool _finishedSequenceAnim;

    public int cardDefId;

    public MaterialPropertyBlock matPropBlock;
    public MaterialPropertyBlock matPropBlockSpineBillboard;
    /// <summary>
    /// Shader property ids are looked up once and shared by all instances.
    /// </summary>
    public static int pinkMaskTexID = Shader.PropertyToID("_PinkMask");
    public static int overlayColor = Shader.PropertyToID("_OverlayColor");
    public static int hue = Shader.PropertyToID("_Hue");
    public static int saturation = Shader.PropertyToID("_Saturation");
    public static int brightness = Shader.PropertyToID("_Brightness");
    public static int tint = Shader.PropertyToID("_Color");

    public Coroutine Show(bool show = true, float fadeTime = 0.3f)
    {
      // The shadow plane switches at once; only the skeleton fades.
      this.ShadowPlane_Prefab_MeshRenderer.enabled = show;

      // Any fade still running is stopped first, so two fades never write alpha at the same time.
      GAME.StopCR(ref currentShowCR);

      // Fades out when it was showing, or when the skeleton is still partly visible even though
      // showing is already false; && binds before ||, so each side is one condition. Example:
      // showing true, alpha 1, Show(false) fades 1 to 0 over 0.3 s on the fastToSlow curve.
      if (showing && !show || (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null && SpineRenderer_SkeletonAnimation.Skeleton.A > 0 && !show))
      {
        showing = false;
        // The selection light is hidden as soon as hiding begins.
        SetSelected(false);
        currentShowCR = GAME.RunCR(TinyCR.Fade(SetRenderersAlpha, currentAlpha, 0f, fadeTime, TinyUI.curves.fastToSlow, 0f, null));
      }
      else if (!showing && show || (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null && SpineRenderer_SkeletonAnimation.Skeleton.A < 1 && show))
      {
        // The fade-in mirrors the fade-out: it runs when hidden, or when alpha is below 1 even
        // though showing is already true.
        showing = true;
        currentShowCR = GAME.RunCR(TinyCR.Fade(SetRenderersAlpha, currentAlpha, 1f, fadeTime, TinyUI.curves.fastToSlow, 0f, null));
      }

      return currentShowCR;
    }

    /// <summary>
    /// Only the Spine skeleton's alpha changes, not the mesh renderers; without a skeleton, neither
    /// alpha nor currentAlpha is touched.
    /// </summary>
    public void SetRenderersAlpha(float alpha)
    {
      if (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null)
      {
        SpineRenderer_SkeletonAnimation.Skeleton.A = alpha;
        currentAlpha = alpha;
      }
    }

    public void AddSelectionLight()
    {
      GenEffectDef genDef = null;
      GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GELightSilo, ref genDef);

      GenEffect lightPrefab = TinyRes.LoadRes<GenEffect>("GenEffect");
      // Spawned from the pool at the origin, then set to follow this transform at the screen's
      // light offset, and kept inactive until SetSelected(true).
      selectionLight = TinyObjectPooling.Spawn<GenEffect>(lightPrefab, Vector3.zero, Quaternion.identity);
      selectionLight.SetContent(genDef, null, null, null);
      selectionLight.FollowTransform(transform, (Vector3)ScreenMain.instance.lightSelectionOffset);
      selectionLight.gameObject.SetActive(false);
    }

    public void SetSelected(bool selected)
    {
      if (selectionLight != null)
      {
        selectionLight.gameObject.SetActive(selected);
      }
    }

    public void SetContent(CardInst cardInst)
    {
      // The skeleton alpha is saved and restored around the re-setup, so a content change keeps
      // the current fade state; without a skeleton the saved value stays 0 and is not written
      // back.
      float alpha = 0.0f;
      if (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null)
      {
        alpha = SpineRenderer_SkeletonAnimation.Skeleton.A;
      }

      this.cardDefId = cardInst.cardDefId;

      string equippedSkin = string.Empty;

      // Troop cards use the fighter definition with no skin, and Hero cards use the princess
      // definition with the skin the player equipped. Any other card type keeps the earlier
      // _animations, which is null on a first call.
      if (cardInst.CardDef.cardType == eCardType.Troop)
      {
        this.fighterDef = TinyDefinition.LookupDefinition<TeamFighterDef>(cardInst.CardDef.typeDefId);
        this._animations = new TinySpineAnimationInst(null, this.fighterDef.animationDef, this.fighterDef, this.spineSkeleton, false);
      }
      else if (cardInst.CardDef.cardType == eCardType.Hero)
      {
        _princessDef = TinyDefinition.LookupDefinition<PrincessDef>(cardInst.CardDef.typeDefId);
        this._animations = new TinySpineAnimationInst(null, this._princessDef.animationDef, this._princessDef, this.spineSkeleton, false);
        equippedSkin = PlayerManager.GetEquippedSkinNameForHero(_princessDef.id);
      }

      this._animations.Initialize(eUnitFacingDirection.Right, equippedSkin);
      this._animations.PlayAnimation(eSpineAnimationType.Idle, 0f, 1f, true, null);

      if (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null)
      {
        SpineRenderer_SkeletonAnimation.Skeleton.A = alpha;
      }
    }

    public void PlayAnimation(eSpineAnimationType animType, Action onFinished = null, bool loop = false)
    {
      if (this._animations != null)
      {
        this._animations.PlayAnimation(animType, 0f, 1f, loop, onFinished);
      }
    }

    public void PlayAnimationThenIdle(eSpineAnimationType animType)
    {
      if (this._animations != null)
      {
        this._animations.PlayAnimation(animType, 0f, 1f, false, () =>
        {
          PlayAnimation(eSpineAnimationType.Idle, null, true);
        });
      }
    }

    public void PlayAnimSequence(eSpineAnimationType[] anims, Action onFinished = null)
    {
      // Starting a new sequence stops the previous one, and that one's onFinished then never runs.
      if (currentAnimSequence != null)
      {
        StopCoroutine(currentAnimSequence);
      }
      currentAnimSequence = StartCoroutine(SequenceCR(anims, onFinished));
    }

    IEnumerator SequenceCR(eSpineAnimationType[] anims, Action onFinished)
    {
      for (int i = 0; i < anims.Length; i++)
      {
        eSpineAnimationType anim = anims[i];
        // The flag is reset before each play and set by the completion callback, and the loop
        // checks it once per frame. An empty array reaches onFinished on the first step.
        _finishedSequenceAnim = false;
        PlayAnimation(anim, () =>
        {
          _finishedSequenceAnim = true;
        });
        while (!_finishedSequenceAnim)
        {
          yield return null;
        }
      }
      TinyDelegateExtensions.SafeInvoke(onFinished);
      currentAnimSequence = null;
    }

    public void SetChest(ChestDef chestDef)
    {
      // Loads the chest's skeleton data, reinitializes with overwrite, and loops Idle on track 0;
      // OpenDisplayChest expects this to have run first.
      spineSkeleton.skeletonDataAsset = TinyRes.LoadRes<SkeletonDataAsset>(chestDef.spineFile);
      spineSkeleton.Initialize(true);
      var playingAnimation = spineSkeleton.state.SetAnimation(0, "Idle", true);
    }

    public void OpenDisplayChest()
    {
      var openAnimation = spineSkeleton.state.SetAnimation(0, "Open", false);
      // Once the one-shot Open finishes, Open_Idle loops on the same track.
      openAnimation.Complete += (trackEntry) =>
      {
        spineSkeleton.state.SetAnimation(0, "Open_Idle", true);
      };
    }

    public void UseHighlight(bool enable)
    {
      useHighlight = enable;

      // The renderer's current block is read first, so any other properties already set on it are
      // kept.
      SpineRenderer_MeshRenderer.GetPropertyBlock(matPropBlock);

      if (useHighlight)
      {
        // Keywords are toggled on sharedMaterials, which changes those materials for every
        // renderer that uses them, not only this one. Turning the highlight off only disables the
        // keyword and leaves the overlay color in the block.
        SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll((mat) =>
        {
          mat.EnableKeyword("_COLOR_ADJUST");
        });
      }
      else
      {
        SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll((mat) =>
        {
          mat.DisableKeyword("_COLOR_ADJUST");
        });
      }

      if (useHighlight)
      {
        matPropBlock.SetColor(overlayColor, ArenaStars.GameDefinition.teamEditColorHighlight);
        SpineRenderer_MeshRenderer.SetPropertyBlock(matPropBlock);
      }
    }

    public void SetChestFXTint(Color c)
    {
      // Only a shared material named ChestFX_Material gets the tint, and the change reaches every
      // renderer that uses that material.
      SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll((mat) =>
      {
        if (mat.name == "ChestFX_Material")
        {
          mat.SetColor(tint, c);
        }
      });
    }

    public void Tick(float dt)
    {
      // Needs _animations, which SetContent creates.
      this._animations.Tick(dt);

      // Unscaled time keeps the pulse moving when Time.timeScale is 0; dt does not feed into it.
      accumTime += Time.unscaledDeltaTime;

      if (selectionLight != null)
      {
        selectionLight.SetFollowOffset((Vector3)ScreenMain.instance.lightSelectionOffset);
        selectionLight.Tick(dt);
      }

      if (useHighlight)
      {
        {
          var def = ArenaStars.GameDefinition;
          SpineRenderer_MeshRenderer.GetPropertyBlock(matPropBlock);
          // 0.5 + sin/2 maps the sine into the range 0 to 1, so the alpha swings between min and
          // max. Example: with min 0.2 and max 0.6, a sine of 0 gives 0.4 and a sine of 1 gives
          // 0.6.
          var lerpAmount = Mathf.Lerp(def.teamEditHighlightMin, def.teamEditHighlightMax, 0.5f + Mathf.Sin(accumTime * def.teamEditHighlightSpeed) / 2.0f);
          var newColor = ArenaStars.GameDefinition.teamEditColorHighlight.SetAlpha(lerpAmount);
          matPropBlock.SetColor(overlayColor, newColor);
          SpineRenderer_MeshRenderer.SetPropertyBlock(matPropBlock);
        }
      }
    }
  }
}
