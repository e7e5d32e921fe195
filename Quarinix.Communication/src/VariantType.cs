namespace Quarinix.Communication.Internal
{
    /// <summary>
    /// Data type of the data that is sent or received synchronously (a COM variant type).
    /// Array is a flag combined with the element type, as Array | Byte for an array of bytes.
    /// </summary>
    public enum VariantType : int
    {
        Empty = 0,
        Integer = 3,
        String = 8,
        Byte = 17,
        Array = 0x2000
    }
}
