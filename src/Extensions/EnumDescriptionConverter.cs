/*
 * Type converter that shows enum values as localized text: conversion of an enum to string goes
 * through Translator, and every other conversion falls back to EnumConverter.
 */
using System.ComponentModel;
using System.Globalization;

namespace BT910.Extensions
{
    public class EnumDescriptionConverter : EnumConverter
    {
        public EnumDescriptionConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
            {
                return Translator.ConvertEnumToLocalizeString(value, EnumType);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
