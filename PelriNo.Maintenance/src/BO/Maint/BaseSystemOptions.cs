/*
 * Base for non-persistent option objects whose settings live in system data rows keyed by property
 * name. LoadData walks the object's XPO member metadata, recurses into members that are themselves
 * option objects, and fills each public writable value-type or string member from its saved text,
 * falling back to its DefaultValue attribute. Each later property change reaches OnChanged, which
 * writes the value back through SystemData.SetSystemData. The isLoadingData flag keeps loading
 * from writing every value straight back.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Fasterflect;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using System.Linq;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys.Attributes;
using PelriNo.Enums;

namespace PelriNo.BO.Maint {
    #region Base Class

    [ImageName("BO_SystemOptions")]
    [NonPersistent]
    public class BaseSystemOptions : XPBaseObject {
        /// <summary>
        /// True only while LoadDataCore runs, and OnChanged checks it to skip write-back. The
        /// finally resets it even when loading throws; otherwise every later edit would stop being
        /// saved.
        /// </summary>
        private Boolean isLoadingData = false;

        public BaseSystemOptions(Session session) : base(session) { }

        public void LoadData(SystemData[] data) {
            isLoadingData = true;
            try {
                LoadDataCore(data);
            }
            finally {
                isLoadingData = false;
            }
        }

        protected virtual void LoadDataCore(SystemData[] systemDatas) {
            foreach (XPMemberInfo xpMember in ClassInfo.Members) {
                BaseSystemOptions baseSysOption;
                if (typeof(BaseSystemOptions).IsAssignableFrom(xpMember.MemberType)) {
                    baseSysOption = xpMember.GetValue(this) as BaseSystemOptions;
                    if (baseSysOption != null) {
                        // The nested object runs its own LoadData, so its own flag blocks
                        // write-back during the recursive load; this object's flag does not cover
                        // it.
                        baseSysOption.LoadData(systemDatas);
                    }
                }
                else {
                    if (xpMember.IsReadOnly || !xpMember.IsPublic)
                    { continue; }
                    if (!xpMember.MemberType.IsValueType && xpMember.MemberType != typeof(String))
                    { continue; }

                    // The row code must equal the member name exactly. With duplicate codes the
                    // first row wins, and no match gives null.
                    String saveValue = systemDatas.Where(o => o.SystemDataCode == xpMember.Name).Select(o => o.SystemDataValue).FirstOrDefault();
                    if (!String.IsNullOrWhiteSpace(saveValue)) {
                        try {
                            Object value;
                            ValueConverter converter = FindValueConverter(xpMember);
                            // The converter is tried first, then Enum.Parse, then
                            // Convert.ChangeType. An enum member without a converter is parsed by
                            // name or number, and "3" for an int member becomes 3.
                            if (converter != null)
                                value = converter.ConvertFromStorageType(saveValue);
                            else if (xpMember.MemberType.IsEnum)
                                value = Enum.Parse(xpMember.MemberType, saveValue);
                            else
                                value = Convert.ChangeType(saveValue, xpMember.MemberType);
                            // A null conversion result still reaches the continue, so the member
                            // keeps its current value and no default is applied.
                            if (value != null)
                                xpMember.SetValue(this, value);
                            continue;
                        }
                        catch {
                            //something go wrong, make sure using defaultvalue!!
                        }
                    }

                    // Reached when the saved text is missing, blank or fails to convert; for
                    // example "abc" for a bool throws and lands here. Without a DefaultValue
                    // attribute the member keeps whatever value it already had, and a default that
                    // fails to convert is ignored the same way.
                    DefaultValueAttribute defAttribute = xpMember.FindAttributeInfo(typeof(DefaultValueAttribute)) as DefaultValueAttribute;
                    if (defAttribute == null)
                    { continue; }
                    try {
                        Object defValue = Convert.ChangeType(defAttribute.Value, xpMember.MemberType);
                        xpMember.SetValue(this, defValue);
                    }
                    catch {
                        //do nothing
                    }
                }
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!isLoadingData) {
                XPMemberInfo member = ClassInfo.FindMember(propertyName);
                if (member == null || member.IsReadOnly)
                { return; }
                if (member.MemberType.IsValueType || member.MemberType == typeof(String)) {
                    ValueConverter converter = FindValueConverter(member);
                    Object value = (converter != null) ? converter.ConvertToStorageType(newValue) : newValue;
                    SystemData.SetSystemData(Session, propertyName, value, true);

                    //adjust decimal base on qty and amt decimalplaces
                    var amtdecimal = SystemData.GetSystemData<int>(Session, "SBUnitPriceDecimal", 0);
                    var qtydecimal = SystemData.GetSystemData<int>(Session, "SBQuantityDecimal", 0);
                    // Lowering a precision below the matching decimal setting pulls that setting
                    // down too. Setting SalesQtyPrecision to 2 while SBQuantityDecimal is 4 stores
                    // 2 there, while setting it to 5 leaves 4 untouched. Both settings are read on
                    // every change, but only these two names act on them.
                    if (propertyName == "SalesQtyPrecision" && Convert.ToInt16(value) < qtydecimal) {
                        SystemData.SetSystemData(Session, "SBQuantityDecimal", value, true);
                    }
                    if (propertyName == "SalesPricePrecision" && Convert.ToInt16(value) < amtdecimal) {
                        SystemData.SetSystemData(Session, "SBUnitPriceDecimal", value, true);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new converter instance on each call from the attribute's ConverterType using
        /// Fasterflect, and returns null when the member has no ValueConverter attribute.
        /// </summary>
        static ValueConverter FindValueConverter(XPMemberInfo memberInfo) {
            ValueConverterAttribute converterAttribute = memberInfo.FindAttributeInfo(typeof(ValueConverterAttribute)) as ValueConverterAttribute;
            ValueConverter converter = ((converterAttribute != null) ? converterAttribute.ConverterType.CreateInstance() : null) as ValueConverter;
            return converter;
        }

        public override string ToString() {
            return "System Options";
        }
    }
    #endregion
}
