/*
 * Tests the serializer generator and the save-file helpers. The generator test parses the emitted
 * C# and checks that it covers a type, the types reached through its fields, and no ignored
 * member. The other tests write small saves to the persistent data folder, in plain and encrypted
 * form, and read them back; a missing or garbled file must load as null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SampleItem
    {
        public int count;
        public string label;
    }

    public class SampleSave
    {
        public int level;
        public List<SampleItem> items;
        public float[] scores;
        /// <summary>
        /// Marked to be skipped; the generator test asserts the text "ignored" appears nowhere in
        /// its output.
        /// </summary>
        [TS_Ignore] public int ignored;
    }

    [System.Serializable]
    public class SaveFile
    {
        public int gold;
        public string playerName;
        /// <summary>
        /// The list is created here because the test's collection initializer `cards = { 3, 7 }`
        /// calls Add on the existing list, which would throw on null.
        /// </summary>
        public List<int> cards = new List<int>();
    }

    public class CoreTests
    {
        [Fact]
        public void GeneratorWritesParsableSerializerForATypeAndItsDependencies()
        {
            // Indent is a static member, so a new writer is set before generating, keeping this
            // test's output independent of earlier runs.
            TS_Generator.Indent = new TS_Generator.TS_IndentedWriter();
            string code = TS_Generator.GenerateTypesCode(new[] { typeof(SampleSave) }, new[] { "Tests" });

            var tree = CSharpSyntaxTree.ParseText(code);
            // Parsing checks syntax only; names are not resolved, so no compile against the game's
            // types happens here.
            Assert.Empty(tree.GetDiagnostics());
            Assert.Contains("public static partial class TinySerializer", code);
            Assert.Contains("ConvertToData(SampleSave Value)", code);
            // List<SampleItem>, float[] and SampleItem are reached only through SampleSave's
            // fields, so their presence shows dependencies are followed.
            Assert.Contains("ConvertToData(List<SampleItem> Value)", code);
            Assert.Contains("ConvertToData(float[] Value)", code);
            Assert.Contains("ConvertToData(SampleItem Value)", code);
            Assert.Contains("Data[\"level\"]", code);
            Assert.DoesNotContain("ignored", code);
            Assert.Contains("using Tests;", code);
            // A second run gives the same code, not the first run's repeated.
            Assert.Equal(code, TS_Generator.GenerateTypesCode(new[] { typeof(SampleSave) }, new[] { "Tests" }));
        }

        [Fact]
        public void DataFileIsSavedAndReadBackAgain()
        {
            string path = Path.Combine(Application.persistentDataPath, "core-test-save.dat");
            // The name holds characters that are special in XML, checking they survive the round
            // trip unchanged.
            var save = new SaveFile { gold = 250, playerName = "Ann <&>", cards = { 3, 7 } };

            TinyUtils.SaveDataFile(path, save);
            var loaded = TinyUtils.LoadDataFile<SaveFile>(path);

            Assert.Equal(250, loaded.gold);
            Assert.Equal("Ann <&>", loaded.playerName);
            Assert.Equal(new[] { 3, 7 }, loaded.cards);
        }

        [Fact]
        public void EncryptedXmlIsUnreadableOnDiskAndLoadsBack()
        {
            string path = Path.Combine(Application.persistentDataPath, "core-test-save.xml");
            TinyXML.SaveXMLAs(new SaveFile { gold = 9, playerName = "Bo" }, path, true);
            // With encryption on, the field name must not show up in the raw file text.
            Assert.DoesNotContain("playerName", File.ReadAllText(path));

            var loaded = TinyXML.LoadXMLAs<SaveFile>(path, true);
            Assert.Equal(9, loaded.gold);
            Assert.Equal("Bo", loaded.playerName);

            // Loaded again, as a reload does: the file stays encrypted and reads the same.
            Assert.DoesNotContain("playerName", File.ReadAllText(path));
            Assert.Equal("Bo", TinyXML.LoadXMLAs<SaveFile>(path, true).playerName);
        }

        [Fact]
        public void MissingOrDamagedDataFileGivesNull()
        {
            string path = Path.Combine(Application.persistentDataPath, "core-test-damaged.dat");
            // File.Delete does not throw when the file is absent, so the first load always sees a
            // missing file.
            File.Delete(path);
            Assert.Null(TinyUtils.LoadDataFile<SaveFile>(path, false));

            // Arbitrary text must also give null, not an exception, for the assertion to pass.
            File.WriteAllText(path, "not a data file");
            Assert.Null(TinyUtils.LoadDataFile<SaveFile>(path, false));
        }
    }
}
