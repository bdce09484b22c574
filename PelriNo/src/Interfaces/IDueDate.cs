/*
 * Exposes a term, a settable due date and UpdateDueDate taking an as-of date.
 */
using PelriNo.BO.Maint;
using System;

namespace PelriNo.Interfaces
{
    public interface IDueDate
    {
        Terms Term { get; }
        DateTime DueDate { get; set; }
        void UpdateDueDate(DateTime asOfDate);
    }
}
