/*
 * Defines an attribute that can only be placed on classes and takes a Type argument.
 */
using System;

namespace PelriNo.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcelImportEntityRenderer : Attribute
    {
        public ExcelImportEntityRenderer(Type type)
        {
        }
    }
}
