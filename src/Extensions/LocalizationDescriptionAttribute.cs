/*
 * Description attribute whose text comes from a resources class. The constructor fetches that
 * type's static ResourceManager by reflection, and Description looks up the key in the current UI
 * culture, returning the key itself when no entry exists.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BT910.Extensions
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class LocalizationDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _key;
        private readonly ResourceManager _resourceManager;

        public LocalizationDescriptionAttribute(string key, Type resourceType)
        {
            _key = key;
            // If resourceType has no ResourceManager property, GetProperty returns null and
            // reading the attribute throws.
            _resourceManager = (ResourceManager)resourceType
                .GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .GetValue(null);
        }

        // read each time, so that it follows the current UI culture
        public override string Description => _resourceManager.GetString(_key, CultureInfo.CurrentUICulture) ?? _key;
    }
}
