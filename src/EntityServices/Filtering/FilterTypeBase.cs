/*
 * Wraps an enum member as a filter option. Id holds the member's numeric value and Name holds the
 * member name, which also serves as the display text.
 */
using System;

namespace EntityServices.Filtering
{
    public class FilterTypeBase
    {
        public FilterTypeBase(Enum value)
        {
            Id = Convert.ToInt32(value);
            Name = value.ToString();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
