/*
 * Business object for one row of the GLAccounts table: static methods forward to
 * BusinessObjectHelper with the fixed table name, and each setter raises PropertyChanged only when
 * the value really changes. The Field enum supplies both the column names for SelectByField and
 * the property names in change events, so its members must match the property names. Id is the one
 * primary key and is not an identity, so Insert writes it as an ordinary column and Update uses it
 * in the WHERE clause.
 */
using System;
using System.ComponentModel;

namespace SYSAVEL.ERP.BusinessObjects
{
	public class GLAccountObject : BusinessObjectBase<GLAccountObject.Field>
	{
		public enum Field
		{
			Id,
			ParentId,
			GLAccountCode,
			AccountId,
			SpecialAccountId,
			CurrencyId,
			GSTTypeId,
			Description,
			DRCR,
			IsCreditCard,
			IsActive,
			GSTGroup,
			IsRevaluation,
			Notes
		};

		private const string tableName = "GLAccounts";

		#region Table Methods
		public static System.Collections.Generic.List<GLAccountObject> SelectAll()
		{
			return BusinessObjectHelper<GLAccountObject>.SelectAll(tableName);
		}

		public static System.Collections.Generic.List<GLAccountObject> SelectByQuery(string sql)
		{
			return BusinessObjectHelper<GLAccountObject>.SelectByQuery(sql);
		}

		public static System.Collections.Generic.List<GLAccountObject> SelectByField(Field field, object value)
		{
			// field.ToString() becomes the column name, e.g. Field.GLAccountCode gives "WHERE
			// GLAccountCode = @GLAccountCode".
			return BusinessObjectHelper<GLAccountObject>.SelectByField(field.ToString(), value, tableName);
		}

		public static GLAccountObject SelectSingleRowByField(Field field, object value)
		{
			return BusinessObjectHelper<GLAccountObject>.SelectSingleRowByField(field.ToString(), value, tableName);
		}

		public static bool Update(GLAccountObject GLAccountObject)
		{
			return BusinessObjectHelper<GLAccountObject>.Update(GLAccountObject, tableName);
		}

		/// <summary>
		/// The helper's bool result is dropped, so a failed insert shows only as an exception.
		/// </summary>
		public static void Insert(GLAccountObject GLAccountObject)
		{
			BusinessObjectHelper<GLAccountObject>.Insert(GLAccountObject, tableName);
		}

		public static void DeleteByField(Field field, object value)
		{
			BusinessObjectHelper<GLAccountObject>.DeleteByField(field.ToString(), value, tableName);
		}
		#endregion

		private Guid _id;
		/// <summary>
		/// An Id left at Guid.Empty is written as NULL, because the helper turns Guid.Empty into
		/// DBNull.
		/// </summary>
		[DataField(DataFieldType.PrimaryKey)]
		public Guid Id
		{
			set
			{
				if (value != _id)
				{
					_id = value;
					RaisePropertyChanged(Field.Id);
				}
			}
			get { return _id; }
		}

		/// <summary>
		/// Guid.Empty is stored as NULL, and a NULL column read back leaves the property at
		/// Guid.Empty.
		/// </summary>
		private Guid _parentId;
		public Guid ParentId
		{
			set
			{
				if (value != _parentId)
				{
					_parentId = value;
					RaisePropertyChanged(Field.ParentId);
				}
			}
			get { return _parentId; }
		}

		private string _gLAccountCode;
		public string GLAccountCode
		{
			set
			{
				// String != compares contents, so assigning an equal string raises no event.
				if (value != _gLAccountCode)
				{
					_gLAccountCode = value;
					RaisePropertyChanged(Field.GLAccountCode);
				}
			}
			get { return _gLAccountCode; }
		}

		private Guid _accountId;
		public Guid AccountId
		{
			set
			{
				if (value != _accountId)
				{
					_accountId = value;
					RaisePropertyChanged(Field.AccountId);
				}
			}
			get { return _accountId; }
		}

        private int _specialAccountId;
        /// <summary>
        /// With DBValue(0, null) a value of 0 is saved as NULL, and reading NULL back leaves the
        /// field at 0.
        /// </summary>
        [DBValue(0, null)]
        public int SpecialAccountId
        {
            set
            {
                if (value != _specialAccountId)
                {
                    _specialAccountId = value;
                    RaisePropertyChanged(Field.SpecialAccountId);
                }
            }
            get { return _specialAccountId; }
        }

		private int _currencyId;
		[DBValue(0, null)]
		public int CurrencyId
		{
			set
			{
				if (value != _currencyId)
				{
					_currencyId = value;
					RaisePropertyChanged(Field.CurrencyId);
				}
			}
			// A stored 0 is reported as GlobalData's local currency id. The helper reads through
			// this getter, so saving with _currencyId 0 writes the local currency id, not NULL;
			// the DBValue(0, null) mapping applies only if that id is itself 0.
			get
            {
                if (_currencyId == 0)
                    return PelriNo.Sys.GlobalData.Instance.LocalCurrencyId;
                else
                    return _currencyId;
            }
		}

		private int _gSTTypeId;
		[DBValue(0, null)]
		public int GSTTypeId
		{
			set
			{
				if (value != _gSTTypeId)
				{
					_gSTTypeId = value;
					RaisePropertyChanged(Field.GSTTypeId);
				}
			}
			get { return _gSTTypeId; }
		}

		private string _description;
		public string Description
		{
			set
			{
				if (value != _description)
				{
					_description = value;
					RaisePropertyChanged(Field.Description);
				}
			}
			get { return _description; }
		}

		private string _dRCR;
		public string DRCR
		{
			set
			{
				if (value != _dRCR)
				{
					_dRCR = value;
					RaisePropertyChanged(Field.DRCR);
				}
			}
			get { return _dRCR; }
		}

		private bool _isCreditCard;
		public bool IsCreditCard
		{
			set
			{
				if (value != _isCreditCard)
				{
					_isCreditCard = value;
					RaisePropertyChanged(Field.IsCreditCard);
				}
			}
			get { return _isCreditCard; }
		}

		private bool _isActive;
		public bool IsActive
		{
			set
			{
				if (value != _isActive)
				{
					_isActive = value;
					RaisePropertyChanged(Field.IsActive);
				}
			}
			get { return _isActive; }
		}

		private string _gSTGroup;
		public string GSTGroup
		{
			set
			{
				if (value != _gSTGroup)
				{
					_gSTGroup = value;
					RaisePropertyChanged(Field.GSTGroup);
				}
			}
			get { return _gSTGroup; }
		}

		private bool _isRevaluation;
		public bool IsRevaluation
		{
			set
			{
				if (value != _isRevaluation)
				{
					_isRevaluation = value;
					RaisePropertyChanged(Field.IsRevaluation);
				}
			}
			get { return _isRevaluation; }
		}

		private string _notes;
		public string Notes
		{
			set
			{
				if (value != _notes)
				{
					_notes = value;
					RaisePropertyChanged(Field.Notes);
				}
			}
			get { return _notes; }
		}
	}
}
