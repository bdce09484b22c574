/*
 * Feeds the report with the tax detail lines of every company in a GST group, for the taxable
 * period read from the group's own database. It opens each company's session before querying it
 * and lists the companies in the group's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.XtraReports.UI;
using PelriNo.BO.GST;
using PelriNo.GST.BO;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.Win.Reports
{
    /// <summary>
    /// GST details of all companies of a GST group in the current taxable period.
    /// </summary>
    public class GSTGroup_GSTDetail : XtraReport
    {
        public void SetGSTGroup(GSTGroupProfile group)
        {
            DateTime dateFrom, dateTo;
            GSTSetting.GetTaxablePeriod(group.Session, out dateFrom, out dateTo);
            var filter = new GSTDetailFilter { TaxDateFrom = dateFrom, TaxDateTo = dateTo };
            var lines = new List<GSTTaxDetailItem>();
            foreach (GSTDbItem company in group.Companies)
            {
                company.CreateSession();
                lines.AddRange(new VATDetailInquiry(company.DbSession).GetTaxDetail(filter));
            }
            DataSource = lines;
        }
    }
}
