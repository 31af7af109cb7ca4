/*
 * Byte tags for each serialized value kind; the values are distinct but not sequential.
 */
using System;

public enum TS_SerializedType : byte
{
    UInt64 = 0x44,
    Int = 0x11,
    Float32 = 0xFF,
    Float64 = 0xDD,
    Bool = 0xBB,
    String = 0xCC,
    Array = 0xAA,
    List = 0x77,
    Object = 0xEE
}
