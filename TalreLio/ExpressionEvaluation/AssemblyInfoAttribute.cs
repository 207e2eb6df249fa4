/*
 * Declares an attribute that takes one string argument, which the constructor ignores.
 */
using System;
using System.Security;
using System.Security.Permissions;

namespace ExpressionEvaluation
{
    public class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
