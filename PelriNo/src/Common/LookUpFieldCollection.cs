/*
 * Non-generic collection of lookup fields that can be addressed by index or by FieldName.
 */
using System.Collections;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Common
{
    public class LookUpFieldCollection : CollectionBase
    {
        #region Public Method
        public ILookUpField Add(ILookUpField field)
        {
            List.Add(field);
            return field;
        }
        /// <summary>
        /// Scans from the end, so with duplicate names only the last one is removed. An unknown
        /// name does nothing.
        /// </summary>
        public void Remove(string name)
        {
            for (int i = List.Count - 1; i >= 0; i--)
            {
                if ((List[i] as ILookUpField).FieldName.Equals(name))
                {
                    List.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the first match, or null when the name is absent.
        /// </summary>
        public ILookUpField Get(string name)
        {
            foreach (ILookUpField o in List)
                if (o.FieldName == name)
                    return o;

            return null;
        }
        public ILookUpField this[string fieldName]
        {
            get { return Get(fieldName); }
            // Replaces the first match. Assigning to an absent name is silently ignored.
            set
            {
                ILookUpField o = Get(fieldName);
                if (o != null)
                    List[List.IndexOf(o)] = value;
            }
        }
        public ILookUpField this[int index]
        {
            get
            {
                return (ILookUpField)List[index];
            }

            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Appends every entry of the other collection, even ones whose names already exist.
        /// </summary>
        public void AddRange(LookUpFieldCollection lookUpFieldCollection)
        {
            foreach (var item in lookUpFieldCollection)
            {
                List.Add(item);
            }
        }
        #endregion        
    }
}
