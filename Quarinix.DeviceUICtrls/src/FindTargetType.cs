namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// What the find dialog compares the searched text with.
    /// </summary>
    public enum FindTargetType
    {
        None,
        All,
        Name,
        Value,
        DeviceGroupName,
        DeviceName,
        DeviceType,
        TableName,
        CategoryName,
        PropertyName,
        PropertyType,
        PropertyValue
    }
}
