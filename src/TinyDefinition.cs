/*
 * Keeps a static registry of definition objects per runtime type, both as an ordered list and as
 * an id lookup. It also has helpers that fill the registry by reflecting over data-file objects
 * and that load JSON text assets into data files. Each accessor creates the dictionaries lazily,
 * and FlushAllDefs drops them. TinyJSONDefinitionFile and TinyScriptableDataFile fill them through
 * ProcessAndAddDefs when enabled. Instances carry an id, a display name and flags that Verify and
 * IsEnabled read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq;
using UnityEngine;

[Serializable]
public class TinyDefinition {	
	[HideInInspector]
	public static Dictionary<Type, List<TinyDefinition>> _definitions;
	public static Dictionary<Type, Dictionary<int, TinyDefinition>> _definitionLookups;

	public int id = 0;
	[NonSerialized]
	public bool dirty = false;
	[HideInInspector]
	[Hide]
	public bool verified = false;
	[PRIDALIN.ArenaStars.ImporterDataGridColumn("Enabled")]
	public bool enabled = false;


	public string niceName = string.Empty;

	public TinyDefinition() {
	}
	
	static void BaseInstantiate()
	{
		if(_definitions == null)
		{
			_definitions = new Dictionary<Type, List<TinyDefinition>>();
			_definitionLookups = new Dictionary<Type, Dictionary<int, TinyDefinition>>();
		}
	}

	public static void FlushAllDefs() {
		_definitions = null;
		_definitionLookups = null;
	}

	/// <summary>
	/// Looks up typeof(T) exactly, while AddDef stores each definition under its runtime type, so a
	/// base type only finds instances whose type is exactly that base. Returns null when nothing is
	/// registered for the type, and otherwise a new list.
	/// </summary>
	public static List<T> GetDefs<T>() where T : TinyDefinition {    
            
		BaseInstantiate();

		Type defType = typeof(T);
        List<T> defs = null;
        List<TinyDefinition> tinyDefs = null;
        if(_definitions.TryGetValue(defType, out tinyDefs)) {
            defs = tinyDefs.Cast<T>().ToList();
        }
        return defs;
	}

	public static T LookupDefinition<T>(int id) where T : TinyDefinition {
	    
		BaseInstantiate();
		T result = null;
		Type defType = typeof(T);

		Dictionary<int, TinyDefinition> lookup = null; 
		if(_definitionLookups.TryGetValue(defType, out lookup)) {
			TinyDefinition t = null;
			if(lookup.TryGetValue(id, out t)) {
				result = (T)t;
			}
		}

		return result;
	}

	#region Instance Dictionary Builders

	/// <summary>
	/// Registers def under its runtime type. A later definition with an id already registered for
	/// that type is ignored, so the first one added wins in both the list and the lookup.
	/// </summary>
	public static void AddDef(TinyDefinition def) {
		BaseInstantiate();
        var defType = def.GetType();
		Dictionary<int, TinyDefinition> lookup = null;
		if(!_definitionLookups.TryGetValue(defType, out lookup)) {
				lookup = new Dictionary<int, TinyDefinition>();
				_definitionLookups.Add(defType, lookup);
		}
		if(!lookup.ContainsKey(def.id))
		{
			lookup.Add(def.id, def);
			List<TinyDefinition> allDefs = null;
			if(!_definitions.TryGetValue(defType, out allDefs)) {
				allDefs = new List<TinyDefinition>();
				_definitions.Add(defType, allDefs);
			}
			allDefs.Add(def);
		} 
	}

    /// <summary>
    /// Walks the public instance fields of T, reading them from context, and registers every
    /// element of each list field whose element type is a TinyDefinition.
    /// </summary>
    public static void ProcessAndAddDefs<T>(System.Object context) {
        var fields = typeof(T).GetFields(TinyBindingFlags.InstancePublic);
	
		for(int i = 0; i < fields.Length; ++i) {
			FieldInfo info = fields[i];
			Type t = info.FieldType;
			
			bool isList = TinyReflectionExtensions.IsA<IList>(t);
			if(isList) {
				Type elementType = t.GetSqeuenceElementType();
				if(elementType != null && elementType.IsA<TinyDefinition>()) {
					IList iList = info.GetValue(context) as IList;
					if(iList != null) {
						for(int j = 0; j < iList.Count; ++j) {
							TinyDefinition def = (TinyDefinition) iList[j];
							AddDef(def);
						}
					}
				}
			}		
		}
    }
	#endregion
	
	public static Dictionary<string, string> GetAllJSONFileContents(string resourcePathToJson) {
		Dictionary<string, string> jsonFileContentByName = new Dictionary<string, string>();
		
		var contents = TinyRes.LoadResAll<TextAsset>(resourcePathToJson);
		foreach(TextAsset file in contents) {
			// Dictionary.Add throws if two loaded assets share a name.
			jsonFileContentByName.Add(file.name, file.text);
		}

		return jsonFileContentByName;
	}

	/// <summary>
	/// Picks the JSON whose asset name equals T's type name. When there is no such entry it returns
	/// null and OnEnabled is not called.
	/// </summary>
	public static T LoadJSONFile<T>(Dictionary<string, string> jsonFileContentByName) where T : TinyJSONDefinitionFile<T> {
        T result = null;
		string fileName = typeof(T).Name;
		if(jsonFileContentByName.ContainsKey(fileName)) {
			result = JsonUtility.FromJson<T>(jsonFileContentByName[fileName]);
			result.OnEnabled();
		}
        return result;
	}

	public override string ToString() {
		return TinyUtils.ToStringIdName(id, niceName);
	}

    /// <summary>
    /// Runs ErrorCheck only for definitions that are both dirty and enabled. Otherwise it returns
    /// an empty list and leaves verified unchanged.
    /// </summary>
    public List<string> Verify() {
        List<string> errors = new List<string>();

        if(dirty && enabled) {
            errors.AddRange(ErrorCheck());
			verified = errors.Count == 0;
        }

        return errors;
    }

    public virtual List<string> ErrorCheck() {
		List<string> errors = new List<string>();
		return errors;
	}

    public virtual bool IsEnabled() {
        return verified && enabled;
    }
}
