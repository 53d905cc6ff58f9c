/*
 * Turns a row of raw values into typed values by position. Every read goes through GetValue, so an
 * index out of range and a database null both come back as null before any conversion is tried.
 */
using System;

namespace EntityServices.Utilities
{
    // Reads the values of a pass-through query row by position.
    public class ItemArrayUtilities
    {
        private readonly object[] _itemArray;

        public ItemArrayUtilities(object[] itemArray)
        {
            // A null row becomes an empty one, so every later read is out of range and yields
            // null.
            _itemArray = itemArray ?? new object[0];
        }

        private object GetValue(int index)
        {
            if (index < 0 || index >= _itemArray.Length || _itemArray[index] is DBNull)
            {
                return null;
            }

            return _itemArray[index];
        }

        public string GetString(int index)
        {
            return GetValue(index)?.ToString() ?? string.Empty;
        }

        public DateTime? GetDateTime(int index)
        {
            var value = GetValue(index);
            if (value is DateTime date)
            {
                return date;
            }

            if (value != null && DateTime.TryParse(value.ToString(), out var parsed))
            {
                return parsed;
            }

            return null;
        }
    }
}
