namespace PelriNo.Sys
{
    /// <summary>
    /// How a member takes part when an object is serialized (see SerializationStrategyAttribute).
    /// </summary>
    public enum SerializeStrategy
    {
        Basic = 0,
        BinarySerialize = 1,
        ByID = 2,
        ClientFull = 3,
        DeleteAll = 4,
        Deny = 5,
        Disallow = 6,
        DoNotSave = 7,
        ExcludeFromSerializing = 8,
        Full = 9,
        Id = 10,
        Ignore = 11,
        Never = 12,
        None = 13,
        NonPersistent = 14,
        NonSerializable = 15,
        NoShare = 16,
        OID = 17,
        OIDs = 18,
        Ref = 19,
        UISelectedProperties = 20,
        UsePropertiesFor1Level = 21
    }
}
