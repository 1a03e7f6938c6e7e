/*
 * Describes a state that stores, reads and removes untyped values by name, with a read-only
 * SetTime.
 */
using System;
namespace OBMETRO.SharedInterfaces.Specification
{
    public interface ISubjectState
    {
        DateTime SetTime { get; }

        object GetAttribute(string name);
        void SetAttribute(string name, object value);
        void RemoveAttribute(string name);
    }
}
