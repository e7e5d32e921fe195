/*
 * Lets a property grid show and edit an int property by the member names of an enumeration. The
 * converter reads the enumeration type from the property's GXNumberEnumeratorConverterAttribute
 * through the descriptor context. It offers that enumeration's values as a drop-down list of ints,
 * writes defined numbers as their names and reads names back as numbers. Anything else goes to
 * Int32Converter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Quarinix.Device.Editor
{
    /// <summary>
    /// Names the enumeration whose values a number property offers by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GXNumberEnumeratorConverterAttribute : Attribute
    {
        Type m_EnumType;

        public GXNumberEnumeratorConverterAttribute(Type enumType)
        {
            m_EnumType = enumType;
        }

        public Type EnumType
        {
            get
            {
                return m_EnumType;
            }
        }
    }

    /// <summary>
    /// Shows a number property by the names of the enumeration that its
    /// GXNumberEnumeratorConverterAttribute names; any other number is shown and typed as is.
    /// </summary>
    public class GXNumberEnumeratorConverter : Int32Converter
    {
        /// <summary>
        /// Returns null when there is no context or property descriptor, or when the property has
        /// no attribute. The conversions then fall back to plain Int32Converter behaviour.
        /// </summary>
        static Type GetEnumType(ITypeDescriptorContext context)
        {
            if (context == null || context.PropertyDescriptor == null)
            {
                return null;
            }
            GXNumberEnumeratorConverterAttribute att = (GXNumberEnumeratorConverterAttribute)context.PropertyDescriptor.Attributes[typeof(GXNumberEnumeratorConverterAttribute)];
            return att == null ? null : att.EnumType;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetEnumType(context) != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Values are added as ints rather than enum members, so picking one stores the number
            // that the property holds. The list still shows names because each entry passes
            // through ConvertTo.
            ArrayList values = new ArrayList();
            foreach (object it in Enum.GetValues(GetEnumType(context)))
            {
                values.Add(Convert.ToInt32(it));
            }
            return new StandardValuesCollection(values);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Type type = GetEnumType(context);
            // Only an int defined in the enumeration gets a name. Other numbers, such as 99, are
            // written as digits by the base class.
            if (destinationType == typeof(string) && type != null && value is int && Enum.IsDefined(type, value))
            {
                return Enum.GetName(type, value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            Type type = GetEnumType(context);
            // IsDefined matches a single member name exactly, case included. Other text, such as
            // digits, is parsed by Int32Converter.
            if (type != null && value is string && Enum.IsDefined(type, value))
            {
                return Convert.ToInt32(Enum.Parse(type, (string)value));
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
