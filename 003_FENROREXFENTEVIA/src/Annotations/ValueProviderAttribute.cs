/*
 * Marks a property, field or parameter, possibly several times, with a non-null name kept in the
 * Name property.
 */
using System;

namespace FENROREX.FENTEVIA.Annotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class ValueProviderAttribute : Attribute
    {
        public ValueProviderAttribute([NotNull] string name)
        {
            Name = name;
        }

        [NotNull]
        public string Name { get; private set; }
    }
}
