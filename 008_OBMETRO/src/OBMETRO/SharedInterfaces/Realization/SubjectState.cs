/*
 * Keeps a serializable name-to-value attribute store for a subject and records when an attribute
 * was last set, locking the underlying dictionary for each access. Null names throw on get and set
 * but are ignored on remove, and a missing name reads back as null.
 */
using System;
using System.Collections.Specialized;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SharedInterfaces.Realization
{
    [Serializable]
    public class SubjectState : ISubjectState
    {
        /// <summary>
        /// Linked-list dictionary that also serves as the lock object for every get, set and
        /// remove.
        /// </summary>
        private readonly ListDictionary _attributes;

        public SubjectState()
        {
            _attributes = new ListDictionary();
        }

        public object GetAttribute(string name)
        {
            if (name != null)
            {
                lock (_attributes)
                {
                    if (_attributes.Contains(name))
                        return _attributes[name];
                    return null;
                }
            }
            throw new ArgumentNullException("name");
        }

        public void SetAttribute(string name, object value)
        {
            if (name != null)
            {
                lock (_attributes)
                {
                    // Stamped inside the lock before the write, so overwriting with the same value
                    // still updates it.
                    SetTime = DateTime.Now;
                    if (_attributes.Contains(name))
                        _attributes[name] = value;
                    else
                        _attributes.Add(name, value);
                }
            }
            else throw new ArgumentNullException("name");
        }

        public DateTime SetTime { get; set; }

        public void RemoveAttribute(string name)
        {
            if (name != null)
                lock (_attributes)
                {
                    if (_attributes.Contains(name))
                        _attributes.Remove(name);    
                }
        }
    }
}
