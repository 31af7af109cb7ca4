/*
 * Holds one asset's load record: state, reference count, completion callback, loaded object,
 * sub-assets and start/finish times. Each of the three Is properties compares State with a single
 * eAssetState value.
 */
using UnityEngine;
using System;
using Object = System.Object;

public class TinyAsset
{
    public eAssetState State;
    public int RefCount;
    public Action<TinyAsset> OnLoaded;
    public System.Object RawValue;
    public UnityEngine.Object[] SubAssets;
    public float LoadStartTime;
    public float LoadFinishTime;
    
    /// <summary>
    /// This is only meaningful once both times are set; e.g. start 2.0 and finish 2.25 give 0.25 s,
    /// or 250 ms.
    /// </summary>
    public float LoadDurationInSeconds {get { return LoadFinishTime - LoadStartTime; }}
    public float LoadDurationInMilliseconds {get { return LoadDurationInSeconds * 1000f; }}
    
    public bool IsUnloaded
    {
        get
        {
            return State == eAssetState.Unloaded;
        }
    }
    public bool IsLoaded
    {
        get
        {
            return State == eAssetState.Loaded;
        }
    }
    public bool IsLoading
    {
        get
        {
            return State == eAssetState.Loading;
        }
    }

    public override string ToString()
    {
        return "State={0}, Value={1}".Formatted(State, RawValue);
    }
}
