/*
 * Attribute that holds one name fixed at construction; with no AttributeUsage given, it can be
 * placed on any target.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class SectionAttribute : Attribute
    {
        public string Name { get; private set; }

        public SectionAttribute(string name)
        {
            Name = name;
        }
    }
}
