using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.Sales;

namespace PelriNo.Common.Models
{
    /// <summary>
    /// Delivery orders still open (neither closed nor cancelled) that reach 21 days old by the
    /// given date, after which they can no longer be transferred to a sales invoice.
    /// </summary>
    public static class OutstandingDeliveryOrderInquiry
    {
        public static List<Guid> Get21DaysOutstandingDO(DateTime date)
        {
            var oldest = date.AddDays(-21);
            using (var session = new Session())
                return new XPQuery<DeliveryOrders>(session)
                    .Where(o => !o.IsCancelled && !o.IsClosed && o.DeliveryOrderDate <= oldest)
                    .Select(o => o.Id).ToList();
        }
    }
}
