/*
 * Fades a UI rect toward full or zero alpha and switches its child Collider2D components to match.
 * Each SetActiveState call moves alpha only one smoothing step, so a fade takes repeated calls.
 */
using UnityEngine;


public class TinyAlphaToggle
{
    public Transform main;
    public Collider2D[] colliders;
    public UIRect rect;

    public float smoothingTime;

    public bool collidersActive;
    public float currentAlphaV;

    public TinyAlphaToggle(UIRect uiRect, float smoothingTime)
    {
        this.smoothingTime = smoothingTime;
        this.rect = uiRect; 
        this.main = uiRect.transform;
        Init();
    }

    void Init()
    {
        this.colliders = this.main.GetComponentsInChildren<Collider2D>();
        this.collidersActive = false;

        SetColliders();
    }

    void SetColliders()
    {
        this.colliders.RunFuncOnAll((collider)=>{
            collider.SetActiveIfNot(this.collidersActive);
        });
    }

    public void SetActiveState(bool enabled)
    {
        // Colliders are touched only when the state flips, but the alpha step runs on every call.
        if(this.collidersActive != enabled)
        {
            this.collidersActive = enabled;
            SetColliders();
        }

        float endAlpha = enabled ? 1 : 0;

        float newAlpha = this.rect.alpha.SmoothTo(endAlpha,ref this.currentAlphaV, this.smoothingTime);
        this.rect.alpha =  newAlpha;
    }
}
