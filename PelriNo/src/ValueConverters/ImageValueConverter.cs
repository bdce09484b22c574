/*
 * Provides an XPO value converter that stores images as byte arrays and turns them back into
 * images on load, both ways through System.Drawing's ImageConverter.
 */
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using System.Drawing;
using System;


namespace PelriNo.ValueConverters
{
    /// <summary>
    /// This converter is required because the ImagePropertyEditor and ImageFormatConverter 
    /// do not directly integrate with XPO
    /// </summary>
    public class ImageValueConverter : ValueConverter
    {
        public override Type StorageType
        {
            get { return typeof(byte[]); }
        }

        public override object ConvertToStorageType(Object value)
        {
            if (value == null)
            {
                return null;
            }
            else
            {

                ImageConverter converter = new ImageConverter();
                return converter.ConvertTo(value, this.StorageType);
            }
        }

        public override object ConvertFromStorageType(Object value)
        {
            // Null and zero-length arrays both read back as no image.
            if (value == null
                || ((value is byte[]) && ((byte[])value).Length == 0))
            {
                return null;
            }
            else
            {
                // Any conversion failure, such as bytes that are not a valid image, also yields
                // null rather than an error.
                try
                {
                    ImageConverter ic = new ImageConverter();
                    return ic.ConvertFrom(value);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
