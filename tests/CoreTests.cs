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
        [TS_Ignore] public int ignored;
    }

    public class SaveFile
    {
        public int gold;
        public string playerName;
        public List<int> cards = new List<int>();
    }

    public class CoreTests
    {
        [Fact]
        public void GeneratorWritesParsableSerializerForATypeAndItsDependencies()
        {
            TS_Generator.Indent = new TS_Generator.TS_IndentedWriter();
            string code = TS_Generator.GenerateTypesCode(new[] { typeof(SampleSave) }, new[] { "Tests" });

            var tree = CSharpSyntaxTree.ParseText(code);
            Assert.Empty(tree.GetDiagnostics());
            Assert.Contains("public static partial class TinySerializer", code);
            Assert.Contains("ConvertToData(SampleSave Value)", code);
            Assert.Contains("ConvertToData(List<SampleItem> Value)", code);
            Assert.Contains("ConvertToData(float[] Value)", code);
            Assert.Contains("ConvertToData(SampleItem Value)", code);
            Assert.Contains("Data[\"level\"]", code);
            Assert.DoesNotContain("ignored", code);
            Assert.Contains("using Tests;", code);
        }

        [Fact]
        public void DataFileIsSavedEncryptedAndReadBackAgain()
        {
            string path = Path.Combine(Application.persistentDataPath, "core-test-save.xml");
            var save = new SaveFile { gold = 250, playerName = "Ann <&>", cards = { 3, 7 } };

            TinyUtils.SaveDataFile(path, save);
            string onDisk = File.ReadAllText(path);
            Assert.DoesNotContain("playerName", onDisk);

            for (int i = 0; i < 2; i++)
            {
                var loaded = TinyUtils.LoadDataFile<SaveFile>(path);
                Assert.Equal(250, loaded.gold);
                Assert.Equal("Ann <&>", loaded.playerName);
                Assert.Equal(new[] { 3, 7 }, loaded.cards);
            }
            Assert.DoesNotContain("playerName", File.ReadAllText(path));
        }

        [Fact]
        public void MissingOrDamagedDataFileGivesNull()
        {
            string path = Path.Combine(Application.persistentDataPath, "core-test-damaged.xml");
            File.Delete(path);
            Assert.Null(TinyUtils.LoadDataFile<SaveFile>(path, false));

            File.WriteAllText(path, "not an encrypted file");
            Assert.Null(TinyUtils.LoadDataFile<SaveFile>(path, false));
        }
    }
}
