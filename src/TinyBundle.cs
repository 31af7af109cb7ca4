/*
 * A bundle asset with a name, a hash code and its contained assets by key, plus typed access to
 * the loaded AssetBundle.
 */
using UnityEngine;
using System.Collections.Generic;

public class TinyBundle : TinyAsset
{
    public Dictionary<string, TinyAsset> Assets;
    public AssetBundle assetBundle;
    public string Name;
    public int hashCode;

    public AssetBundle AssetBundle
    {
        get
        {
            // The cast from RawValue is done lazily and tried again on each get while the field is
            // null.
            if (assetBundle == null)
            {
                assetBundle = RawValue as AssetBundle;
            }
            return assetBundle;
        }
        set
        {
            assetBundle = value;
        }
    }
}
