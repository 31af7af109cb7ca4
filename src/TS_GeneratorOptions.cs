/// <summary>
/// Bit flags for a generator: Default sets no flags, GenerateReadable is bit zero.
/// </summary>
[System.FlagsAttribute]
public enum TS_GeneratorOptions
{
    Default = 0,
    GenerateReadable = 1 << 0,
}
