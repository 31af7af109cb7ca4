using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Base class that enforces the validate method is an abstract on all the data which inherits from it.
/// Otherwise a class that does not implement validate is unable to inherit from it.
/// </summary>
[Serializable]
public abstract class TinyScriptableDataFile<T> : ScriptableObject where T : TinyScriptableDataFile<T>
{
    protected TinyScriptableDataFile() {
    }

    public void RebuildDefs() {
        TinyDefinition.ProcessAndAddDefs<T>(this);		
    }

    /// <summary>
    /// Unity calls this on load; defs are registered before the subclass hook runs, so the hook can
    /// already look them up.
    /// </summary>
    private void OnEnable() {
        RebuildDefs();
        OnEnabled();
    }

    protected virtual void OnEnabled() {
    }
    
    /// <summary>
    /// Verifies all of the data structures are of valid types and all contain the correct data.
    /// </summary>
    public abstract TinyDataValidationResults Validate();
}
