/*
 * Turns enum members into display pairs: the text comes from a DescriptionAttribute on the member,
 * or else from its name. EnumValue keeps value and text together for lists that need both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Quanedex.ApplicationManagement.WPF
{
    internal static class EnumUtils
    {
        public static string Description(this Enum value)
        {
            // Looks up the declared field whose name equals ToString(), so value must be a single
            // named member. For a member Foo marked [Description("Bar")] this returns "Bar";
            // without the attribute it returns "Foo".
            var attributes = value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0)
            {
                return ((DescriptionAttribute) attributes[0]).Description;
            }

            return value.ToString();
        }

        public static EnumValue<TEnum> EnumValue<TEnum>(this TEnum value)
            where TEnum : Enum
        {
            return new(value, value.Description());
        }

        public static IEnumerable<EnumValue<TEnum>> GetEnumValues<TEnum>(this IEnumerable<TEnum> values)
            where TEnum : Enum
        {
            // Select is deferred, so the descriptions are read only when the result is enumerated.
            return values.Select(x => x.EnumValue());
        }

        public static IEnumerable<TEnum> GetValues<TEnum>(this IEnumerable<EnumValue<TEnum>> values)
            where TEnum : Enum
        {
            // Reverses GetEnumValues and drops the descriptions.
            return values.Select(x => x.Value);
        }
    }

    public readonly struct EnumValue<TEnum>
        where TEnum : Enum
    {
        public EnumValue(TEnum value, string description)
        {
            Value = value;
            Description = description;
        }

        public TEnum Value { get; }

        public string Description { get; }

        /// <summary>
        /// Equality and hashing use only Value, so two pairs with the same member but different
        /// descriptions are equal.
        /// </summary>
        public bool Equals(EnumValue<TEnum> other)
        {
            return EqualityComparer<TEnum>.Default.Equals(Value, other.Value);
        }

        public override bool Equals(object? obj)
        {
            return obj is EnumValue<TEnum> other && Equals(other);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TEnum>.Default.GetHashCode(Value);
        }

        public static bool operator ==(EnumValue<TEnum> left, EnumValue<TEnum> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EnumValue<TEnum> left, EnumValue<TEnum> right)
        {
            return !left.Equals(right);
        }
    }
}
