/*
 * Emits C# source text for a partial TinySerializer class whose overloads convert user types to
 * and from TS_SerializedValue trees and binary streams. GenerateTypesCode first walks each
 * requested type through array elements, list elements and public fields to collect every non-base
 * type. It then writes using lines and sends each collected type to the array, list, enum or
 * object emitter inside one class block. All emitters append to the static Indent writer, whose
 * Block calls open braces that Dispose closes, so using scopes must nest correctly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using UnityEngine;

public static class TS_Generator
{
    public static string TS_GeneratedCodeDirectory = @"Assets\Scripts\Generated";

    /// <summary>
    /// Flags checked by HasOption. Set them before generating, because the emitters read them while
    /// writing each type.
    /// </summary>
    public static TS_GeneratorOptions Options;

    /// <summary>
    /// One shared writer per process: every Generate call appends to the same Content, which
    /// GenerateTypesCode empties before each run.
    /// </summary>
    public static TS_IndentedWriter Indent = new TS_IndentedWriter();

    /// <summary>
    /// IndentLevel counts open blocks, and ExtraNewlines holds one flag per open block for a blank
    /// line after its closing brace. Block methods return the writer itself, so disposing it closes
    /// the innermost block.
    /// </summary>
    public class TS_IndentedWriter : IDisposable
    {
        public string Content;
        int IndentLevel = 0;
        Stack<bool> ExtraNewlines = new Stack<bool>();

        public TS_IndentedWriter()
        {
        }

        string GetIndentation()
        {
            string Result = string.Empty;

            for (int i = 0; i < this.IndentLevel; i++)
            {
                Result += "    ";
            }

            return (Result);
        }

        /// <summary>
        /// An empty line adds a bare newline with no indentation. A leading newline is moved in
        /// front of the indentation, giving an unindented blank line and then the indented text.
        /// Formatted is applied to the whole indented line.
        /// </summary>
        public void Write(string Line, params object[] Format)
        {
            if (string.IsNullOrEmpty(Line))
                Content += "\n";
            else if (Line[0] == '\n')
                Content += ("\n" + GetIndentation() + Line.Substring(1) + "\n").Formatted(Format);
            else
                Content += (GetIndentation() + Line + "\n").Formatted(Format);
        }

        /// <summary>
        /// Writes the header and its brace at the current level, then raises the level so body
        /// lines sit one step deeper.
        /// </summary>
        IDisposable InternalBlock(string Line, params object[] Format)
        {
            Write(Line, Format);
            Write("{");

            IndentLevel++;

            return (this);
        }

        /// <summary>
        /// Creates indent block like "{ }"
        /// </summary>
        public IDisposable Block(string Line, params object[] Format)
        {
            // The flag is pushed before the block opens so the matching Dispose pops it. With a
            // plain Block, that pop adds no blank line.
            this.ExtraNewlines.Push(false);
            return (InternalBlock(Line, Format));
        }

        /// <summary>
        /// Creates indent block like "{ }", with one extra new line after closing "}"
        /// </summary>
        public IDisposable BlockNL(string line, params object[] Format)
        {
            this.ExtraNewlines.Push(true);
            return (InternalBlock(line, Format));
        }

        /// <summary>
        /// Lowers the level first so the closing brace lines up with its header. At level zero or
        /// below it only logs and writes nothing. A popped true flag writes "}" with an embedded
        /// newline, giving one blank line after the brace.
        /// </summary>
        public void Dispose()
        {
            if (IndentLevel <= 0)
            {
                UnityEngine.Debug.LogError("[Error] Indendation level should not be zero or below when disposing an indent block!");
                return;
            }

            IndentLevel--;

            bool newlineAdded = false;
            if (this.ExtraNewlines.Count > 0)
            {
                newlineAdded = this.ExtraNewlines.Pop();
                if (newlineAdded)
                    Write("}\n");
            }

            if (!newlineAdded)
                Write("}");
        }
    }

    /// <summary>
    /// ResolveTypeDependency stops at these types and generates no code for them. Any type not
    /// listed is treated like a user type.
    /// </summary>
    static readonly HashSet<Type> BaseTypes = new HashSet<Type>()
    {
        typeof(int),
        typeof(float),
        typeof(double),
        typeof(string),
        typeof(bool),
        typeof(ulong)
    };

    public static string GeneratedCode
    {
        get
        {
            return TS_Generator.Indent.Content;
        }
    }

    /// <summary>
    /// Bitwise test that is true when any bit of AnOption is set in Options. A combined mask
    /// therefore passes if just one of its flags is on.
    /// </summary>
    public static bool HasOption(TS_GeneratorOptions AnOption)
    {
        return (TS_Generator.Options & AnOption) != 0;
    }

    /// <summary>
    /// Writes the binary Serialize and Deserialize wrappers, then a ConvertToData that maps each
    /// element through its own overload, keeping a null list as null, and then the reader.
    /// ResolveTypeDependency queues non-base element types, so they are generated in the same run.
    /// </summary>
    public static void GenerateListCode(Type ListType)
    {
        Type elementType = ListType.GetListElementType();
        string elementTypeName = elementType.NiceName();
        string listTypeName = ListType.NiceName();

        GenerateSerializeDeserializeCliche(listTypeName);

        using (Indent.BlockNL(DeclarationFor_ConvertToData(listTypeName)))
        {
            Indent.Write("List<TS_SerializedValue> Output;");
            Indent.Write("if (Value == null)");
            Indent.Write("    Output = null;");
            Indent.Write("else");
            Indent.Write("{");
            Indent.Write("    Output = new List<TS_SerializedValue>(Value.Count);");
            Indent.Write("    for (int i = 0; i < Value.Count; i++)");
            Indent.Write("    {");
            Indent.Write("        TS_SerializedValue ElementData = ConvertToData(Value[i]);");
            Indent.Write("        Output.Add(ElementData);");
            Indent.Write("    }");
            Indent.Write("}");
            Indent.Write("return (Output);");
        }

        // The emitted reader reuses an existing list. It grows the capacity, then pads with
        // default values to the incoming count, then overwrites every slot. A longer existing list
        // is trimmed to the incoming count.
        using (Indent.BlockNL(DeclarationFor_ConvertFromData(listTypeName)))
        {
            Indent.Write("List<TS_SerializedValue> DataList = Data.AsList;");
            Indent.Write("if (DataList == null)");
            Indent.Write("    Output = null;");
            Indent.Write("else");
            Indent.Write("{");
            Indent.Write("    if (Output == null)");
            Indent.Write("        Output = new List<{0}>(DataList.Count);", elementTypeName);
            Indent.Write("    else if (Output.Capacity < DataList.Count)");
            Indent.Write("        Output.Capacity = DataList.Count;");
            Indent.Write(string.Empty);
            // Example: an existing list of 5 with 3 incoming gives LengthDifference -2, so there
            // is no padding and RemoveRange(3, 2) leaves 3 slots. An existing list of 2 with 4
            // incoming adds two defaults first.
            Indent.Write("    int LengthDifference = DataList.Count - Output.Count;");
            Indent.Write("    for (int i = 0; i < LengthDifference; i++)");
            Indent.Write("        Output.Add(default({0}));", elementTypeName);
            Indent.Write("    if (LengthDifference < 0)");
            Indent.Write("        Output.RemoveRange(DataList.Count, -LengthDifference);");
            Indent.Write(string.Empty);
            Indent.Write("    for (int i = 0; i < DataList.Count; i++)");
            Indent.Write("    {");
            // Each element starts from default, so reference elements are rebuilt rather than
            // filled in place.
            Indent.Write("        {0} ElementValue = default({1});", elementTypeName, elementTypeName);
            Indent.Write("        ConvertFromData(ref ElementValue, DataList[i]);");
            Indent.Write("        Output[i] = ElementValue;");
            Indent.Write("    }");
            Indent.Write("}");
        }
    }

    /// <summary>
    /// Dependencies are resolved before Content is cleared. Types are then emitted in discovery
    /// order, which is harmless because C# overloads may call methods declared later.
    /// </summary>
    public static string GenerateTypesCode(Type[] UserTypes, string[] CustomUsings)
    {
        List<Type> toGenerate = ResolveTypeDependencies(UserTypes);

        Indent.Content = string.Empty;
        GenerateUsings(CustomUsings);

        using (Indent.Block("public static partial class TinySerializer"))
        {
            foreach (Type type in toGenerate)
            {
                TS_Generator.GenerateTypeCode(type);
            }
        }

        return (TS_Generator.Indent.Content);
    }

    public static void GenerateArrayCode(Type ArrayType)
    {
        Type elementType = ArrayType.GetElementType();
        string arrayTypeName = ArrayType.NiceName();
        string elementTypeName = elementType.NiceName();

        GenerateSerializeDeserializeCliche(arrayTypeName);

        using (Indent.BlockNL(DeclarationFor_ConvertToData(arrayTypeName)))
        {
            Indent.Write("TS_SerializedValue[] Output;");
            Indent.Write("if (Value == null)");
            Indent.Write("    Output = null;");
            Indent.Write("else");
            Indent.Write("{");
            Indent.Write("    Output = new TS_SerializedValue[Value.Length];");
            Indent.Write("    for (int i = 0; i < Value.Length; i++)");
            Indent.Write("        Output[i] = ConvertToData(Value[i]);");
            Indent.Write("}");
            Indent.Write("return (Output);");
        }

        string createArrayCommandStub;

        // C# puts the length in the first bracket pair of a jagged allocation. For an element type
        // X[], this builds new X[DataArray.Length][] from the inner element name.
        if (elementType.IsArray)
        {
            createArrayCommandStub = "new {0}[DataArray.Length][]".Formatted(elementType.GetElementType().NiceName());
        }
        else
        {
            createArrayCommandStub = ("new {0}[DataArray.Length]".Formatted(elementTypeName));
        }

        using (Indent.BlockNL(DeclarationFor_ConvertFromData(arrayTypeName)))
        {
            Indent.Write("TS_SerializedValue[] DataArray = Data.AsArray;");
            Indent.Write("if (DataArray == null)");
            Indent.Write("    Output = null;");
            Indent.Write("else");
            Indent.Write("{");
            Indent.Write("    if (Output == null)");
            Indent.Write("        Output = {0};", createArrayCommandStub);
            // An array of the right length is filled in place. Otherwise Array.Resize gives a copy
            // of the new length, and the loop then overwrites every slot.
            Indent.Write("    else if (Output.Length != DataArray.Length)");
            Indent.Write("        Array.Resize(ref Output, DataArray.Length);\n");

            Indent.Write("    for (int i = 0; i < DataArray.Length; i++)");
            Indent.Write("    {");
            Indent.Write("        {0} ElementValue = default({1});", elementTypeName, elementTypeName);
            Indent.Write("        ConvertFromData(ref ElementValue, DataArray[i]);");
            Indent.Write("        Output[i] = ElementValue;");
            Indent.Write("    }");
            Indent.Write("}");
        }
    }

    /// <summary>
    /// Depth-first walk that adds InputType before visiting its parts. A type with a field of its
    /// own type therefore hits the Contains check instead of recursing without end. Base types are
    /// never added, and types that are neither arrays nor lists contribute their GetTypeFields
    /// fields.
    /// </summary>
    public static void ResolveTypeDependency(Type InputType, ref List<Type> Result)
    {
        if (TS_Generator.BaseTypes.Contains(InputType) || Result.Contains(InputType))
            return;

        Result.Add(InputType);

        if (InputType.IsArray)
        {
            Type ElementType = InputType.GetElementType();
            ResolveTypeDependency(ElementType, ref Result);
        }
        else if (InputType.IsSubclassOfRawGeneric(typeof(List<>)))
        {
            // The List<T> indexer is exposed as the property Item, whose type is the element type
            // T.
            PropertyInfo indexerProperty = InputType.GetProperty("Item");
            Type elementType = indexerProperty.PropertyType;
            ResolveTypeDependency(elementType, ref Result);
        }
        else
        {
            FieldInfo[] fieldInfos = GetTypeFields(InputType);
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                ResolveTypeDependency(fieldInfo.FieldType, ref Result);
            }

        }
    }

    public static void GenerateObjectCode<T>()
    {
        GenerateObjectCode(typeof(T));
    }

    public static void GenerateObjectCode(Type ObjectType)
    {
        string typeName = ObjectType.NiceName();

        FieldInfo[] fieldInfos = GetTypeFields(ObjectType);

        GenerateSerializeDeserializeCliche(typeName);

        if (TS_Generator.HasOption(TS_GeneratorOptions.GenerateReadable))
        {
            using (Indent.BlockNL("public static string WriteReadable({0} Value)", typeName))
            {
                Indent.Write("var Data = ConvertToData(Value);");
                Indent.Write("string Output = Data.GetTextualRepresentation();");
                Indent.Write("return (Output);");
            }

            // Appends one new instance per parsed record to OutputList without clearing it. new
            // {0}() needs a public parameterless constructor.
            using (Indent.BlockNL("public static void ReadFromText(ref List<{0}> OutputList, string dataText)", typeName))
            {
                Indent.Write("var dataList = new List<TS_SerializedValue>();");
                Indent.Write("ParseData(ref dataList, dataText);");
                using (Indent.Block("for (int i = 0; i < dataList.Count; i++)"))
                {
                    Indent.Write("var Instance = new {0}();", typeName);
                    Indent.Write("var Data = dataList[i];");
                    Indent.Write("ConvertFromData(ref Instance, Data);");
                    // Only an attribute declared on the type itself counts. A parameterless
                    // OnAfterParse gets a plain call; otherwise the record's index i in dataList
                    // is passed.
                    if (ObjectType.IsDefined(typeof(TS_ParseCallbackAttribute), false))
                    {
                        MethodInfo method = ObjectType.GetMethod("OnAfterParse");
                        if (method.GetParameters().Length == 0)
                        {
                            Indent.Write("Instance.OnAfterParse();");
                        }
                        else
                        {
                            Indent.Write("Instance.OnAfterParse(i);");
                        }

                    }
                    Indent.Write("OutputList.Add(Instance);");
                }
            }

            using (Indent.BlockNL("public static void ReadFromText(ref {0} Output, string DataText)", typeName))
            {
                Indent.Write("var Data = new TS_SerializedValue();");
                Indent.Write("ParseData(ref Data, DataText);");
                Indent.Write("ConvertFromData(ref Output, Data);");
            }
        }

        using (Indent.BlockNL(DeclarationFor_ConvertToData(typeName)))
        {
            string extraIndent = string.Empty;
            // Value types cannot be null and get no null check. Reference types put their field
            // writes inside a hand-written brace that leaves IndentLevel unchanged, hence the
            // manual extraIndent.
            if (ObjectType.IsValueType)
            {
                Indent.Write("TS_SerializedObject Data = new TS_SerializedObject();");
            }
            else
            {
                extraIndent = "    ";
                Indent.Write("TS_SerializedObject Data;");
                Indent.Write("if (Value == null)");
                Indent.Write("    Data = null;");
                Indent.Write("else");
                Indent.Write("{");
                Indent.Write("    Data = new TS_SerializedObject();");
            }

            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                // A field named Score emits Data["Score"] = ConvertToData(Value.Score);.
                Indent.Write((extraIndent + "Data[\"{0}\"] = ConvertToData(Value.{1});"), fieldInfo.Name, fieldInfo.Name);
            }

            if (!ObjectType.IsValueType)
            {
                Indent.Write("}");
            }


            Indent.Write("return (Data);");
        }

        using (Indent.BlockNL(DeclarationFor_ConvertFromData(typeName)))
        {
            string extraIndent = string.Empty;

            // Null data sets Output to null. Otherwise an existing Output is filled in place, and
            // a field missing from the data keeps its value because it is assigned only when
            // TryGetValue finds it.
            if (!ObjectType.IsValueType)
            {
                extraIndent = "    ";
                Indent.Write("if (Data.AsObject == null)");
                Indent.Write("    Output = null;");
                Indent.Write("else");
                Indent.Write("{");
                Indent.Write("    if (Output == null)");
                Indent.Write("        Output = new {0}();\n", typeName);
            }

            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                string valueName = fieldInfo.Name + "Value";
                Indent.Write(extraIndent + "{0} {1};", "TS_SerializedValue", valueName);
                Indent.Write((extraIndent + "if (Data.TryGetValue(\"{0}\", out {1}))"), fieldInfo.Name, valueName);
                Indent.Write((extraIndent + "    ConvertFromData(ref Output.{0}, {1});\n"), fieldInfo.Name, valueName);
            }

            if (!ObjectType.IsValueType)
            {
                Indent.Write("}");
            }
        }
    }

    /// <summary>
    /// Only public instance fields are used. Properties, private fields and fields marked
    /// TS_IgnoreAttribute or NonSerializedAttribute are left out of both the dependency walk and
    /// the converters.
    /// </summary>
    static FieldInfo[] GetTypeFields(Type InputType)
    {
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        FieldInfo[] fieldInfos =
            (from x in InputType.GetFields(flags)
             where !x.IsDefined(typeof(TS_IgnoreAttribute), false)
             where !x.IsDefined(typeof(System.NonSerializedAttribute), false)
             select x).ToArray();
        return fieldInfos;
    }

    /// <summary>
    /// Each emitted Deserialize converts into Output only when TS_Result reports success. A failed
    /// read therefore leaves Output untouched and returns the failure to the caller.
    /// </summary>
    static void GenerateSerializeDeserializeCliche(string TypeName)
    {
        using (Indent.BlockNL(DeclarationFor_SerializeWithParams(TypeName)))
        {
            Indent.Write("var Data = ConvertToData(Value);");
            Indent.Write("SerializeData(Writer, Data);");
        }

        using (Indent.BlockNL(DeclarationFor_DeserializeWithParams(TypeName)))
        {
            Indent.Write("var Data = new TS_SerializedValue();");
            Indent.Write("var Result = DeserializeData(Reader, ref Data);");

            Indent.Write("if (Result.IsSuccessful)");
            Indent.Write("    ConvertFromData(ref Output, Data);");

            Indent.Write("return (Result);");
        }
    }

    public static void GenerateFromToString<T>()
    {
        string typeName = typeof(T).NiceName();
        GenerateFromToString(typeName);
    }

    /// <summary>
    /// Emits a string round trip: the bytes written to a MemoryStream are Base64-encoded, and
    /// decoding reads back from a stream over the decoded bytes.
    /// </summary>
    public static void GenerateFromToString(string TypeName)
    {
        using (Indent.BlockNL("public static string SerializeToString({0} value)", TypeName))
        {
            using (Indent.Block("using (var memory = new MemoryStream())"))
            {
                Indent.Write("writer = new BinaryWriter(memory);");
                Indent.Write("Serialize(value);\n");

                Indent.Write("byte[] serializedBytes = memory.ToArray();");
                Indent.Write("string serializedResult = Convert.ToBase64String(serializedBytes);");
                Indent.Write("return serializedResult;");
            }
        }

        using (Indent.BlockNL("public static void DeserializeFromString(string TS_SerializedValue, ref {0} result)", TypeName))
        {
            Indent.Write("byte[] serializedBytes = Convert.FromBase64String(TS_SerializedValue);");
            using (Indent.Block("using (var memory = new MemoryStream(serializedBytes))"))
            {
                Indent.Write("reader = new BinaryReader(memory);");
                Indent.Write("Deserialize(ref result);");
            }
        }
    }

    /// <summary>
    /// Each custom entry is written verbatim as "using X;", and null is allowed. Emitted code names
    /// BinaryWriter and MemoryStream, yet System.IO reaches the output only through CustomUsings.
    /// </summary>
    public static void GenerateUsings(params string[] CustomUsings)
    {
        Indent.Write("using System;");
        Indent.Write("using System.Collections.Generic;");

        if (CustomUsings != null)
        {
            int customUsingCount = CustomUsings.Length;
            for (int i = 0; i < customUsingCount; i++)
            {
                string customUsing = CustomUsings[i];
                Indent.Write("using " + customUsing + ";");
            }
        }

        Indent.Write(string.Empty);
    }

    static string DeclarationFor_ConvertToData(string TypeName)
    {
        return ("public static TS_SerializedValue ConvertToData({0} Value)").Formatted(TypeName);
    }

    static string DeclarationFor_ConvertFromData(string TypeName)
    {
        return ("public static void ConvertFromData(ref {0} Output, TS_SerializedValue Data)").Formatted(TypeName);
    }

    static string DeclarationFor_SerializeWithParams(string TypeName)
    {
        return ("public static void Serialize(BinaryWriter Writer, {0} Value)").Formatted(TypeName);
    }

    static string DeclarationFor_DeserializeWithParams(string TypeName)
    {
        return ("public static TS_Result Deserialize(BinaryReader Reader, ref {0} Output)").Formatted(TypeName);
    }

    /// <summary>
    /// Uses the 17/31 scheme: hashes 1 and 2 give 17*31+1 = 528, then 528*31+2 = 16370. The
    /// arithmetic wraps on overflow, and a null reference argument throws.
    /// </summary>
    public static int CombineHashCodes<T0, T1>(T0 Item0, T1 Item1)
    {
        int hash = 17;
        hash = hash * 31 + Item0.GetHashCode();
        hash = hash * 31 + Item1.GetHashCode();
        return (hash);
    }

    /// <summary>
    /// Resolves all type dependencies for all included/specified (generate) Types
    /// </summary>
    public static List<Type> ResolveTypeDependencies(Type[] UserTypes)
    {
        // One list is shared across all user types, so a type reachable from several of them is
        // emitted once.
        List<Type> Result = new List<Type>();
        foreach (Type type in UserTypes)
        {
            ResolveTypeDependency(type, ref Result);
        }
        return (Result);
    }

    /// <summary>
    /// Enums travel as int: the emitted code casts the value to int and back through int, which
    /// depends on TS_SerializedValue converting to and from int.
    /// </summary>
    public static void EnumCode(Type enumType)
    {
        string typeName = enumType.NiceName();

        GenerateSerializeDeserializeCliche(typeName);

        if (TS_Generator.HasOption(TS_GeneratorOptions.GenerateReadable))
        {
            using (Indent.BlockNL("public static string WriteReadable({0} Value)", typeName))
            {
                Indent.Write("var Data = ConvertToData(Value);");
                Indent.Write("string Result = Data.GetTextualRepresentation();");
                Indent.Write("return (Result);");
            }

            using (Indent.BlockNL("public static void ReadFromText(ref {0} Result, string DataText)", typeName))
            {
                Indent.Write("var Data = new TS_SerializedValue();");
                Indent.Write("ParseData(ref Data, DataText);");
                Indent.Write("ConvertFromData(ref Result, Data);");
            }
        }

        using (Indent.BlockNL(DeclarationFor_ConvertToData(typeName)))
        {
            Indent.Write("return (int)Value;");
        }

        using (Indent.BlockNL(DeclarationFor_ConvertFromData(typeName)))
        {
            Indent.Write("Output = ({0})(int)Data;", typeName);
        }
    }

    /// <summary>
    /// Arrays and List&lt;T&gt; types are caught first, then enums, and every other type is handled
    /// as an object with fields.
    /// </summary>
    static void GenerateTypeCode(Type type)
    {
        if (type.IsArray)
        {
            GenerateArrayCode(type);
        }
        else if (type.IsSubclassOfRawGeneric(typeof(List<>)))
        {
            GenerateListCode(type);
        }
        else
        {
            if (type.IsEnum)
            {
                EnumCode(type);
            }
            else
            {
                GenerateObjectCode(type);
            }
        }
    }
}
