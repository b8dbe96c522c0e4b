// Marks a stage's sp_ property with the name of the object it binds to.
using System;

namespace RennoTro
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SPAttribute : Attribute
    {
        public SPAttribute(string name)
        {
        }
    }
}
