/*
 * A subclass supplies the entries and each entry's name, and the base class turns them into a
 * closed set of standard values for a property editor. A picked name becomes an entry again by an
 * exact, case-sensitive match. GetItems is called afresh for every list and every lookup, so list
 * changes show at once, but each call also fetches the list again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RT_QBOnlineLink.Config
{
    // A drop-down of a list's entries, shown by name: converts between the shown name and the entry.
    public abstract class NamedListConverter<T> : TypeConverter where T : class
    {
        protected abstract IList<T> GetItems();

        protected abstract string GetName(T item);

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the editor offers only the listed entries and no free text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetItems().ToArray());
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name)
            {
                // The first entry with that exact name wins, and an unknown name gives null. An
                // empty string matches an entry whose name is null or empty, for example.
                return GetItems().FirstOrDefault(i => (GetName(i) ?? string.Empty) == name);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A value that is not a T, null included, shows as an empty string, and so does an
                // entry whose name is null.
                return value is T item ? GetName(item) ?? string.Empty : string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
