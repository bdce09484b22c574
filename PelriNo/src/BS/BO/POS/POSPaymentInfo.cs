/*
 * Serves as the in-memory model behind the payment dialog. It builds one POSPaymentDetailItem per
 * active POSAccountPreset and carries the NetTotal to be paid and the running AmountToPay, which
 * the lines update as their amounts change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace BS.BO.POS
{
    [NonPersistent, DomainComponent]
    public class POSPaymentInfo : INotifyPropertyChanged
    {
        List<POSPaymentDetailItem> _Items = new List<POSPaymentDetailItem>();

        public POSPaymentInfo(Session session)
        {
            // Only active presets get a line, each taking its preset and Pos at creation.
            var posAccountPresets = session.Query<POSAccountPreset>().Where(o => o.IsActive);

            foreach (var item in posAccountPresets)
            {
                _Items.Add(new POSPaymentDetailItem(this, session) { Pos = item.Pos, POSAccountPreset = item });
            }
        }

        POSPaymentDetailItem[] _PaymentItems;
        public POSPaymentDetailItem[] PaymentItems
        {
            // Returns a new array copy of the lines on each read, so changing the array does not
            // change the internal list.
            get { return _Items.ToArray(); }
            set { _PaymentItems = value; }
        }


        decimal _NetTotal;
        [ModelDefault("AllowEdit", "false")]
        public decimal NetTotal
        {
            get { return _NetTotal; }
            // Unlike AmountToPay, setting NetTotal raises no change event.
            set { _NetTotal = value; }
        }

        decimal _AmountToPay;
        [VisibleInListView(false)]
        [XafDisplayName("Amount to Pay")]
        [ModelDefault("AllowEdit", "false")]
        public decimal AmountToPay
        {
            get { return _AmountToPay; }
            set
            {
                _AmountToPay = value;
                // Lets the dialog show the balance as lines are ticked or edited.
                RaisePropertyChangedEvent(nameof(AmountToPay));
            }
        }

        void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
