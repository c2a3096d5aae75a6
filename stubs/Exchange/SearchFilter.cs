// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): property definitions,
// property sets and search filters. The filters are evaluated by the in-memory server in Store.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum LogicalOperator { And, Or }
    public enum MapiPropertyType { String }
    public enum BasePropertySet { IdOnly, FirstClassProperties }

    public abstract class PropertyDefinitionBase
    {
        internal PropertyDefinitionBase() { }
        /// <summary>Name of the value in an item's property bag.</summary>
        internal abstract string Key { get; }
    }

    public sealed class PropertyDefinition : PropertyDefinitionBase
    {
        readonly string key;
        internal PropertyDefinition(string key) { this.key = key; }
        internal override string Key => key;
    }

    /// <summary>A MAPI named property, e.g. a contact's reading (yomi) in the PSETID_Address set.</summary>
    public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        readonly string key;
        /// <summary>
        /// The mapiType argument is ignored in this stub, and only the set id and the id form the
        /// key, whereas the real ExtendedPropertyDefinition keeps the type and exposes it as
        /// MapiType.
        /// </summary>
        public ExtendedPropertyDefinition(Guid propertySetId, int id, MapiPropertyType mapiType)
        {
            key = propertySetId.ToString("B") + "/0x" + id.ToString("X4");
        }
        internal override string Key => key;
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject");
        public static readonly PropertyDefinition Body = new PropertyDefinition("Body");
        public static readonly PropertyDefinition Sensitivity = new PropertyDefinition("Sensitivity");
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition Start = new PropertyDefinition("Start");
        public static readonly PropertyDefinition End = new PropertyDefinition("End");
        public static readonly PropertyDefinition IsAllDayEvent = new PropertyDefinition("IsAllDayEvent");
    }

    public static class ContactSchema
    {
        public static readonly PropertyDefinition Surname = new PropertyDefinition("Surname");
        public static readonly PropertyDefinition GivenName = new PropertyDefinition("GivenName");
        public static readonly PropertyDefinition CompanyName = new PropertyDefinition("CompanyName");
        public static readonly PropertyDefinition Department = new PropertyDefinition("Department");
    }

    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition IsRead = new PropertyDefinition("IsRead");
    }

    public sealed class PropertySet
    {
        internal readonly BasePropertySet BaseSet;
        internal readonly List<string> Keys;

        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties)
        {
            BaseSet = basePropertySet;
            Keys = additionalProperties.Select(p => p.Key).ToList();
        }
        public PropertySet(params PropertyDefinitionBase[] additionalProperties) : this(BasePropertySet.IdOnly, additionalProperties) { }

        public BodyType? RequestedBodyType { get; set; }
    }

    public abstract class SearchFilter
    {
        internal SearchFilter() { }
        internal abstract bool Matches(Item item);

        public sealed class SearchFilterCollection : SearchFilter
        {
            readonly List<SearchFilter> filters = new List<SearchFilter>();

            public SearchFilterCollection() { }
            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters)
            {
                LogicalOperator = logicalOperator;
                filters.AddRange(searchFilters);
            }

            public LogicalOperator LogicalOperator { get; set; }
            public void Add(SearchFilter searchFilter) => filters.Add(searchFilter);

            internal override bool Matches(Item item) =>
                LogicalOperator == LogicalOperator.And ? filters.All(f => f.Matches(item)) : filters.Any(f => f.Matches(item));
        }

        /// <summary>Compares a property with a value; an item without the property never matches.</summary>
        public abstract class RelationalFilter : SearchFilter
        {
            readonly PropertyDefinitionBase property;
            readonly object value;
            readonly Func<int, bool> test;

            internal RelationalFilter(PropertyDefinitionBase property, object value, Func<int, bool> test)
            {
                this.property = property;
                this.value = value;
                this.test = test;
            }

            internal override bool Matches(Item item)
            {
                var v = item.Value(property.Key);
                return v != null && value != null && test(Store.Compare(v, value));
            }
        }

        public sealed class IsEqualTo : RelationalFilter
        {
            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value, c => c == 0) { }
        }

        public sealed class IsGreaterThan : RelationalFilter
        {
            public IsGreaterThan(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value, c => c > 0) { }
        }

        public sealed class IsGreaterThanOrEqualTo : RelationalFilter
        {
            public IsGreaterThanOrEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value, c => c >= 0) { }
        }

        public sealed class IsLessThan : RelationalFilter
        {
            public IsLessThan(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value, c => c < 0) { }
        }

        public sealed class IsLessThanOrEqualTo : RelationalFilter
        {
            public IsLessThanOrEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value, c => c <= 0) { }
        }

        /// <summary>Case-insensitive substring match on a string (or body text) property.</summary>
        public sealed class ContainsSubstring : SearchFilter
        {
            readonly PropertyDefinitionBase property;
            readonly string value;

            public ContainsSubstring(PropertyDefinitionBase propertyDefinition, string value)
            {
                property = propertyDefinition;
                this.value = value ?? "";
            }

            internal override bool Matches(Item item)
            {
                var v = item.Value(property.Key);
                var s = v as string ?? (v as MessageBody)?.Text;
                return s != null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}
