/*
 * Declares a class-only attribute holding five settable values: a property prefix, display-name
 * and group display-name keys, a resource type and a DTO type.
 */
using System;

namespace BT910.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class TestResultConfigAttribute : Attribute {
    public string PropertyPrefix { get; set; }
    public string DisplayNameKey { get; set; }
    public string GroupDisplayNameKey { get; set; }
    public Type ResourceType { get; set; }
    public Type DtoType { get; set; }
    public TestResultConfigAttribute()
    {
    }
    /// <summary>
    /// Every parameter defaults to null; an attribute use with no arguments binds to the
    /// parameterless constructor instead.
    /// </summary>
    public TestResultConfigAttribute(string propertyPrefix = null, string displayNameKey = null, string groupDisplayNameKey = null, Type resourceType = null, Type dtoType = null)
    {
        PropertyPrefix = propertyPrefix;
        DisplayNameKey = displayNameKey;
        GroupDisplayNameKey = groupDisplayNameKey;
        this.ResourceType = resourceType;
        this.DtoType = dtoType;
    }
}
