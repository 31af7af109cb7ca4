using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Base class that enforces the validate method is an abstract on all the data which inherits from it.
/// Otherwise a class that does not implement validate is unable to inherit from it.
/// </summary>
[Serializable]
public abstract class TinyJSONDefinitionFile<T> where T : TinyJSONDefinitionFile<T>
{
    protected TinyJSONDefinitionFile() {
    }

    public string ToJson() {
        return JsonUtility.ToJson(this);
    }

	//Very simple check which looks to see if two or more def's try to claim the same id.  This will prevent users from 
	//accidentally editing the id to something already in use.  If this case is found an error message is added.

	protected void CheckForDuplicateDefIds<T0>(T0[] defs, List<TinyDataMessage> messages) where T0 : TinyDefinition {
		// The first def with an id is kept, and each later one adds an error naming its index.
		Dictionary<int, T0> dict = new Dictionary<int, T0>();
        for(int i = 0; i < defs.Length; ++i) {
            var def = defs[i];
            if(dict.ContainsKey(def.id)) {
				var type = typeof(T0);
				messages.Add(new TinyDataErrorMessage(type.Name + " - Duplicate Def id of " + def.id + " at index " + i));
			} else {
                dict.Add(def.id, def);
            }			
        }
	}    

	/// <summary>
	/// Registers this file's defs by the file type T, so T must be the concrete subclass.
	/// </summary>
	public void RebuildDefs() {
        TinyDefinition.ProcessAndAddDefs<T>(this);		
    }

	public virtual void OnEnabled() {
		RebuildDefs();
	}
    
	/// <summary>
    /// Verifies all of the data structures are of valid types and all contain the correct data.
    /// </summary>
    public abstract TinyDataValidationResults Validate();
}
