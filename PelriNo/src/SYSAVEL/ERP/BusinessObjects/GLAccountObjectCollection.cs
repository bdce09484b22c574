/*
 * Keeps GLAccountObject items in a CollectionBase list with typed access by position, by Id and by
 * GLAccountCode. The Id and code indexers scan in insertion order and return the first match, or
 * null when nothing matches; the code comparison is ordinal and case-sensitive.
 */
using System;
using System.Collections;


namespace SYSAVEL.ERP.BusinessObjects
{
  	public class GLAccountObjectCollection : CollectionBase
	{
        public GLAccountObject Add(GLAccountObject glaccount)
        {
            this.List.Add(glaccount);
            return glaccount;
        }

		public GLAccountObject this[int index]
		{
            get { 
				// as yields null for an item that is not a GLAccountObject, while an index out of
				// range still throws.
				return this.List[index] as GLAccountObject;
			}
		}

        public GLAccountObject this[Guid id]
        {
            get
            {
                foreach (GLAccountObject accObj in this)
                {
                    if (accObj.Id == id)
                    {
                        return accObj;
                    }
                }
                return null;
            }
        }

		public GLAccountObject this[ string glAccountCode]
		{
			get{
                foreach (GLAccountObject accObj in this)
                {
                    if (accObj.GLAccountCode == glAccountCode)
                    {
                        return accObj;
                    }
                }
                return null;
            }
		}

		public void Remove( GLAccountObject glaccount)
		{
			
			this.List.Remove(glaccount);
		}

		/// <summary>
		/// Items are added in array order; a null array throws before anything is added.
		/// </summary>
		public void AddRange( GLAccountObject[] gLAccountObject ) {
			foreach ( GLAccountObject aGLAccountObject in gLAccountObject ) {
				this.List.Add( aGLAccountObject );
			}
		}

	}

}
